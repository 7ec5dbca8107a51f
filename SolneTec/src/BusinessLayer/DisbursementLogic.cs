using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Norlania.DataAccess.DataCommands;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;

namespace SolneTec.BusinessLayer
{
    /// <summary>
    /// Class that handles all business logic with disbursements.
    /// </summary>
    public static class DisbursementLogic
    {
        /// <summary>
        /// Cached after the first lookup and never refreshed, so tag changes made later in the
        /// process are not seen.
        /// </summary>
        private static TagList _tagList;

        /// <summary>
        /// Gets the tags for the disbursement object.
        /// </summary>
        public static TagList DisbursementTags
        {
            get
            {
                // The check and the assignment are not locked, so concurrent first calls may each
                // run the lookup; the last one assigned wins.
                if (_tagList == null)
                {
                    _tagList = TagList.GetAvailableTagsForObject("Disbursement");
                }
                
                return _tagList;
            }
        }

        /// <summary>
        /// Gets the total amount of the disbursements based on the filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns>The total amount based on the filter.</returns>
        public static decimal GetTotalAmount(DisbursementFilter filter)
        {
            var d = new DatabaseLayer.DataTypes.DisbursementData();
            string tableName = DisbursementCrud.Instance.TableName;

            using (IDbSelectCommand command = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                command.TableName = tableName;
                command.AddSum(tableName + d.Amount.DatabaseField);
                // Soft-deleted disbursements are always excluded, even when no filter is given.
                command.Where.AddWhere(tableName + "IsDeleted", false);

                // A null filter sums every non-deleted disbursement.
                if (filter != null)
                {
                    // The filter only adds conditions to this command, so it narrows the sum and
                    // cannot bring deleted rows back.
                    filter.SetWhereClauses(command);
                }

                return command.ReadScalarAsDecimal();
            }
        }

        /// <summary>
        /// Updates the existing disbursements for a specific case with the entered client ratio, sets all client relationships to deleted which previous were related to the case but now are not supposed to.
        /// </summary>
        /// <param name="caseId">The case you wish to update all disbursements on.</param>
        /// <param name="clientRatio">The ratio of allocations between the clients.</param>
        public static void ApplyClientRatio(Guid caseId, Dictionary<Guid, decimal> clientRatio)
        {
            string tableName = DisbursementClientRelationshipCrud.Instance.TableName;
            var dr = new DatabaseLayer.DataTypes.DisbursementClientRelationship();

            // Read before the transaction begins, so the set of unbilled disbursements is fixed
            // for all the steps below.
            var disbursements = GetListOfNonBilledDisbursementsByCase(caseId);

            // A null return means no transaction was started; throwing here keeps the updates from
            // running outside one.
            if (DataCommandFactory.Instance.BeginTransaction() == null)
            {
                throw new BeginTransactionFailedException();
            }

            try
            {
                // First pass sets the percentage on existing rows for each listed client and
                // revives any that were soft-deleted.
                foreach (var item in clientRatio)
                {
                    using (IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
                    {
                        updateCommand.TableName = tableName;
                        updateCommand.AddValue(tableName + dr.Percentage.DatabaseField, item.Value);
                        updateCommand.AddValue(tableName + "IsDeleted", false);
                        updateCommand.Where.AddWhere(tableName + dr.ClientId.DatabaseField, item.Key);
                        // Only unbilled disbursements of the case are touched, so relationships on
                        // billed disbursements keep their percentages.
                        updateCommand.Where.AddWhere(tableName + dr.DisbursementId.DatabaseField, disbursements);
                        updateCommand.Execute();
                    }
                }

                // Add relationships for disbursements not yet connected to the client
                foreach (var item in clientRatio)
                {
                    // Each lookup reads inside the open transaction, so it sees the rows updated
                    // above.
                    var list = GetDisbursementsWithoutClient(item.Key, disbursements);

                    foreach (var guid in list)
                    {
                        var relationship = DisbursementClientRelationshipCrud.Instance.Create();
                        relationship.DisbursementId.Value = guid;
                        relationship.ClientId.Value = item.Key;
                        relationship.IsBilled.Value = false;
                        relationship.Percentage.Value = item.Value;

                        DisbursementClientRelationshipCrud.Instance.Write(relationship);
                    }
                }

                // Delete all other client relationships
                using (IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
                {
                    updateCommand.TableName = tableName;
                    updateCommand.AddValue(tableName + "IsDeleted", true);
                    updateCommand.Where.AddWhereNotIn(tableName + dr.ClientId.DatabaseField, clientRatio.Keys);
                    updateCommand.Where.AddWhere(tableName + dr.DisbursementId.DatabaseField, disbursements);
                    // Only live rows are flipped, so relationships that were already deleted are
                    // not rewritten.
                    updateCommand.Where.AddWhere(tableName + "IsDeleted", false);
                    updateCommand.Execute();
                }

                // Commit happens only after all three passes succeed; any exception rolls every
                // pass back and is rethrown unchanged.
                DataCommandFactory.Instance.CommitTransaction();
            }
            catch
            {
                DataCommandFactory.Instance.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Returns all disbursements that is related to the case which are not billed at all.
        /// </summary>
        /// <param name="caseId">Theid of the case you wish to get all the non billed disbursements on.</param>
        /// <returns>A list with all disbursements related to the case that is not billed.</returns>
        public static ICollection<Guid> GetListOfNonBilledDisbursementsByCase(Guid caseId)
        {
            var result = new Collection<Guid>();

            using (IDbSelectCommand command = DataCommandFactory.Instance.GetSelectDataCommand())
            using (IDbSelectCommand nonBilledCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                var d = new DatabaseLayer.DataTypes.DisbursementData();
                var dr = new DatabaseLayer.DataTypes.DisbursementClientRelationship();
                string tableName = DisbursementCrud.Instance.TableName;
                string relationshipTableName = DisbursementClientRelationshipCrud.Instance.TableName;

                // Subquery of disbursements that have at least one live billed client
                // relationship.
                nonBilledCommand.TableName = relationshipTableName;
                nonBilledCommand.AddField(relationshipTableName + dr.DisbursementId.DatabaseField);
                nonBilledCommand.Where.AddWhere(relationshipTableName + "IsDeleted", false);
                nonBilledCommand.Where.AddWhere(relationshipTableName + dr.IsBilled.DatabaseField, true);

                command.TableName = tableName;
                command.AddField(tableName + "GUID");
                command.Where.AddWhere(tableName + "IsDeleted", false);
                command.Where.AddWhere(tableName + d.CaseId.DatabaseField, caseId);
                // A disbursement drops out if any one client has been billed for it, even when
                // other clients have not.
                command.Where.AddWhereNotIn(tableName + "GUID", nonBilledCommand);

                command.Execute();
                while (command.Read())
                {
                    result.Add(command.GetGuid(tableName + "GUID"));
                }
            }

            return result;
        }

        /// <summary>
        /// Returns all disbursements not connected to a client.
        /// </summary>
        /// <param name="clientId">The client that you wish to get all disbursements not connected to.</param>
        /// <param name="disbursements">A list of all disbursements wish to check against the client.</param>
        /// <returns>All disbursements not connected to a client.</returns>
        private static ICollection<Guid> GetDisbursementsWithoutClient(Guid clientId, ICollection<Guid> disbursements)
        {
            var result = new Collection<Guid>();
            var guidResult = new Collection<Guid>();

            using (IDbSelectCommand command = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                string tableName = DisbursementClientRelationshipCrud.Instance.TableName;
                var dr = new DatabaseLayer.DataTypes.DisbursementClientRelationship();

                command.TableName = tableName;
                command.AddField(tableName + dr.DisbursementId.DatabaseField);
                command.Where.AddWhere(tableName + dr.ClientId.DatabaseField, clientId);
                command.Where.AddWhere(tableName + dr.DisbursementId.DatabaseField, disbursements);
                command.Where.AddWhere(tableName + "IsDeleted", false);

                command.Execute();

                while (command.Read())
                {
                    guidResult.Add(command.GetGuid(tableName + dr.DisbursementId.DatabaseField));
                }
            }

            // Keeps the order of the input and returns every input id the query did not find,
            // including duplicates in the input.
            foreach (Guid disbursementId in disbursements)
            {
                if (!guidResult.Contains(disbursementId))
                {
                    result.Add(disbursementId);
                }
            }

            return result;
        }

        /// <summary>
        /// Checks if there are already billed disbursements in the collection.
        /// </summary>
        /// <param name="disbursements">A list of disbursements you wish to check against.</param>
        /// <returns>
        /// <c>true</c> if there are already billed disbursements in the collection; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsBilledDisbursementsInCollection(ICollection<Guid> disbursements)
        {
            // Null and empty input both count as having nothing billed, and no query is run.
            if (disbursements == null)
            {
                return false;
            }

            if (disbursements.Count == 0)
            {
                return false;
            }

            using (IDbSelectCommand command = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                string tableName = DisbursementCrud.Instance.TableName;
                var tr = new DatabaseLayer.DataTypes.DisbursementData();

                command.TableName = tableName;
                // Summing the billed flag gives a value above zero when at least one matching row
                // is billed, so one query answers the question.
                command.AddSum(tableName + tr.IsBilled.DatabaseField);
                // The flag is read from the disbursement row, not from the client relationships
                // used by the unbilled lookup above.
                command.Where.AddWhere(tableName + "GUID", disbursements);

                command.Execute();
                return command.ReadScalarAsDecimal() > 0M;
            }
        }

        /// <summary>
        /// Calculates the travel expenses for a distance.
        /// </summary>
        /// <param name="distance">The distance of the travel.</param>
        /// <param name="pricePerKm">The price per km.</param>
        /// <param name="clientFactor">The client factor.</param>
        /// <returns>The amount of money needed to travel the distance.</returns>
        public static decimal CalculateTravelExpenses(int distance, decimal pricePerKm, decimal clientFactor)
        {
            // Price and factor are multiplied before the distance, then the result is rounded to
            // two decimals with halves rounded away from zero. Example: 1.85 per km × factor 1.1 ×
            // 25 km = 50.875, which becomes 50.88.
            return Math.Round((pricePerKm * clientFactor) * distance, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Calculates the travel expenses for a travel activity.
        /// </summary>
        /// <param name="invoicedActivity">The invoiced activity.</param>
        /// <returns>The amount of money needed to travel the distance.</returns>
        public static decimal CalculateTravelExpenses(InvoicedActivity invoicedActivity)
        {
            // Passes through to the same rounding rule, so the result matches the value computed
            // from the stored row data.
            return CalculateTravelExpenses(invoicedActivity.Distance, invoicedActivity.TravelingCostPerKm, invoicedActivity.ClientFactor);
        }

        /// <summary>
        /// Calculates the travel expenses for a travel activity.
        /// </summary>
        /// <param name="invoicedActivity">The invoiced activity.</param>
        /// <returns>The amount of money needed to travel the distance.</returns>
        internal static decimal CalculateTravelExpenses(DatabaseLayer.DataTypes.InvoicedActivityData invoicedActivity)
        {
            return CalculateTravelExpenses(invoicedActivity.Distance.Value, invoicedActivity.TravelingCostPerKm.Value, invoicedActivity.ClientFactor.Value);
        }

        /// <summary>
        /// Moves the disbursements to another case.
        /// </summary>
        /// <param name="disbursementIds">The disbursement ids.</param>
        /// <param name="caseId">The case id.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns>
        /// True on success, otherwise false.
        /// </returns>
        public static bool MoveDisbursementsToCase(IEnumerable<Guid> disbursementIds, Guid caseId, out string errorMessage)
        {
            // Passes the disbursement kind to the shared move routine, which fills the error
            // message and gives the success result.
            return ActivityAndDisbursementLogic.MoveToAnotherCase(ActivityAndDisbursementLogic.ActivityOrDisbursement.Disbursement, disbursementIds, caseId, out errorMessage);
        }
    }
}
