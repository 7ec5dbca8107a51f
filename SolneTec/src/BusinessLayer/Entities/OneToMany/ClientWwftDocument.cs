/*
 * Ties one client to its WwftDocumentData records by setting the client id, the document CRUD
 * singleton and a filter limited to that client.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;
using System;

namespace SolneTec.BusinessLayer.Entities.OneToMany
{
    internal class ClientWwftDocument : GenericOneToMany<WwftDocumentData>
    {
        /// <summary>
        /// Private, so outside code must supply a client id.
        /// </summary>
        private ClientWwftDocument()
        {
        }

        public ClientWwftDocument(Guid clientId)
        {
            _oneId = clientId;
            _crud = WwftDocumentCrud.Instance;

            _filter = new WwftDocumentFilter
            {
                ClientId = clientId
            };
        }
    }
}
