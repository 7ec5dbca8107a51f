/*
 * Read-only postal address parts: street, house number, postal code, city, state and country.
 */
namespace SolneTec.BusinessLayer.Entities
{
    public interface IAddress
    {
        string StreetName { get; }
        string HouseNumber { get; }
        string PostalCode { get; }
        string City { get; }
        string State { get; }
        string Country { get; }
    }
}
