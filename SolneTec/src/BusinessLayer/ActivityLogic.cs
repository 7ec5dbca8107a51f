/*
 * Reads and updates activities and their per-client share rows. ApplyClientRatio rewrites the
 * client split of a case's unbilled activities in one transaction. It uses
 * GetListOfNonBilledActivitiesByCase to choose the activities and GetActivitiesWithoutClient to
 * find where share rows are missing. The remaining public methods are standalone reads, and moving
 * activities is handed to the shared move routine with the activity descriptor.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataQueryReaders;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer
{
    public static class ActivityLogic
    {
        /// <summary>
        /// Loaded on the first read of ActivityTags and reused afterwards; nothing here reloads it.
        /// </summary>
        private static TagList _tagList;
        public static TagList ActivityTags
        {
            get
            {
                if (_tagList == null)
                    _tagList = TagList.GetAvailableTagsForObject("Activity");
                return _tagList;
            }
        }

        /// <summary>
        /// Sums the duration column over non-deleted activities, with the filter adding further
        /// conditions; a null filter sums all of them. The ActivityData instance only supplies the
        /// field name.
        /// </summary>
        public static int GetTotalDuration(ActivityFilter activityFilter)
        {
            var tempData = new ActivityData();
            var table = ActivityCrud.Instance.TableName;

            using (var importSelect = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                importSelect.TableName = table;
                importSelect.AddSum(table + tempData.Duration.DatabaseField);
                importSelect.Where.AddWhere(table + "IsDeleted", false);
                activityFilter?.SetWhereClauses(importSelect);

                return importSelect.ReadScalarAsInteger();
            }
        }

        /// <summary>
        /// Rewrites shares in three passes: update existing rows, insert missing ones, then
        /// soft-delete clients not in the ratio. Example: the ratio is A 60 and B 40, the unbilled
        /// activities are X and Y, and X has rows A 50 and C 50. Pass one sets X-A to 60, pass two
        /// adds X-B 40, Y-A 60 and Y-B 40, and pass three flags X-C deleted. Ratio values are
        /// written exactly as given, with no check that they add up.
        /// </summary>
        public static void ApplyClientRatio(Guid caseId, Dictionary<Guid, decimal> clientRatio)
        {
            var table = ActivityClientRelationshipCrud.Instance.TableName;
            var values = new ActivityClientRelationship();
            var lstActivityIds = GetListOfNonBilledActivitiesByCase(caseId);

            // A null transaction means it could not start, so the method throws before any write.
            if (DataCommandFactory.Instance.BeginTransaction() == null)
                throw new BeginTransactionFailedException();

            try
            {
                foreach (var ratio in clientRatio)
                {
                    using (var update = DataCommandFactory.Instance.GetUpdateDataCommand())
                    {
                        update.TableName = table;
                        update.AddValue(table + values.Percentage.DatabaseField, ratio.Value);
                        // Clearing IsDeleted revives a client's soft-deleted rows. This pass must
                        // run before the insert pass, whose lookup ignores deleted rows; otherwise
                        // those activities would get a second row for the same client.
                        update.AddValue(table + "IsDeleted", false);
                        update.Where.AddWhere(table + values.ClientId.DatabaseField, ratio.Key);
                        // The activity list was read before the transaction began, so every pass
                        // works on the same set of unbilled activities.
                        update.Where.AddWhere(table + values.ActivityId.DatabaseField, lstActivityIds);
                        update.Execute();
                    }
                }

                foreach (var ratio in clientRatio)
                {
                    foreach (var activityId in GetActivitiesWithoutClient(ratio.Key, lstActivityIds))
                    {
                        var activityClientRelationship = ActivityClientRelationshipCrud.Instance.Create();
                        activityClientRelationship.ActivityId.Value = activityId;
                        activityClientRelationship.ClientId.Value = ratio.Key;
                        activityClientRelationship.IsBilled.Value = false;
                        activityClientRelationship.Percentage.Value = ratio.Value;

                        ActivityClientRelationshipCrud.Instance.Write(activityClientRelationship);
                    }
                }

                // Any remaining live share row of a client absent from the ratio is flagged
                // deleted rather than removed.
                using (var update = DataCommandFactory.Instance.GetUpdateDataCommand())
                {
                    update.TableName = table;
                    update.AddValue(table + "IsDeleted", true);
                    update.Where.AddWhereNotIn(table + values.ClientId.DatabaseField, clientRatio.Keys);
                    update.Where.AddWhere(table + values.ActivityId.DatabaseField, lstActivityIds);
                    update.Where.AddWhere(table + "IsDeleted", false);
                    update.Execute();
                }

                DataCommandFactory.Instance.CommitTransaction();
            }
            catch
            {
                // Rolls back and rethrows, so the caller sees the original exception.
                DataCommandFactory.Instance.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Returns the case's non-deleted activities that have no live billed share row. An
        /// activity billed for one client is excluded even if the other clients' shares are
        /// unbilled.
        /// </summary>
        public static ICollection<Guid> GetListOfNonBilledActivitiesByCase(Guid caseId)
        {
            var lstIds = new Collection<Guid>();

            using (var getUnusedIds = DataCommandFactory.Instance.GetSelectDataCommand())
            using (var getUsedIds = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                var activityData = new ActivityData();
                var activityClientData = new ActivityClientRelationship();

                var table = ActivityCrud.Instance.TableName;
                var tableXtra = ActivityClientRelationshipCrud.Instance.TableName;

                getUsedIds.TableName = tableXtra;
                getUsedIds.AddField(tableXtra + activityClientData.ActivityId.DatabaseField);
                getUsedIds.Where.AddWhere(tableXtra + "IsDeleted", false);
                getUsedIds.Where.AddWhere(tableXtra + activityClientData.IsBilled.DatabaseField, true);

                getUnusedIds.TableName = table;
                getUnusedIds.AddField(table + "GUID");
                getUnusedIds.Where.AddWhere(table + "IsDeleted", false);
                getUnusedIds.Where.AddWhere(table + activityData.CaseId.DatabaseField, caseId);
                // getUsedIds is never executed on its own; it serves only as the NOT IN subquery
                // here.
                getUnusedIds.Where.AddWhereNotIn(table + "GUID", getUsedIds);
                getUnusedIds.Execute();

                while (getUnusedIds.Read())
                {
                    lstIds.Add(getUnusedIds.GetGuid(table + "GUID"));
                }
            }

            return lstIds;
        }

        /// <summary>
        /// Returns, in input order, the given activities that lack a non-deleted share row for the
        /// client. The rows that do have the client are read once, and the difference is taken in
        /// memory.
        /// </summary>
        private static ICollection<Guid> GetActivitiesWithoutClient(Guid clientId, ICollection<Guid> activities)
        {
            var lstWithoutClient = new Collection<Guid>();
            var lstWithClient = new Collection<Guid>();

            using (var data = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                var table = ActivityClientRelationshipCrud.Instance.TableName;
                var values = new ActivityClientRelationship();

                data.TableName = table;
                data.AddField(table + values.ActivityId.DatabaseField);
                data.Where.AddWhere(table + values.ClientId.DatabaseField, clientId);
                data.Where.AddWhere(table + values.ActivityId.DatabaseField, activities);
                data.Where.AddWhere(table + "IsDeleted", false);
                data.Execute();

                while (data.Read())
                {
                    lstWithClient.Add(data.GetGuid(table + values.ActivityId.DatabaseField));
                }
            }

            foreach (var activityId in activities)
            {
                if (!lstWithClient.Contains(activityId))
                {
                    lstWithoutClient.Add(activityId);
                }
            }

            return lstWithoutClient;
        }

        /// <summary>
        /// Null or empty input returns false without a query. Otherwise it sums the activity
        /// table's own billed flag over the ids, with no IsDeleted condition, and reports true for
        /// any total above zero.
        /// </summary>
        public static bool IsBilledActivitiesInCollection(ICollection<Guid> activities)
        {
            if (activities == null) return false;
            if (activities.Count == 0) return false;

            using (var data = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                var table = ActivityCrud.Instance.TableName;
                var values = new ActivityData();

                data.TableName = table;
                data.AddSum(table + values.IsBilled.DatabaseField);
                data.Where.AddWhere(table + "GUID", activities);
                data.Execute();

                return data.ReadScalarAsDecimal() > 0;
            }
        }

        /// <summary>
        /// Reads the current user's recent list, loads those activities with their cases, and
        /// orders them newest input time first. The ordering is deferred, so the sort and the time
        /// lookups run when the result is enumerated. If an id appears twice in the recent list,
        /// the first entry's time is used, and ids the reader does not return are simply absent.
        /// </summary>
        public static IOrderedEnumerable<Activity> GetRecentActivities()
        {
            var idList = new List<Activity>();
            var inputList = RecentActivityCrud.Instance.ReadRecentActivityListForCurrentUser();

            var activityFilter = new ActivityFilter();
            activityFilter.Ids = inputList.Select(data => data.ActivityId.Value);
            var activities = ActivityWithCaseReader.ReadQuery(activityFilter);

            foreach (var activity in activities)
            {
                idList.Add(activity);
            }


            return idList.OrderByDescending(activity => inputList.First(data => data.ActivityId.Value == activity.Id).InputTime.Value);
        }

        /// <summary>
        /// Thin wrapper over the shared move routine, which refuses the move when any selected
        /// activity has a billed share.
        /// </summary>
        public static bool MoveActivitiesToCase(IEnumerable<Guid> activityIds, Guid caseId, out string errorMessage)
        {
            return ActivityAndDisbursementLogic.MoveToAnotherCase(ActivityAndDisbursementLogic.ActivityOrDisbursement.Activity, activityIds, caseId, out errorMessage);
        }        
    }
}
