using System;

namespace Norlania.Library.DataTypes
{
    /// <summary>
    /// Filter choice for "no / partly / yes" states. The values are flags, so combined choices such
    /// as No | Partial can be made. Undefined means no choice at all.
    /// </summary>
    [Flags]
    public enum NoPartialYes
    {
        Undefined = 0,
        No = 1,
        Partial = 2,
        Yes = 4,
        PartialAndNo = No | Partial,
        PartialAndYes = Partial | Yes,
        All = No | Partial | Yes,
        YesInPeriod = 8,
        YesDirectly = 16
    }
}
