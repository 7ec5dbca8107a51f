/*
 * Exposes one eagerly created Crud for ClientTagData, reachable only through Instance, whose
 * TableName points the inherited operations at ClientTags.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class ClientTagCrud : Crud<ClientTagData>
    {
        private ClientTagCrud() { }

        private static ClientTagCrud _instance = new ClientTagCrud();

        public static ClientTagCrud Instance
        {
            get { return _instance; }
        }

        public override string TableName => "ClientTags";
    }
}
