/*
 * Loads activities from the named query "ActivitiesWithCaseAndEmployee", attaching the case and
 * employee columns of the same row, then fills in their tag codes. The three crud singletons
 * register their fields on one select command before it runs, and each row is consumed by
 * ActivityCrud and then by the other two.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using System;
using System.Collections.Generic;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataQueryReaders
{
    public static class ActivityWithCaseReader
    {
        public const string QUERY_NAME = "ActivitiesWithCaseAndEmployee";

        public static ICollection<Activity> ReadQuery()
        {
            return ReadQuery(null);
        }

        public static ICollection<Activity> ReadQuery(IDataFilter filter)
        {
            Dictionary<Guid, Activity> returnList = new Dictionary<Guid, Activity>();
            using (IDbSelectCommand dataCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dataCommand.TableName = QUERY_NAME;
                ActivityCrud.Instance.SetRecordInformationFields(dataCommand);
                ActivityCrud.Instance.SetDataFields(dataCommand);
                CaseCrud.Instance.SetRecordInformationFields(dataCommand);
                CaseCrud.Instance.SetDataFields(dataCommand);
                EmployeeCrud.Instance.SetRecordInformationFields(dataCommand);
                EmployeeCrud.Instance.SetDataFields(dataCommand);

                // With a null filter no where clauses are added, so every row of the named query
                // is read.
                if (filter != null)
                    filter.SetWhereClauses(dataCommand);

                dataCommand.Execute();

                ActivityData activityData;
                // ReadFromSelectCommand moves to the next row and returns false at the end; the
                // GetCurrentData calls below read that same row, so this order must stay.
                while (ActivityCrud.Instance.ReadFromSelectCommand(dataCommand, out activityData))
                {
                    Activity activity = new Activity(activityData);
                    CaseData caseData = CaseCrud.Instance.GetCurrentData(dataCommand);
                    EmployeeData employeeData = EmployeeCrud.Instance.GetCurrentData(dataCommand);
                    activity.SetCaseData(caseData);
                    activity.SetEmployeeData(employeeData);
                    // Dictionary.Add throws if an activity id comes back twice.
                    returnList.Add(activity.Id, activity);
                }
            }
            // SetTags runs its own select after this command is disposed and finds each activity
            // by its id key.
            SetTagProperties.SetTags("Activity", returnList);

            return returnList.Values;
        }
    }
}
