/*
 * Binds ReminderTagData to the ReminderTags table through the generic Crud base and exposes one
 * shared instance.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataCrud
{
	class ReminderTagCrud : Crud<ReminderTagData>
    {
        private ReminderTagCrud() { }

        /// <summary>
        /// Built during type initialisation, so Instance needs no null check.
        /// </summary>
        private static ReminderTagCrud _instance = new ReminderTagCrud();
        public static ReminderTagCrud Instance
        {
            get { return _instance; }
        }

        public override string TableName
        {
            get { return "ReminderTags"; }
        }
    }
}
