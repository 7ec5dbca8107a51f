/*
 * Carries an extra address as plain strings and implements the IAddress interface.
 */
namespace SolneTec.DatabaseLayer.DataGridReaders.Dto
{
    public class ExtraAddressDto : BusinessLayer.Entities.IAddress
    {
        private BusinessLayer.CountryLogic.Country _countryClass;
        public string Country { get; set; }
        public BusinessLayer.CountryLogic.Country CountryClass
        {
            // Looks the country up from Country on first read and keeps it, so later changes to
            // Country do not refresh it. A null result is not kept and is looked up again on each
            // read.
            get { return _countryClass ?? (_countryClass = BusinessLayer.CountryLogic.GetCountry(Country)); }
        }
        public string StreetName { get; set; }
        public string HouseNumber { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string State { get; set; }
    }
}
