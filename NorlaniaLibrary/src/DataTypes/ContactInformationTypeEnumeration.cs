namespace Norlania.Library.DataTypes
{
    /// <summary>
    /// The kind of a contact detail, stored as a byte. The order is the order of the captions of
    /// Norlania.GUI's DetailLabel.
    /// </summary>
    public enum ContactInformationTypeEnumeration : byte
    {
        Phone = 0,
        Mobile = 1,
        Fax = 2,
        Email = 3,
        ElectronicBilling = 4
    }
}
