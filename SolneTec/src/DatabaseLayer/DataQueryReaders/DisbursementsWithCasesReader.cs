/*
 * Reads disbursements joined to their case from the DisbursementsWithCase query, and attaches each
 * case's data to its disbursement. SetTagProperties then fills the tags before the values are
 * returned. Both crud classes add their columns to one select, so the disbursement data and the
 * case data come from the same row.
 */
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataQueryReaders
{
    public static class DisbursementsWithCasesReader
    {
        public const string QUERY_NAME = "DisbursementsWithCase";

        public static ICollection<Disbursement> ReadQuery()
        {
            // A null filter skips the where clauses and reads every row.
            return ReadQuery(null);
        }

        public static ICollection<Disbursement> ReadQuery(IDataFilter filter)
        {
            //Bepaal welke data ingelezen moet worden
            Dictionary<Guid, Disbursement> retValue = new Dictionary<Guid, Disbursement>();

            //Lees de Query in
            using (IDbSelectCommand cmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                cmd.TableName = QUERY_NAME;

                DisbursementCrud.Instance.SetRecordInformationFields(cmd);
                DisbursementCrud.Instance.SetDataFields(cmd);

                CaseCrud.Instance.SetRecordInformationFields(cmd);
                CaseCrud.Instance.SetDataFields(cmd);

                if (filter != null)
                {
                    filter.SetWhereClauses(cmd);

                }

                cmd.Execute();

                DisbursementData data;
                while (DisbursementCrud.Instance.ReadFromSelectCommand(cmd, out data))
                {
                    
                    Disbursement disbursement = new Disbursement(data);

                    // Reads the case columns of the current row, which ReadFromSelectCommand has
                    // just read.
                    CaseData caseData = CaseCrud.Instance.GetCurrentData(cmd);
                    disbursement.SetCaseData(caseData);

                    // Keyed by disbursement id; a repeated id throws ArgumentException.
                    retValue.Add(disbursement.Id, disbursement);
                }
            }

            // Runs after the command is disposed, on the full dictionary.
            SetTagProperties.SetTags("Disbursement", retValue);

            return retValue.Values;

        }
    }
}
