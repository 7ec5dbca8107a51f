using System;

namespace Norlania.Library.DataTypes
{
    public static class NumberTools
    {
        /// <summary>
        /// True when the number is exactly one, which takes the singular form in Dutch (0 and 2
        /// take the plural). A value that is not a number gives false.
        /// </summary>
        public static bool IsSingle(object number)
        {
            try
            {
                return Convert.ToDecimal(number) == 1m;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return false;
            }
        }

        public static int StayWithinRange(int value, int min, int max)
        {
            if (value < min) { return min; }
            if (value > max) { return max; }
            return value;
        }

        /// <summary>
        /// 2024 gives "MMXXIV"; zero and negative numbers give "".
        /// </summary>
        public static string ToRomanNumber(this int number)
        {
            int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
            string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
            var result = new System.Text.StringBuilder();
            for (int i = 0; i < values.Length; i++)
            {
                for (; number >= values[i]; number -= values[i])
                {
                    result.Append(numerals[i]);
                }
            }
            return result.ToString();
        }
    }
}
