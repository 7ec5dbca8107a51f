/*
 * Binds DisbursementTagData to the DisbursementTags table through the generic Crud base and
 * exposes one shared instance.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataCrud
{
    class DisbursementTagCrud : Crud<DisbursementTagData>
    {
        private DisbursementTagCrud() { }

        /// <summary>
        /// Created during type initialisation, so Instance needs no null check.
        /// </summary>
        private static DisbursementTagCrud _instance = new DisbursementTagCrud();
        public static DisbursementTagCrud Instance
        {
            get { return _instance; }
        }

        public override string TableName
        {
            get { return "DisbursementTags"; }
        }
    }
}
