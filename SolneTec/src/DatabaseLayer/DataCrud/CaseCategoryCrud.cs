/*
 * Provides one shared Crud for CaseCategoryData, built on the first read of Instance rather than
 * at type load, whose TableName directs the inherited operations to the Categaries table.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class CaseCategoryCrud : Crud<CaseCategoryData>
    {
        private static CaseCategoryCrud _instance;

        private CaseCategoryCrud() { }

        public static CaseCategoryCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CaseCategoryCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "Categaries"; }
        }
    }
}
