/*
 * Binds LogData to the Logs table through the generic Crud base and exposes one shared instance
 * through Instance.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataCrud
{
    class LogCrud : Crud<LogData>
    {
        private static LogCrud _instance;
        /// <summary>
        /// Private, so code outside the class cannot create a second object.
        /// </summary>
        private LogCrud() { }
        public static LogCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LogCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "Logs"; }
        }
    }
}
