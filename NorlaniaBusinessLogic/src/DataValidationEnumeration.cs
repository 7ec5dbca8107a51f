namespace Norlania.BusinessLogic
{
    /// <summary>
    /// The severity level of a data validation, from no problem to missing input.
    /// </summary>
    public enum DataValidationEnumeration
    {
        /// <summary>
        /// Values rise with severity; DataValidation compares them with greater-than, so keep this
        /// order.
        /// </summary>
        DataOK = 0,
        DataWarning = 1,
        DataInvalid = 2,
        DataMissing = 3
    }
}
