/*
 * Binds ExtraFieldValueData to the ExtraFieldValues table through the generic Crud base and
 * exposes one shared instance.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataCrud
{
    class ExtraFieldValueCrud : Crud<ExtraFieldValueData>
    {
        private static ExtraFieldValueCrud _instance;
        private ExtraFieldValueCrud() { }
        public static ExtraFieldValueCrud Instance
        {
            get
            {
                // The object is created on the first read of Instance; every later read returns
                // that same object.
                if (_instance == null)
                {
                    _instance = new ExtraFieldValueCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "ExtraFieldValues"; }
        }
    }
}
