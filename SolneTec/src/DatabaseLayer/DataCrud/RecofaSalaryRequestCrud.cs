/*
 * Maps RecofaSalaryRequestData to the RecofaSalaryRequests table and adds one read that returns a
 * single non-deleted salary request of a case, picked by end date, or null when none exists.
 */
using System;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataCrud
{
    class RecofaSalaryRequestCrud : Crud<RecofaSalaryRequestData>
    {
        private static RecofaSalaryRequestCrud _instance;
        private RecofaSalaryRequestCrud() { }
        public static RecofaSalaryRequestCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RecofaSalaryRequestCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "RecofaSalaryRequests"; }
        }

        public RecofaSalaryRequestData ReadLastSalaryRequestOfCase(Guid caseId)
        {
            // Only supplies field names; the out argument of ReadFromSelectCommand overwrites it.
            RecofaSalaryRequestData data = new RecofaSalaryRequestData();

            using (IDbSelectCommand readCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                string tableName = Instance.TableName;

                readCommand.TableName = tableName;
                SetRecordInformationFields(readCommand);
                SetDataFields(readCommand);
                readCommand.Top = 1;

                readCommand.Where.AddWhere(tableName + data.CaseId.DatabaseField, caseId);
                readCommand.Where.AddWhere(tableName + "IsDeleted", false);

                // Top = 1 keeps only the first row of this end-date sort, and the false argument
                // sets its direction. Requests that share an end date have no further sort key, so
                // the database decides between them.
                readCommand.AddOrderByField(tableName + data.EndDate.DatabaseField, false);

                readCommand.Execute();

                if (ReadFromSelectCommand(readCommand, out data))
                {
                    return data;
                }
                // Returned inside the using block, so the command is still disposed.
                return null;
            }
        }
    }
}
