/*
 * Builds one SELECT over the activity, case and employee tables, joined by equality conditions in
 * the WHERE clause, and maps each result row to an ActivityDTO. Each column name is the table name
 * followed by a field name, given either as a literal or taken from the DatabaseField of a
 * throwaway data object. Rows whose activity, case or lawyer is marked deleted are excluded, and
 * the caller's filter adds its own conditions before execution.
 */
using System.Collections.Generic;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.BusinessLayer.DTOs.Readers
{
    public static class ActivityDtoReader
    {
        private static readonly string ActivityTable = ActivityCrud.Instance.TableName;
        private static readonly string CaseTable = CaseCrud.Instance.TableName;
        private static readonly string LawyerTable = EmployeeCrud.Instance.TableName;
        /// <summary>
        /// These instances are only read for their column names, never for their values.
        /// </summary>
        private static readonly ActivityData DummyActivity = new ActivityData();
        private static readonly CaseData DummyCase = new CaseData();
        private static readonly EmployeeData DummyLawyer = new EmployeeData();

        public static ICollection<ActivityDTO> Read(IDataFilter filter)
        {
            var result = new List<ActivityDTO>();
            using (var command = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                // The tables go in as a comma-separated list; without the two join conditions
                // below this would be a cross product.
                command.TableName = string.Concat(
                    ActivityTable,
                    ", ",
                    CaseTable,
                    ", ",
                    LawyerTable);
                command.AddField(ActivityTable + "GUID");
                command.AddField(CaseTable + DummyCase.Name.DatabaseField);
                command.AddField(CaseTable + DummyCase.Number.DatabaseField);
                command.AddField(ActivityTable + DummyActivity.Date.DatabaseField);
                command.AddField(ActivityTable + DummyActivity.Description.DatabaseField);
                command.AddField(ActivityTable + DummyActivity.Duration.DatabaseField);
                command.Where.AddWhere(ActivityTable + "CaseGUID" + "=" + CaseTable + "GUID");
                // The employee table supplies no fields; joining it only drops activities whose
                // lawyer row is missing or deleted.
                command.Where.AddWhere(ActivityTable + "LawyerGUID" + "=" + LawyerTable + "GUID");
                command.Where.AddWhere("ActivitiesIsDeleted", false);
                command.Where.AddWhere("CasesIsDeleted", false);
                command.Where.AddWhere("LawyersIsDeleted", false);
                // A null filter is allowed and leaves only the base conditions.
                filter?.SetWhereClauses(command);
                command.Execute();
                while (command.Read())
                {
                    // Reads use the same composed names as AddField, so a renamed field must
                    // change in both places.
                    var activityId = command.GetGuid(ActivityTable + "GUID");
                    var caseName = command.GetString(CaseTable + DummyCase.Name.DatabaseField);
                    var caseNumber = command.GetString(CaseTable + DummyCase.Number.DatabaseField);
                    var activityDate = command.GetDateTime(ActivityTable + DummyActivity.Date.DatabaseField);
                    var description = command.GetString(ActivityTable + DummyActivity.Description.DatabaseField);
                    var duration = command.GetInteger(ActivityTable + DummyActivity.Duration.DatabaseField);
                    var dto = new ActivityDTO
                    {
                        Id = activityId,
                        CaseName = caseName,
                        CaseNumber = caseNumber,
                        Date = activityDate,
                        Description = description,
                        Duration = duration
                    };
                    result.Add(dto);
                }
            }

            return result;
        }
    }
}
