/*
 * Binds DeadlineData to the Deadlines table through the generic Crud base and exposes one shared
 * instance.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataCrud
{
    class DeadlineCrud : Crud<DeadlineData>
    {
        private static DeadlineCrud _instance;
        private DeadlineCrud() { }
        public static DeadlineCrud Instance
        {
            get
            {
                // The object is created on the first read of Instance; every later read returns
                // that same object.
                if (_instance == null)
                {
                    _instance = new DeadlineCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "Deadlines"; }
        }
    }
}
