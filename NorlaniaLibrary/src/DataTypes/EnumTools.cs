using System;

namespace Norlania.Library.DataTypes
{
    public static class EnumTools
    {
        /// <summary>
        /// Determines if the given integer can be matched to a value within the enumeration class.
        /// </summary>
        public static Boolean ContainsInt<TEnum>(Int32 intValue) where TEnum : Enum
        {
            // Unboxing to Int32 works only for enums with an int underlying type; other underlying
            // types throw InvalidCastException.
            foreach (Object val in Enum.GetValues(typeof(TEnum)))
            {
                if ((Int32)val == intValue)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Turns an existing int value into an Enum.
        /// </summary>
        public static TEnum FromInt<TEnum>(Int32 intValue) where TEnum : Enum
        {
            // Enum.ToObject does not check that the value is defined; ContainsInt does.
            return (TEnum)Enum.ToObject(typeof(TEnum), intValue);
        }
    }
}
