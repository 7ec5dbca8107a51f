/*
 * Maps RecofaRetainerRequestData to the RecofaRetainerRequests table and adds one read that
 * returns a single non-deleted retainer request of a case, chosen by its end date, or null when
 * the case has none.
 */
using System;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataCrud
{
    class RecofaRetainerRequestCrud : Crud<RecofaRetainerRequestData>
    {
        private static RecofaRetainerRequestCrud _instance;
        private RecofaRetainerRequestCrud() { }
        public static RecofaRetainerRequestCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RecofaRetainerRequestCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "RecofaRetainerRequests"; }
        }

        public RecofaRetainerRequestData ReadLastRetainerRequestOfCase(Guid caseId)
        {
            // Used only for field names; ReadFromSelectCommand sets data through its out
            // parameter.
            RecofaRetainerRequestData data = new RecofaRetainerRequestData();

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
                // sets its direction. Requests with equal end dates have no further sort key, so
                // the database decides between them.
                readCommand.AddOrderByField(tableName + data.EndDate.DatabaseField, false);

                readCommand.Execute();

                if (ReadFromSelectCommand(readCommand, out data))
                {
                    return data;
                }
            }
            // Reached when no row was read.
            return null;
        }
    }
}
