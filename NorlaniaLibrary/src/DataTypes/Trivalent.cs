namespace Norlania.Library.DataTypes
{
    /// <summary>
    /// A three-state value: unknown (the default), true or false. Stored in the database as its
    /// int value.
    /// </summary>
    public enum Trivalent
    {
        Unknown = 0,
        True = 1,
        False = 2
    }

    public static class TrivalentLogic
    {
        /// <summary>
        /// Only True gives true; False and Unknown give false.
        /// </summary>
        public static bool ToBool(this Trivalent value)
        {
            return value == Trivalent.True;
        }

        public static Trivalent ToTrivalent(this bool value)
        {
            return value ? Trivalent.True : Trivalent.False;
        }

        /// <summary>
        /// True and False swap; Unknown stays Unknown.
        /// </summary>
        public static Trivalent Not(this Trivalent value)
        {
            switch (value)
            {
                case Trivalent.True: return Trivalent.False;
                case Trivalent.False: return Trivalent.True;
                default: return Trivalent.Unknown;
            }
        }
    }
}
