/*
 * Binds ExtraAddressData to the ExtraAddresses table through the generic Crud base and exposes one
 * shared instance.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataCrud
{
    class ExtraAddressCrud : Crud<ExtraAddressData>
    {
        private static ExtraAddressCrud _instance;
        private ExtraAddressCrud() { }
        public static ExtraAddressCrud Instance
        {
            get
            {
                // The object is created on the first read of Instance; every later read returns
                // that same object.
                if (_instance == null)
                {
                    _instance = new ExtraAddressCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "ExtraAddresses"; }
        }
    }
}
