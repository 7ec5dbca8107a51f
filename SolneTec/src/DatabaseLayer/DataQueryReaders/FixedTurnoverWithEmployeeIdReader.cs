/*
 * Reads fixed-turnover rows through a hand-written SQL string and adds a computed lawyer GUID to
 * each result. The select joins each row to its invoice and, where present, to its case, and an
 * optional FixedTurnoverFilter supplies a where string appended after the FROM part.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataQueryReaders
{
    public static class FixedTurnoverWithEmployeeIdReader
    {
        /// <summary>
        /// Column names are the table name followed by the field name. The INNER JOIN keeps only
        /// turnovers whose invoice row exists; the LEFT JOIN keeps turnovers without a case, where
        /// CasesDefaultLawyerGUID is null. The CASE takes the invoice's employee when it is neither
        /// null nor the zero-GUID literal, otherwise the case's default lawyer, otherwise the
        /// zero-GUID literal. Example: invoice employee null and case lawyer L gives L; invoice
        /// employee E gives E whatever the case holds.
        /// </summary>
        public const string _query = @"SELECT FixedTurnoverGUID,
                     FixedTurnoverIsDirty,
                     FixedTurnoverLastSynchronizationTime,
                     FixedTurnoverIsDeleted,
                     FixedTurnoverIsReadOnly,
                     FixedTurnoverInvoiceGUID,
                     FixedTurnoverCaseGUID,
                     FixedTurnoverDescription,
                     FixedTurnoverAmount,
                     FixedTurnoverVat,
                     FixedTurnoverOfficeCosts,
                     FixedTurnoverType,
                     FixedTurnoverRetainerGUID,
                     FixedTurnoverIsCredited,
                     FixedTurnoverDebetGUID,
                     FixedTurnoverDebetInvoiceGUID,
                     FixedTurnoverLastModifiedTime,
                     FixedTurnoverDistribution,
                     (CASE WHEN InvoicesEmployeeGUID IS NOT NULL 
                           AND InvoicesEmployeeGUID<>'00000000-0000-0000-0000-000000000000' 
                          THEN InvoicesEmployeeGUID
                          WHEN CasesDefaultLawyerGUID IS NULL 
                          THEN '00000000-0000-0000-0000-000000000000'
                          ELSE CasesDefaultLawyerGUID
                        END) AS FixedTurnoverLawyerGUID
                FROM FixedTurnover
          INNER JOIN Invoices 
                  ON InvoicesGUID=FixedTurnoverInvoiceGUID
           LEFT JOIN Cases 
                  ON CasesGUID=FixedTurnoverCaseGUID";

        public static IEnumerable<FixedTurnover> ReadQuery()
        {
            return ReadQuery(null);
        }

        public static IEnumerable<FixedTurnover> ReadQuery(FixedTurnoverFilter filter)
        {
            List<FixedTurnover> fixedTurnovers = new List<FixedTurnover>();
            using (IDbSelectCommand select = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                string query = _query;
                // A null filter, or one returning an empty or whitespace string, leaves the SQL
                // without a WHERE clause.
                var where = filter?.GetWhereString();
                if (!string.IsNullOrWhiteSpace(where))
                {
                    query += @" WHERE " + where;
                }

                select.Execute(query);

                FixedTurnoverData data;
                // FixedTurnoverCrud reads the turnover columns; the computed
                // FixedTurnoverLawyerGUID column is read from the same current row right after,
                // since the crud has no field for it.
                while (FixedTurnoverCrud.Instance.ReadFromSelectCommand(select, out data))
                {
                    Guid employeeId = select.GetGuid("FixedTurnoverLawyerGUID");
                    FixedTurnover fixedTurnover = new FixedTurnover(data);
                    fixedTurnover.SetEmployeeId(employeeId);

                    fixedTurnovers.Add(fixedTurnover);
                }

                // Returning inside the using still disposes the command, and by then the list is
                // fully built.
                return fixedTurnovers;
            }
        }
    }
}
