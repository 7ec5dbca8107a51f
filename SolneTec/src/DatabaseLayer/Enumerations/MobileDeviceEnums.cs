namespace SolneTec.DatabaseLayer.Enumerations
{
    /// <summary>
    /// Supplies the Dutch display texts for mobile device states.
    /// </summary>
    public static class MobileDeviceEnums
    {
        #region Public functions

        /// <summary>
        /// Converts a MobileDeviceState enumeration to a printable string.
        /// </summary>
        /// <param name="activityInsolvencyStatus">The mobile device state enumeration entry to convert.</param>
        /// <returns>A printable string representing the mobile device state.</returns>
        public static string MobileDeviceStateToString(MobileDeviceState activityInsolvencyStatus)
        {
            switch (activityInsolvencyStatus)
            {
                case MobileDeviceState.Blocked:
                    return "geblokkeerd";
                case MobileDeviceState.WaitingApproval:
                    return "wachten op toestemming";
                case MobileDeviceState.Approved:
                    return "actief";
                case MobileDeviceState.Undefined:
                // Undefined and any unknown value both show "n.v.t.".
                default:
                    return "n.v.t.";
            }
        }

        #endregion
    }
}
