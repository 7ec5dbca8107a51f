/*
 * Detail view of one client, as ClientDtoReader.ReadClientDetails fills it: name, formatted
 * address with a route value, linked cases, phone numbers and email addresses with their contact
 * person, and extra addresses each with their own route value.
 */
using System.Collections.Generic;
using SolneTec.BusinessLayer.DTOs.Case;

namespace SolneTec.BusinessLayer.DTOs.Client
{
    public class ClientDetailDTO : NamedDTO
    {
        public string DebtorNumber { get; set; }
        public string Address { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Tag { get; set; }
        public string BillingMethod { get; set; }
        public string Route { get; set; }
        public List<CaseDTO> Cases { get; set; }
        /// <summary>
        /// These three lists start empty rather than null, so the reader can Add to them directly
        /// without creating them first.
        /// </summary>
        public List<AddressWithRoute> ExtraAddresses { get;  set; } = new List<AddressWithRoute>();
        public List<ContactDetailsWithContactPerson> PhoneNumbers { get; set; } = new List<ContactDetailsWithContactPerson>();
        public List<ContactDetailsWithContactPerson> EmailAdresses { get; set; } = new List<ContactDetailsWithContactPerson>();
    }

    /// <summary>
    /// One phone number or email address, together with the name of the contact person it belongs
    /// to.
    /// </summary>
    public class ContactDetailsWithContactPerson
    {
        public string ContactInformation { get; set; }
        public string ContactPersonName { get; set; }
    }

    public class AddressWithRoute
    {
        public string Address{ get; set; }
        public string Route{ get; set; }

    }
}
