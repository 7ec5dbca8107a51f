/*
 * Loads the ExtraAddressData records of one client through ExtraAddressCrud, with an
 * ExtraAddressFilter narrowed to that client id.
 */
using System;
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.OneToMany
{
    internal class ClientExtraAddress : GenericOneToMany<ExtraAddressData>
    {
        /// <summary>
        /// Private, so an instance cannot exist without its client id, crud and filter.
        /// </summary>
        private ClientExtraAddress()
        {
        }

        public ClientExtraAddress(Guid clientId)
        {
            _oneId = clientId;

            _crud = ExtraAddressCrud.Instance;

            _filter = new ExtraAddressFilter();
            ((ExtraAddressFilter)_filter).ClientId = clientId;
        }
    }
}
