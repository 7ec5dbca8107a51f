/*
 * Binds RecofaEmployeeFactorsData to the RecofaEmployeeFactors table through the generic Crud base
 * and exposes one shared instance, so all reads and writes come from inherited members.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataCrud
{
    class RecofaEmployeeFactorsCrud : Crud<RecofaEmployeeFactorsData>
    {
        private static RecofaEmployeeFactorsCrud _instance;
        private RecofaEmployeeFactorsCrud() { }
        public static RecofaEmployeeFactorsCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The object is created on the first read of Instance; every later read
                    // returns that same object.
                    _instance = new RecofaEmployeeFactorsCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "RecofaEmployeeFactors"; }
        }
    }
}
