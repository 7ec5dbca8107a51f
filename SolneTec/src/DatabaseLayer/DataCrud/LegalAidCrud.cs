/*
 * Binds LegalAidData to the LegalAid table through the generic Crud base and exposes one shared
 * instance.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataCrud
{
    class LegalAidCrud : Crud<LegalAidData>
    {
        private static LegalAidCrud _instance;
        private LegalAidCrud() { }
        public static LegalAidCrud Instance
        {
            get
            {
                // The object is created on the first read of Instance; every later read returns
                // that same object.
                if (_instance == null)
                {
                    _instance = new LegalAidCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "LegalAid"; }
        }
    }
}
