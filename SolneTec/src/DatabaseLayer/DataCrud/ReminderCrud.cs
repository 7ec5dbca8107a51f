/*
 * Gives one shared data-access object for the Reminders table, created on the first read of
 * Instance. The generic Crud base supplies all record operations.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud {

    internal class ReminderCrud : Crud<ReminderData> {
        private static ReminderCrud _instance;

        private ReminderCrud() {
        }

        public static ReminderCrud Instance{
            get{
                if (_instance == null){
                    _instance = new ReminderCrud();
                }
                return _instance;
            }
        }

        public override string TableName => "Reminders";
    }
}
