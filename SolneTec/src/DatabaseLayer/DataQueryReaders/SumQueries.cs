/*
 * Builds aggregate selects on the activity table that sum activity durations per case, for a
 * client's unbilled activities, per employee day or per tijdschrijfgroep. Every method skips rows
 * flagged IsDeleted. Column names are formed by prefixing the table name to the DatabaseField of a
 * new ActivityData, which is used only for these names. Only CalculateTotalTimeTijdschrijfgroep
 * builds its conditions through an ActivityFilter; the others add their where clauses directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataFilters;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;

namespace SolneTec.DatabaseLayer.DataQueryReaders
{
    public static class SumQueries
    {
        /// <summary>
        /// Sums the Duration of one case's activities; from and till are inclusive bounds on Date
        /// and each is left out when null, so with neither bound all of the case's activities
        /// count.
        /// </summary>
        public static int CalculateTotalTimeOfCase(Guid caseId, DateTime? from = null, DateTime? till=null)
        {

            ActivityData data = new ActivityData();
            using (IDbSelectCommand cmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                string tableName = ActivityCrud.Instance.TableName;
                cmd.AddSum(tableName + data.Duration.DatabaseField);
                cmd.Where.AddWhere(tableName + data.CaseId.DatabaseField, caseId);
                cmd.Where.AddWhere(tableName + "IsDeleted", false);

                if (from.HasValue)
                {
                    cmd.Where.AddWhere(tableName + data.Date.DatabaseField, from.Value, DbFieldComparer.NotSmallerThan);
                }
                if (till.HasValue)
                {
                    cmd.Where.AddWhere(tableName + data.Date.DatabaseField, till.Value, DbFieldComparer.NotGreaterThan);
                }

                // Grouping by case id, which the where clause also fixes, yields at most one row,
                // whose sum ReadScalarAsInteger returns.
                cmd.AddGroupByField(tableName + data.CaseId.DatabaseField);

                cmd.TableName = tableName;

                int totalTime = cmd.ReadScalarAsInteger();
                return totalTime;
            }
        }

        public static int SumNonBilledActivities(Guid clientId, Guid caseId)
        {
            string tableName = ActivityCrud.Instance.TableName;

            string tableNameActivityClient =
                ActivityClientRelationshipCrud.Instance.TableName;

            ActivityData data = new ActivityData();
            ActivityClientRelationship rData = new ActivityClientRelationship();

            using (IDbSelectCommand selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                selectCmd.TableName = tableName;

                // AddSum returns the name under which the sum is read back after Execute.
                string outputParameter = selectCmd.AddSum(tableName + data.Duration.DatabaseField);

                selectCmd.Where.AddWhere(tableName + data.CaseId.DatabaseField, caseId);
                selectCmd.Where.AddWhere(tableName + data.IsCanceled.DatabaseField, false);
                selectCmd.Where.AddWhere(tableName + "IsDeleted", false);

                string isBilledField = tableName + data.IsBilled.DatabaseField;
                // A raw condition that keeps activities whose IsBilled value is null or below
                // 0.995.
                selectCmd.Where.AddWhere(isBilledField + " IS NULL OR " + isBilledField +"<0.995");

                using (IDbSelectCommand cmd = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    cmd.TableName = tableNameActivityClient;
                    cmd.AddField(tableNameActivityClient + rData.ActivityId.DatabaseField);
                    // Guid.Empty as clientId drops the client condition, so links to any client
                    // count.
                    if (clientId != Guid.Empty)
                    {
                        cmd.Where.AddWhere(tableNameActivityClient + rData.ClientId.DatabaseField, clientId);
                    }
                    // Only links that are neither billed nor deleted supply activity ids.
                    cmd.Where.AddWhere(tableNameActivityClient + rData.IsBilled.DatabaseField, false);
                    cmd.Where.AddWhere(tableNameActivityClient + "IsDeleted", false);

                    // The inner select of linked activity ids becomes an IN list on the activity
                    // GUID column.
                    selectCmd.Where.AddWhereIn(tableName + "GUID", cmd);
                }

                selectCmd.Execute();

                if (selectCmd.Read())
                {
                    return selectCmd.GetInteger(outputParameter);
                }
                else
                {
                    // No result row gives 0.
                    return 0;
                }
            }
        }

        /// <summary>
        /// Sums the Duration of one employee's activities on exactly the given date value, grouped
        /// by that date so that a single sum comes back.
        /// </summary>
        public static int CalculateDayTimeOfEmployee(DateTime date, Guid employeeId)
        {

            ActivityData data = new ActivityData();
            using (IDbSelectCommand cmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                string tableName = ActivityCrud.Instance.TableName;
                cmd.AddSum(tableName + data.Duration.DatabaseField);
                cmd.Where.AddWhere(tableName + data.EmployeeId.DatabaseField, employeeId);
                cmd.Where.AddWhere(tableName + data.Date.DatabaseField, date);
                cmd.Where.AddWhere(tableName + "IsDeleted", false);
                
                cmd.AddGroupByField(tableName + data.Date.DatabaseField);

                cmd.TableName = tableName;

                int totalTime = cmd.ReadScalarAsInteger();
                return totalTime;
            }
        }

        /// <summary>
        /// Berekent de totale tijd per tijdschrijfgroep voor een zaak
        /// </summary>
        /// <param name="caseId"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public static IDictionary<Guid, int> CalculateTotalTimeTijdschrijfgroep(Guid caseId, DateTime beginDate, DateTime endDate)
        {
            string tableName = ActivityCrud.Instance.TableName;
            IDictionary<Guid, int> timeList = new Dictionary<Guid, int>(10);
            ActivityData data = new ActivityData();
            
            var filter = new ActivityFilter();
            filter.CaseId = caseId;
            // Trivalent.Unknown keeps canceled and non-canceled activities alike.
            filter.IsCanceled = Trivalent.Unknown;

            // A default DateTime has zero ticks and leaves that bound unset, so passing default
            // for both dates sums over all dates.
            if (beginDate.Ticks > 0) filter.FromDate = beginDate;
            if (endDate.Ticks > 0) filter.ToDate  = endDate;
            
            using (IDbSelectCommand cmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                cmd.TableName = tableName;
                cmd.AddField(tableName + data.TijdschrijfgroepId.DatabaseField);
                string outputParam = cmd.AddSum(ActivityCrud.Instance.TableName + data.Duration.DatabaseField);

                filter.SetWhereClauses(cmd);                
                cmd.Where.AddWhere(tableName + "IsDeleted", false);                

                // Returns one row per tijdschrijfgroep id, each carrying the summed duration.
                cmd.AddGroupByField(tableName + data.TijdschrijfgroepId.DatabaseField);

                cmd.Execute();

                while (cmd.Read())
                {
                    Guid tijdschrijfgroepId = cmd.GetGuid(ActivityCrud.Instance.TableName + data.TijdschrijfgroepId.DatabaseField);
                    int dayValue = cmd.GetInteger(outputParam);

                    // Adds to an existing entry instead of calling Add, so a repeated id does not
                    // throw: rows of 30 and 45 for the same id give 75.
                    if (timeList.ContainsKey(tijdschrijfgroepId))
                    {
                        timeList[tijdschrijfgroepId] += dayValue;
                    }
                    else
                    {
                        timeList.Add(tijdschrijfgroepId, dayValue);
                    }
                    
                }

            }

            return timeList;
        }



        
    }
}
