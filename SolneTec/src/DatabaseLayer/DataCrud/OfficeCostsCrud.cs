/*
 * Gives access to the OfficeCosts table for OfficeCostsData records through one lazily created
 * shared instance. All record handling is inherited from Crud, and the private constructor leaves
 * Instance as the only way to get the object.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class OfficeCostsCrud : Crud<OfficeCostsData>
    {
        private static OfficeCostsCrud _instance;
        private OfficeCostsCrud()
        {
        }
        public static OfficeCostsCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new OfficeCostsCrud();
                }
                return _instance;
            }
        }
        public override string TableName
        {
            get { return "OfficeCosts"; }
        }
    }
}
