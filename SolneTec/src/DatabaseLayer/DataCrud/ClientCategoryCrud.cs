/*
 * Provides one shared Crud for ClientCategoryData, built lazily on the first Instance read; the
 * private constructor blocks other copies, and TableName points inherited operations at
 * ClientCategaries.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class ClientCategoryCrud : Crud<ClientCategoryData>
    {
        private static ClientCategoryCrud _instance;

        private ClientCategoryCrud() { }

        public static ClientCategoryCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ClientCategoryCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "ClientCategaries"; }
        }
    }
}
