/*
 * Binds NonBillableUserData to the NonBillableUsers table through the generic Crud base. Unlike
 * most of these classes it is public, and it exposes one shared instance.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataCrud
{
	public class NonBillableUserCrud : Crud<NonBillableUserData>
	{
        private static NonBillableUserCrud _instance;
        private NonBillableUserCrud() { }
        public static NonBillableUserCrud Instance
        {
            get
            {
                // The object is created on the first read of Instance and reused afterwards.
                if (_instance == null)
                {
                    _instance = new NonBillableUserCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "NonBillableUsers"; }
        }
    }
}
