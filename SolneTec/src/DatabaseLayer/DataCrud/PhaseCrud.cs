/*
 * Binds PhaseData to the Phases table through the generic Crud base and exposes one shared
 * instance through Instance.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;


namespace SolneTec.DatabaseLayer.DataCrud
{
    class PhaseCrud : Crud<PhaseData>
    {
        private static PhaseCrud _instance;
        /// <summary>
        /// Private, so code outside the class cannot create a second object.
        /// </summary>
        private PhaseCrud() { }
        public static PhaseCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PhaseCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "Phases"; }
        }
    }
}
