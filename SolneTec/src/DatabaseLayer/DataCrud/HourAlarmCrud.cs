/*
 * Gives access to the "TimeReminders" table for HourAlarmData records through one shared instance,
 * and inherits all record handling from Crud.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class HourAlarmCrud : Crud<HourAlarmData>
    {
        private static HourAlarmCrud _instance;
        private HourAlarmCrud()
        {
        }
        /// <summary>
        /// The instance is created on the first read and returned on every later read. The private
        /// constructor makes this property the only way to obtain one.
        /// </summary>
        public static HourAlarmCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new HourAlarmCrud();
                }
                return _instance;
            }
        }
        public override string TableName
        {
            get { return "TimeReminders"; }
        }
    }
}
