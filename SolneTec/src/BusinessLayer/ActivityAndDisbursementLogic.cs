/*
 * Moves time entries or disbursements to another case, using one routine for both kinds through a
 * descriptor that supplies table names, the id column, a plural noun for messages and a factory
 * for per-client share rows. The move is refused if any selected item already has a billed share.
 * Otherwise, inside one transaction, it reassigns the items, deletes their old per-client shares
 * and recreates them from the target case's client split. Listeners are notified only after a
 * successful commit.
 */
using Norlania.DataAccess.DataCommands;
using System;
using System.Collections.Generic;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer
{
    internal static class ActivityAndDisbursementLogic
    {
        /// <summary>
        /// Returns false with a message when a billed share exists or when any write throws; the
        /// failed write is rolled back and the exception text becomes the message.
        /// </summary>
        public static bool MoveToAnotherCase(ActivityOrDisbursement activityOrDisbursement, IEnumerable<Guid> itemIds, Guid caseId, out string errorMessage)
        {
            
            errorMessage = string.Empty;
            using (var importSelect = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                // Columns are named by prefixing the per-client table name, so for activities the
                // id column is ActivityForClientActivityGUID.
                var timeRecord = activityOrDisbursement.ItemForClientTable;
                importSelect.TableName = timeRecord;

                importSelect.AddCount(timeRecord + activityOrDisbursement.ItemIdColumn);
                importSelect.Where.AddWhere(timeRecord + activityOrDisbursement.ItemIdColumn, itemIds);
                // Only billed, non-deleted shares with a percentage above zero are counted, so a
                // billed zero-percent share does not block the move.
                importSelect.Where.AddWhere(timeRecord + "Percentage", 0, DbFieldComparer.GreaterThan);
                importSelect.Where.AddWhere(timeRecord + "IsBilled", true);
                importSelect.Where.AddWhere(timeRecord + "IsDeleted", false);

                var billedItems = importSelect.ReadScalarAsInteger();
                if (billedItems > 0)
                {
                    // The message receives the billed count and the descriptor's plural noun, for
                    // example 2 and tijdregels.
                    errorMessage = Internationalization.I.T("{0} van de geselecteerde {1} zijn reeds gedeclareerd. U kunt alleen nog niet gedeclareerde {1} verhuizen naar een ander dossier.", new object[] { billedItems, activityOrDisbursement.DutchPlural });
                    return false;
                }

            }

            DataCommandFactory.Instance.BeginTransaction();
            try
            {
                DataCommandFactory.Instance.MultiRecordUpdate(activityOrDisbursement.TableName, "CaseGUID", caseId, itemIds);

                // There is no IsDeleted filter here, so every share row of the moved items is
                // removed, including rows already flagged deleted, before the new shares are
                // written.
                var deleteCommand = DataCommandFactory.Instance.GetDeleteDataCommand();
                deleteCommand.TableName = activityOrDisbursement.ItemForClientTable;

                deleteCommand.Where.AddWhere(activityOrDisbursement.ItemForClientTable + activityOrDisbursement.ItemIdColumn, itemIds);
                deleteCommand.Execute();

                var lstClientEntities = new List<IObjectClient>();
                // The target case's non-deleted client split is copied onto each moved item: with
                // 2 clients at 60 and 40 and 3 items, 6 unbilled share rows are created. A case
                // with no clients leaves the items with no share rows.
                using (var importSelect = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    importSelect.TableName = "CaseForClient";
                    importSelect.Where.AddWhere("CaseForClientCaseGUID", caseId);
                    importSelect.Where.AddWhere("CaseForClientIsDeleted", false);

                    importSelect.AddField("CaseForClientClientGUID");
                    importSelect.AddField("CaseForClientPercentage");

                    importSelect.Execute();

                    while (importSelect.Read())
                    {
                        var clientId = importSelect.GetGuid("CaseForClientClientGUID");
                        var percentageValue = importSelect.GetDecimal("CaseForClientPercentage");
                        foreach (var itemId in itemIds)
                        {
                            IObjectClient actorActivity = activityOrDisbursement.NewItemForClientRelationship();

                            actorActivity.ItemId = itemId;
                            actorActivity.IsBilled = false;
                            actorActivity.ClientId = clientId;
                            actorActivity.Percentage = percentageValue;
                            lstClientEntities.Add(actorActivity);
                        }
                    }
                }

                // Saving happens only after the reader is disposed, so no write runs while the
                // select is still reading.
                foreach (var entity in lstClientEntities)
                {
                    entity.Save();
                }

                DataCommandFactory.Instance.CommitTransaction();
            }
            catch (Exception e)
            {
                DataCommandFactory.Instance.RollbackTransaction();
                errorMessage = e.Message;
                return false;
            }

            // Reached only after a commit, because both failure paths return earlier.
            DataChangedEventListener.Instance.RaiseAllDataChangedEvent(null, activityOrDisbursement.TableName);


            return true;
        }

        /// <summary>
        /// Describes one of the two item kinds. The private constructor limits instances to the
        /// Activity and Disbursement properties, and each access builds a fresh instance.
        /// </summary>
        public class ActivityOrDisbursement
        {
            public string TableName;
            public string ItemForClientTable;
            public string ItemIdColumn;
            public string DutchPlural;
            public Func<IObjectClient> NewItemForClientRelationship;

            public static ActivityOrDisbursement Activity => new ActivityOrDisbursement
                {
                    TableName = "Activities", 
                    ItemForClientTable = "ActivityForClient", 
                    ItemIdColumn = "ActivityGUID", 
                    DutchPlural = "tijdregels", 
                    NewItemForClientRelationship = () => new ActivityClient()
                };
            public static ActivityOrDisbursement Disbursement => new ActivityOrDisbursement
            { 
                TableName = "Disbursements", 
                ItemForClientTable = "DisbursementForClient", 
                ItemIdColumn = "DisbursementGUID", 
                DutchPlural = "verschotten",
                NewItemForClientRelationship = () => new DisbursementClient()
            };

            private ActivityOrDisbursement() { }
        }
    }
}
