/*
 * Gives access to the Tijdschrijfgroepen table for TijdschrijfgroepData records through one lazily
 * created shared instance. All record handling is inherited from Crud, and the private constructor
 * leaves Instance as the only way to obtain the object.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class TijdschrijfgroepCrud : Crud<TijdschrijfgroepData>
    {
        private static TijdschrijfgroepCrud _instance;
        private TijdschrijfgroepCrud()
        {
        }
        public static TijdschrijfgroepCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TijdschrijfgroepCrud();
                }
                return _instance;
            }
        }
        public override string TableName
        {
            get { return "Tijdschrijfgroepen"; }
        }
    }
}
