/*
 * Holds the criteria shared by queries over invoiced activities or disbursements and turns them
 * into where conditions on a table whose name the caller passes in. Each column name is that table
 * name plus a fixed suffix, so a table name T gives TGUID, TInvoiceGUID, TIsCredited and TDate.
 * Criteria about the invoice itself become IN subqueries on the Invoices table's InvoicesGUID,
 * matched against the row's InvoiceGUID. Unset criteria add nothing; this is the state Reset
 * leaves.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataTypes;
using Condition = Norlania.DataAccess.DataCommands.WhereClause.Condition;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public abstract class InvoicedActivityOrDisbursementFilter : DataFilter
    {
        public IEnumerable<Guid> Ids { get; set; }

        public Guid InvoiceId { get; set; }
        public Guid CompanyId { get; set; }
        public Guid EmployeeId { get; set; }
        public Guid ClientId { get; set; }

        public Trivalent IsCredited { get; set; }
        public Trivalent IsDebet { get; set; }

        public DateTime InvoicedFromDate { get; set; }
        public DateTime InvoicedToDate { get; set; }

        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }

        public override void Reset()
        {
            Ids = null;

            InvoiceId = Guid.Empty;
            CompanyId = Guid.Empty;
            EmployeeId = Guid.Empty;
            ClientId = Guid.Empty;

            IsCredited = Trivalent.Unknown;
            IsDebet = Trivalent.Unknown;

            InvoicedFromDate = NorlaniaTypeConverter.DateUnknown;
            InvoicedToDate = NorlaniaTypeConverter.DateUnknown;

            FromDate = NorlaniaTypeConverter.DateUnknown;
            ToDate = NorlaniaTypeConverter.DateUnknown;
        }

        /// <summary>
        /// Overloads rather than overrides the abstract SetWhereClauses, which derived classes must
        /// still implement.
        /// </summary>
        public void SetWhereClauses(string tableName, IDbWhereClause selectCmd)
        {
            // A non-null Ids collection is applied as given, so an empty collection still adds a
            // condition; only null skips it.
            if (Ids != null)
            {
                selectCmd.Where.AddWhere(tableName + "GUID", Ids);
            }

            if (InvoiceId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + "InvoiceGUID", InvoiceId);
            }

            // Client, company and employee each add their own IN subquery on Invoices with a
            // single condition, rather than sharing one subquery with several conditions.
            if (ClientId != Guid.Empty)
            {
                selectCmd.Where.AddWhereIn(
                    tableName + "InvoiceGUID",
                    "Invoices",
                    "InvoicesGUID",
                    new Condition { FieldName = "InvoicesClientGUID", Value = ClientId });
            }

            if (CompanyId != Guid.Empty)
            {
                selectCmd.Where.AddWhereIn(
                    tableName + "InvoiceGUID",
                    "Invoices",
                    "InvoicesGUID",
                    new Condition { FieldName = "InvoicesCompanyGUID", Value = CompanyId });
            }

            if (EmployeeId != Guid.Empty)
            {
                selectCmd.Where.AddWhereIn(
                    tableName + "InvoiceGUID",
                    "Invoices",
                    "InvoicesGUID",
                    new Condition { FieldName = "InvoicesEmployeeGUID", Value = EmployeeId });
            }

            // The debit flag is read from the invoice, so it goes through Invoices. The credited
            // flag below is a column of this table itself.
            if (IsDebet != Trivalent.Unknown)
            {
                selectCmd.Where.AddWhereIn(
                    tableName + "InvoiceGUID",
                    "Invoices",
                    "InvoicesGUID",
                    new Condition { FieldName = "InvoicesIsDebet", Value = TrivalentLogic.ToBool(IsDebet) });
            }

            if(IsCredited != Trivalent.Unknown)
                selectCmd.Where.AddWhere(tableName + "IsCredited", TrivalentLogic.ToBool(IsCredited));

            // Both bounds are inclusive, so rows dated exactly on FromDate or ToDate are returned.
            if (DateTools.ValidDate(ToDate))
                selectCmd.Where.AddWhere(tableName + "Date", ToDate, DbFieldComparer.NotGreaterThan);

            if (DateTools.ValidDate(FromDate))
                selectCmd.Where.AddWhere(tableName + "Date", FromDate, DbFieldComparer.NotSmallerThan);

            // One subquery carries both invoice-date bounds. For example, with only
            // InvoicedFromDate set, it selects the InvoicesGUID values whose InvoicesDate is not
            // smaller than that date, and the filter keeps only rows whose InvoiceGUID is in that
            // set.
            if (DateTools.ValidDate(InvoicedFromDate) || DateTools.ValidDate(InvoicedToDate))
            {
                using (IDbSelectCommand invoicesSelectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    invoicesSelectCmd.TableName = "Invoices";
                    invoicesSelectCmd.AddField("InvoicesGUID");

                    if (!NorlaniaTypeConverter.IsDateUnknown(InvoicedFromDate))
                        invoicesSelectCmd.Where.AddWhere("InvoicesDate", InvoicedFromDate, DbFieldComparer.NotSmallerThan);

                    if (!NorlaniaTypeConverter.IsDateUnknown(InvoicedToDate))
                        invoicesSelectCmd.Where.AddWhere("InvoicesDate", InvoicedToDate, DbFieldComparer.NotGreaterThan);

                    selectCmd.Where.AddWhereIn(tableName + "InvoiceGUID", invoicesSelectCmd);
                }
            }
        }
    }
}
