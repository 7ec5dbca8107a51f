/*
 * Gives shared, cached access to client records through the ClientsWithCaseRelationship view
 * instead of reading the table directly.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    class ClientInCaseCrud : View<ClientData>
    {
        private static ClientInCaseCrud _instance;

        private ClientInCaseCrud ()
        {
        }

        public static ClientInCaseCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ClientInCaseCrud();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Init is the base class's setup hook; the cache is switched on there for this object.
        /// </summary>
        protected override void Init ()
        {
            TurnCacheOn ();
        }

        /// <summary>
        /// The view draws on the Clients table, while ViewName names the view to query.
        /// </summary>
        public override string TableName
        {
            get { return "Clients"; }
        }

        public override string ViewName
        {
            get { return "ClientsWithCaseRelationship"; }
        }
    }
}
