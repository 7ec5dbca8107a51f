/*
 * Loads agenda entries: non-deleted deadlines with the number and name of their case and the name
 * of their employee, flattened into AgendaDTO objects. A single SELECT on the deadlines table
 * left-joins cases and employees. A deadline with no case or no employee therefore still appears.
 * The joined deleted flags are accepted when false or NULL for that reason. An optional caller
 * filter adds further WHERE clauses before the query runs.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer.DTOs.Readers
{
    public static class AgendaDtoReader
    {
        private static readonly string DeadlineTable = DeadlineCrud.Instance.TableName;
        private static readonly string CaseTable = CaseCrud.Instance.TableName;
        private static readonly string LawyerTable = EmployeeCrud.Instance.TableName;
        /// <summary>
        /// These instances are used only to get the column name suffix of a field through
        /// DatabaseField.
        /// </summary>
        private static readonly DeadlineData DummyDeadline = new DeadlineData();
        private static readonly CaseData DummyCase = new CaseData();
        private static readonly EmployeeData DummyLawyer = new EmployeeData();

        public static ICollection<AgendaDTO> Read(IDataFilter filter)
        {
            var result = new List<AgendaDTO>();
            using (IDbSelectCommand command = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                command.TableName = DeadlineTable ?? "";
                // Column names are the table name followed by the field name. The deadline's case
                // key is the deadlines table name plus "CaseGUID", matched to the case table name
                // plus "GUID".
                command.AddLeftJoin(CaseTable, DeadlineTable + "CaseGUID", CaseTable + "GUID");
                command.AddLeftJoin(LawyerTable, DeadlineTable + "EmployeeGUID", LawyerTable + "GUID");
                command.AddField(DeadlineTable + "GUID");
                command.AddField(CaseTable + DummyCase.Number.DatabaseField);
                command.AddField(CaseTable + DummyCase.Name.DatabaseField);
                command.AddField(LawyerTable + DummyLawyer.Name.DatabaseField);
                command.AddField(DeadlineTable + DummyDeadline.Date.DatabaseField);
                command.AddField(DeadlineTable + DummyDeadline.Description.DatabaseField);
                command.AddField(DeadlineTable + DummyDeadline.StartTime.DatabaseField);
                command.AddField(DeadlineTable + DummyDeadline.Type.DatabaseField);
                command.AddField(DeadlineTable + DummyDeadline.IsFinished.DatabaseField);
                command.Where.AddWhere("DeadlinesIsDeleted", false);

                // Queries in the LEFT JOIN relations shouldn't have WHERE clauses with SQL KEYWORDS like 'AND', 'OR',
                // 'SELECT', 'FROM' or 'JOIN'. Therefore the where clauses are statically provided here and use the
                // concatination in the database instead:
                command.Where.AddWhereOr("CasesIsDeleted=0", "CasesIsDeleted IS NULL");
                // The same NULL-tolerant deleted check for the employee join keeps deadlines that
                // have no assigned employee.
                command.Where.AddWhereOr("LawyersIsDeleted=0", "LawyersIsDeleted IS NULL");
                // With a null filter, every non-deleted deadline is returned.
                if (filter != null)
                {
                    // The filter's clauses are added after the fixed deleted checks.
                    filter.SetWhereClauses(command);
                }

                command.Execute();
                while (command.Read())
                {
                    // Each value is read back under the same table-plus-field name it was added
                    // with. Any change to the AddField list above must be mirrored here.
                    var id = command.GetGuid($"{DeadlineTable}GUID");
                    string caseNumber = command.GetString($"{CaseTable}{DummyCase.Number.DatabaseField}");
                    string caseName = command.GetString($"{CaseTable}{DummyCase.Name.DatabaseField}");
                    string employeeName = command.GetString($"{LawyerTable}{DummyLawyer.Name.DatabaseField}");
                    var date = command.GetDateTime($"{DeadlineTable}{DummyDeadline.Date.DatabaseField}");
                    string description = command.GetString($"{DeadlineTable}{DummyDeadline.Description.DatabaseField}");
                    var startTime = command.GetDateTime($"{DeadlineTable}{DummyDeadline.StartTime.DatabaseField}");
                    // The stored integer is cast straight to AgendaType without checking that it
                    // is a defined value.
                    var type = (AgendaType) command.GetInteger($"{DeadlineTable}{DummyDeadline.Type.DatabaseField}");
                    var isFinished = command.GetBoolean($"{DeadlineTable}{DummyDeadline.IsFinished.DatabaseField}");
                    result.Add(new AgendaDTO
                    {
                        Id = id,
                        CaseNumber = caseNumber,
                        CaseName = caseName,
                        EmployeeName = employeeName,
                        Date = date,
                        Description = description,
                        StartTime = startTime,
                        Type = type,
                        IsFinished = isFinished,
                    });
                }
            }

            // If no row matches, an empty list is returned rather than null.
            return result;
        }
    }
}
