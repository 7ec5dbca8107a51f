/*
 * Binds IncassoClaimData to the IncassoClaims table through the generic Crud base and exposes one
 * shared instance.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;


namespace SolneTec.DatabaseLayer.DataCrud
{
    class IncassoClaimCrud : Crud<IncassoClaimData>
    {
        private static IncassoClaimCrud _instance;
        private IncassoClaimCrud() { }
        public static IncassoClaimCrud Instance
        {
            // The null-coalescing assignment creates the object on first use and then returns the
            // stored one.
            get { return _instance ?? (_instance = new IncassoClaimCrud()); }
        }

        public override string TableName
        {
            get { return "IncassoClaims"; }
        }
    }
}
