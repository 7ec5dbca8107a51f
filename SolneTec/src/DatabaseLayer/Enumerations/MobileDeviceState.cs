/*
 * Approval states for a mobile device; zero means the state is unset.
 */
namespace SolneTec.DatabaseLayer.Enumerations
{
    public enum MobileDeviceState
    {
        Undefined = 0,

        WaitingApproval = 1,

        Approved = 2,

        Blocked = 3
    }
}
