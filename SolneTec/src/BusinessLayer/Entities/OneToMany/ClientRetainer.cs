/*
 * Loads the RetainerData records of one client through RetainerCrud, filtered by the client id
 * given to the constructor.
 */
using System;
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.OneToMany
{
    internal class ClientRetainer : GenericOneToMany<RetainerData>
    {
        /// <summary>
        /// Private, which leaves the client-id constructor as the only way to build an instance.
        /// </summary>
        private ClientRetainer()
        {
        }

        public ClientRetainer(Guid clientId)
        {
            _oneId = clientId;

            _crud = RetainerCrud.Instance;

            _filter = new RetainerFilter();
            ((RetainerFilter)_filter).ClientId = clientId;
        }
    }
}
