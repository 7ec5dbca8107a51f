/*
 * Binds RoleData to the Roles table through the generic Crud base and exposes one shared instance.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataCrud
{
    class RoleCrud : Crud<RoleData>
    {
        private static RoleCrud _instance;
        private RoleCrud() { }
        public static RoleCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The object is created on the first read of Instance; every later read
                    // returns that same object.
                    _instance = new RoleCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "Roles"; }
        }
    }
}
