/*
 * Provides one lazily created Crud for ClientIdentificationData: Instance builds it on the first
 * read and returns that same object afterwards, and TableName directs the inherited operations to
 * the ClientIdentification table.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class ClientIdentificationCrud : Crud<ClientIdentificationData>
    {
        private static ClientIdentificationCrud _instance;

        private ClientIdentificationCrud() { }

        public static ClientIdentificationCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ClientIdentificationCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "ClientIdentification"; }
        }
    }
}
