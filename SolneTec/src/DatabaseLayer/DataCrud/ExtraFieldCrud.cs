/*
 * Binds ExtraFieldData to the ExtraFields table through the generic Crud base and exposes one
 * shared instance through Instance.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataCrud
{
    class ExtraFieldCrud : Crud<ExtraFieldData>
    {
        private static ExtraFieldCrud _instance;
        /// <summary>
        /// Private, so code outside the class cannot create a second object.
        /// </summary>
        private ExtraFieldCrud() { }
        public static ExtraFieldCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ExtraFieldCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "ExtraFields"; }
        }
    }
}
