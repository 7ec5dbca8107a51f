/*
 * Maps CaseData to the Cases table and keeps each case's three-valued pro deo flag in step with
 * its client links in CaseForClient. ResetIsProDeo recomputes one case inside a transaction from
 * the summed percentage share of its pro deo clients. Passing Guid.Empty instead recomputes every
 * case with three set-based updates, where the result depends only on which kinds of client links
 * with a positive percentage exist.
 */
using System;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library;
using Norlania.Library.DataTypes;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataCrud
{
    class CaseCrud : Crud<CaseData>
    {
        private static CaseCrud _instance;
        private CaseCrud() { }
        public static CaseCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CaseCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "Cases"; }
        }

        public void ResetIsProDeo(Guid caseId)
        {
            // Guid.Empty triggers a full recompute rather than a lookup of one case.
            if (caseId == Guid.Empty)
            {
                ResetIsProDeoForAllCases();
                return;
            }

            // A failed begin raises BeginTransactionFailedException before anything is read or
            // written.
            if (DataCommandFactory.Instance.BeginTransaction() == null)
            {
                throw new BeginTransactionFailedException();
            }

            try
            {
                decimal totalProDeoPercentage = 0M;
                using (IDbSelectCommand sumCommand = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    CaseClientRelationship relationshipData = new CaseClientRelationship();

                    sumCommand.TableName = "CaseForClient";

                    // AddSum returns the name under which the total is read back below.
                    string sumField = sumCommand.AddSum("CaseForClientPercentage");

                    sumCommand.Where.AddWhere("CaseForClientIsDeleted", false);
                    sumCommand.Where.AddWhere(
                        "CaseForClientProDeo", Trivalent.True);
                    sumCommand.Where.AddWhere(
                        "CaseForClientCaseGUID", caseId);

                    sumCommand.Execute();

                    // When no row is read, the total stays 0 and the case ends up False.
                    if (sumCommand.Read())
                    {
                        totalProDeoPercentage = sumCommand.GetDecimal(sumField);
                    }
                }
                
                // The sum is treated as a fraction of 1 with a tolerance of 0.005 at each end:
                // 0.003 gives False, 1.0 gives True, and 0.5 (half the share pro deo) gives
                // Unknown.
                Trivalent isProDeo = totalProDeoPercentage < 0.005M ? Trivalent.False
                          : totalProDeoPercentage > 0.995M ? Trivalent.True
                          : Trivalent.Unknown;

                using (IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
                {
                    CaseData caseData = new CaseData();
                    string tableName = Instance.TableName;

                    updateCommand.TableName = tableName;

                    updateCommand.AddValue(tableName + caseData.IsProDeo.DatabaseField, isProDeo);
                    // Only the row whose GUID column equals caseId is changed.
                    updateCommand.Where.AddWhere(tableName + "GUID", caseId);

                    updateCommand.Execute();
                }

                DataCommandFactory.Instance.CommitTransaction();
            }
            catch
            {
                DataCommandFactory.Instance.RollbackTransaction();
                throw;
            }
        }

        private void ResetIsProDeoForAllCases()
        {
            // select1 lists cases that have at least one non-deleted pro deo client link with a
            // percentage above zero. select2 lists cases that have such a link whose pro deo value
            // is anything other than True. Both serve as subqueries in the updates below and are
            // not run on their own.
            using (IDbSelectCommand select1 = DataCommandFactory.Instance.GetSelectDataCommand())
            using (IDbSelectCommand select2 = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                CaseClientRelationship relationshipData = new CaseClientRelationship();
                select1.TableName = "CaseForClient";
                select1.AddField("CaseForClientCaseGUID");
                select1.Where.AddWhere("CaseForClientProDeo", Trivalent.True);
                select1.Where.AddWhere("CaseForClientIsDeleted", false);
                select1.Where.AddWhere("CaseForClientPercentage", 0, DbFieldComparer.GreaterThan);
                
                select2.TableName = "CaseForClient";
                select2.AddField("CaseForClientCaseGUID");
                select2.Where.AddWhere("CaseForClientProDeo", Trivalent.True, DbFieldComparer.NotEqualTo);
                select2.Where.AddWhere("CaseForClientIsDeleted", false);
                select2.Where.AddWhere("CaseForClientPercentage", 0, DbFieldComparer.GreaterThan);

                CaseData caseData = new CaseData();
                string tableName = Instance.TableName;
                using (IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
                {
                    updateCommand.TableName = tableName;

                    // Cases whose positive links are all pro deo become True.
                    updateCommand.AddValue(tableName + caseData.IsProDeo.DatabaseField, Trivalent.True);
                    updateCommand.Where.AddWhereIn(tableName + "GUID", select1);
                    updateCommand.Where.AddWhereNotIn(tableName + "GUID", select2);

                    updateCommand.Execute();
                }

                using (IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
                {
                    updateCommand.TableName = tableName;

                    // Cases with both kinds of link become Unknown.
                    updateCommand.AddValue(tableName + caseData.IsProDeo.DatabaseField, Trivalent.Unknown);
                    updateCommand.Where.AddWhereIn(tableName + "GUID", select1);
                    updateCommand.Where.AddWhereIn(tableName + "GUID", select2);

                    updateCommand.Execute();
                }

                using (IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
                {
                    updateCommand.TableName = tableName;

                    // Cases with only other links become False. The three case sets do not
                    // overlap, and the subqueries read CaseForClient, not Cases, so the order of
                    // these updates does not change the result. Cases with no positive-percentage
                    // link are not updated.
                    updateCommand.AddValue(tableName + caseData.IsProDeo.DatabaseField, Trivalent.False);
                    updateCommand.Where.AddWhereNotIn(tableName + "GUID", select1);
                    updateCommand.Where.AddWhereIn(tableName + "GUID", select2);

                    updateCommand.Execute();
                }
            }
        }
    }
}
