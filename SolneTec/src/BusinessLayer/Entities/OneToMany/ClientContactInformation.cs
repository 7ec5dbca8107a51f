/*
 * Holds the contact-information records of one client and turns them into value and contact-person
 * pairs. Both getters call InitializeDataList and then scan _dataList. They skip entries with
 * empty Data and keep only the requested Type codes. Each kept value is paired with the linked
 * contact person's LastNameCallNameBusinessUnit, or with an empty string when no contact person is
 * linked.
 */
using System;
using System.Security.Permissions;
using Norlania.BusinessLogic;
using Norlania.Library;
using Norlania.Library.DataStructure;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.OneToMany
{
    internal class ClientContactInformation : GenericOneToMany<ContactInformationData>
    {
        private ClientContactInformation()
        {
        }

        public ClientContactInformation(Guid clientId)
        {
            _oneId = clientId;

            _crud = ContactInformationCrud.Instance;

            // The filter restricts the rows to this client id.
            _filter = new ContactInformationFilter { ClientId = clientId };
        }

        public Set<ContactInformationWithContactPerson> GetAllTelephoneNumbersWithContactPerson()
        {
            InitializeDataList();

            var ret = new Set<ContactInformationWithContactPerson>();

            foreach (ContactInformationData data in _dataList.Values)
            {
                if (data.Data.Value.Length > 0)
                {
                    // Type codes 0 and 1 are both accepted here, while the e-mail getter below
                    // accepts only 3.
                    if (data.Type.Value == 0 || data.Type.Value == 1)
                    {
                        var info = data.Data.Value;

                        var contactPerson = string.Empty;

                        // An empty ContactPersonId means no contact person is linked. The name
                        // then stays empty and no ContactPerson is loaded.
                        if (data.ContactPersonId.Value != Guid.Empty)
                        {
                            var contactPersonTyped = new ContactPerson(data.ContactPersonId.Value);
                            // A ContactPerson is constructed for each matching entry, so two
                            // entries for the same person load it twice.
                            contactPerson = contactPersonTyped.LastNameCallNameBusinessUnit;
                        }

                        ret.Add(new ContactInformationWithContactPerson(info, contactPerson));
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Pairs are built the same way as in the telephone getter, but only entries of Type 3 are
        /// kept.
        /// </summary>
        internal Set<ContactInformationWithContactPerson> GetAllEmailAddressesWithContactPerson()
        {
            InitializeDataList();

            var ret = new Set<ContactInformationWithContactPerson>();

            foreach (ContactInformationData data in _dataList.Values)
            {
                if (data.Data.Value.Length > 0 && data.Type.Value == 3)
                {
                    var info = data.Data.Value;

                    var contactPerson = string.Empty;

                    if (data.ContactPersonId.Value != Guid.Empty)
                    {
                        var contactPersonTyped = new ContactPerson(data.ContactPersonId.Value);
                        contactPerson = contactPersonTyped.LastNameCallNameBusinessUnit;
                    }

                    ret.Add(new ContactInformationWithContactPerson(info, contactPerson));
                }
            }

            return ret;
        }
    }
}
