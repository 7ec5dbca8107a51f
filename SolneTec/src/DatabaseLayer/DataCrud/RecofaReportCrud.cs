/*
 * Maps RecofaReportData to the RecofaReports table and adds case-scoped reads that filter on case
 * id and skip rows flagged as deleted. Two methods load full records through the base class's
 * field setup and ReadFromSelectCommand, one only checks whether a row exists, and one returns a
 * single report number as a scalar. Each method creates a RecofaReportData only to obtain column
 * names, which are the table name followed by each field's DatabaseField.
 */
using System;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataCrud
{
    class RecofaReportCrud : Crud<RecofaReportData>
    {
        private static RecofaReportCrud _instance;
        private RecofaReportCrud() { }
        public static RecofaReportCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RecofaReportCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "RecofaReports"; }
        }

        public RecofaReportData ReadLastReportOfCase(Guid caseId)
        {
            // Serves only as a source of field names; the out argument below replaces it.
            RecofaReportData data = new RecofaReportData();

            using (IDbSelectCommand readCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                string tableName = Instance.TableName;

                readCommand.TableName = tableName;
                // Selects the record-information columns and the data columns, the same set used
                // by every full read in this class.
                SetRecordInformationFields(readCommand);
                SetDataFields(readCommand);
                readCommand.Top = 1;

                readCommand.Where.AddWhere(tableName + data.CaseId.DatabaseField, caseId);
                readCommand.Where.AddWhere(tableName + "IsDeleted", false);

                // With Top = 1, only the first row of the report-number sort is returned, and the
                // false argument sets the sort direction. The result is null when the case has no
                // non-deleted report.
                readCommand.AddOrderByField(tableName + data.ReportNumber.DatabaseField, false);

                readCommand.Execute();

                if (ReadFromSelectCommand(readCommand, out data))
                {
                    return data;
                }
            }
            return null;
        }

        public RecofaReportData ReadReportOfCase(Guid caseId, int reportNumber)
        {
            RecofaReportData data = new RecofaReportData();

            using (IDbSelectCommand readCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                string tableName = Instance.TableName;

                readCommand.TableName = tableName;
                SetRecordInformationFields(readCommand);
                SetDataFields(readCommand);

                readCommand.Where.AddWhere(tableName + data.CaseId.DatabaseField, caseId);
                readCommand.Where.AddWhere(tableName + "IsDeleted", false);
                // Case, report number and the deleted flag together pick the report. No Top or
                // sort is set, so if more than one row matches, ReadFromSelectCommand decides
                // which one is read.
                readCommand.Where.AddWhere(tableName + data.ReportNumber.DatabaseField, reportNumber);

                readCommand.Execute();

                if (ReadFromSelectCommand(readCommand, out data))
                {
                    return data;
                }
            }
            // Null when the case has no non-deleted report with that number.
            return null;
        }

        public bool ReportExists(Guid caseId, int reportNumber)
        {
            RecofaReportData data = new RecofaReportData();

            using (IDbSelectCommand readCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                string tableName = Instance.TableName;

                readCommand.TableName = tableName;
                SetRecordInformationFields(readCommand);
                SetDataFields(readCommand);
                readCommand.Top = 1;

                readCommand.Where.AddWhere(tableName + data.CaseId.DatabaseField, caseId);
                readCommand.Where.AddWhere(tableName + "IsDeleted", false);
                readCommand.Where.AddWhere(tableName + data.ReportNumber.DatabaseField, reportNumber);

                readCommand.Execute();
                // True when the query yields at least one row; none of the selected columns are
                // read.
                return readCommand.Read();
            }
        }

        /// <summary>
        /// Returns the number of the case's non-deleted report whose period covers the date, or -1
        /// when none does. Both ends are inclusive: a report from 1 March to 31 March covers 1 and 31 March.
        /// </summary>
        public int ReportNumberOfDayAndCase(DateTime date, Guid caseId)
        {
            using (IDbSelectCommand command = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                RecofaReportData reportData = new RecofaReportData();
                string tableName = Instance.TableName;

                command.TableName = tableName;

                // Only the report number is selected, so ExecuteScalar yields its value from the
                // first matching row. No sort is set, so when periods overlap, the database
                // decides which row comes first.
                command.AddField(tableName + reportData.ReportNumber.DatabaseField);

                command.Where.AddWhere(tableName + reportData.CaseId.DatabaseField, caseId);
                command.Where.AddWhere(tableName + "IsDeleted", false);
                command.Where.AddWhere(
                    tableName + reportData.BeginDate.DatabaseField, date, DbFieldComparer.NotGreaterThan);
                command.Where.AddWhere(
                    tableName + reportData.EndDate.DatabaseField, date, DbFieldComparer.NotSmallerThan);

                object result = command.ExecuteScalar();

                // No row (null) and a database NULL both give -1.
                if (result == null || Convert.IsDBNull(result))
                {
                    return -1;
                }
                return Convert.ToInt32(result);
            }
        }
    }
}
