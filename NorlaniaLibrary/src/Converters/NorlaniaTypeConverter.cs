namespace Norlania.Library.Converters
{
    using Norlania.Library.DataTypes;
    using System;
    using System.Drawing;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Static class which provides methods for converting values to basic
    /// type use in this framework.
    /// </summary>
    public static class NorlaniaTypeConverter
    {
        #region static public ToBool methods

        /// <summary>
        /// Converts an object to an bool whether the object's string representation is one of True, T, 1 or Yes.
        /// </summary>
        /// <param name="str">Object to convert</param>
        /// <returns>If object's  string representation is one of True, T, 1 or Yes, true; otherwise false.</returns>
        public static bool ToBool(this string str)
        {
            // Null or empty input is read as a "no" rather than an error.
            if (String.IsNullOrEmpty(str))
            {
                return false;
            }
            else
            {
                // Trimmed and lower-cased before matching, so " JA " and "True" both count.
                // Anything outside the listed words, including "yes" and "t", yields false.
                str = str.Trim().ToLower();
                if (str.Equals("true") || str.Equals("waar") ||
                     str.Equals("1") || str.Equals("-1") || str.Equals("ja")
                      || str.Equals(Boolean.TrueString.ToLower()))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        #endregion

        #region ToGuid methods

        /// <summary>
        /// Converts the specified object to a Guid-
        /// </summary>
        /// <param name="obj">Object to convert</param>
        /// <returns>Converted Guid</returns>
        public static Guid ToGuid(object obj)
        {
            if (obj == null)
            {
                return Guid.Empty;
            }
            else if (obj is Guid)
            {
                return (Guid)obj;
            }
            else if (obj is string)
            {
                // Strings go through the string overload, so a malformed GUID text gives
                // Guid.Empty instead of throwing.
                return ToGuid((string)obj);
            }
            else
            {
                // Any other type, such as a byte array, is not converted and gives Guid.Empty.
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Converts the string to a guid.
        /// </summary>
        /// <param name="str">String to convert</param>
        /// <returns>Converted Guid</returns>
        public static Guid ToGuid(string str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return Guid.Empty;
            }

            try
            {
                return new Guid(str);
            }
            catch (FormatException)
            {
                // Only FormatException is caught; other failures from the Guid constructor still
                // propagate.
                return Guid.Empty;
            }
        }
        #endregion

        #region ToTrivalent methods

        /// <summary>
        /// Converts an object to an Trivalent value whether the object's string representation is one of True or False.
        /// </summary>
        /// <param name="str">Object to convert</param>
        /// <returns>If object's  string representation is one of True, False, Unknown otherwise</returns>
        public static Trivalent ToTrivalent(string str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return Trivalent.Unknown;
            }
            else
            {
                // Same word set as ToBool for true, but "nee", "onwaar", "false" and "0" give an
                // explicit False, so only unrecognised text maps to Unknown.
                str = str.Trim().ToLower();
                if (str.Equals("true") || str.Equals("waar") ||
                     str.Equals("1") || str.Equals("-1") || str.Equals("ja"))
                {
                    return Trivalent.True;
                }
                else if (str.Equals("false") || str.Equals("onwaar") ||
                     str.Equals("0") || str.Equals("nee"))
                {
                    return Trivalent.False;
                }
                else
                {
                    return Trivalent.Unknown;
                }
            }
        }
        #endregion

        #region ToDecimal methods

        /// <summary>
        /// Converts the specified object to a decimal-
        /// </summary>
        /// <param name="obj">Object to convert</param>
        /// <returns>Converted decimal</returns>
        public static decimal ToDecimal(object obj)
        {
            // Boxed numeric types other than those listed, such as short, byte or null, fall to
            // the default branch and throw rather than returning zero.
            switch (obj)
            {
                case decimal d:
                    return d;
                case double d:
                    // An explicit cast from double or float throws OverflowException when the
                    // value is outside the decimal range or is NaN.
                    return (decimal)d;
                case float f:
                    return (decimal)f;
                case int n:
                    return (decimal)n;
                case long l:
                    return (decimal)l;
                case string str:
                    return ToDecimal(str);
                default:
                    throw new InvalidCastException("Cannot convert to decimal.");
            }
        }

        /// <summary>
        /// Converts the specified string to decimal.
        /// </summary>
        /// <param name="str">String to convert</param>
        /// <returns>converted decimal</returns>
        public static decimal ToDecimal(string str)
        {
            // The string is parsed by hand so that both '.' and ',' act as the decimal separator,
            // whatever the current culture. Thousands separators are therefore not supported:
            // "1.234,5" has two separators and yields zero.
            try
            {
                if (string.IsNullOrWhiteSpace(str)) return decimal.Zero;

                string intPart = string.Empty;
                string decimalPart = string.Empty;
                char[] characters;
                bool negative = false;
                bool afterDot = false;

                str = str.Trim();
                characters = str.ToCharArray();
                for (int i = 0; i < characters.Length; i++)
                {
                    if (char.IsDigit(characters[i]))
                    {
                        if (!afterDot)
                        {
                            intPart += characters[i];
                        }
                        else
                        {
                            decimalPart += characters[i];
                        }
                    }
                    else
                    {
                        // A sign is accepted only as the very first character after trimming, so
                        // "- 5" is negative but "5-" yields zero.
                        if (i == 0)
                        {
                            if (characters[i].Equals('+') || characters[i].Equals('-'))
                            {
                                negative = characters[i].Equals('-');
                                continue;
                            }
                        }

                        // The first '.' or ',' switches digits over to the fractional part. Spaces
                        // anywhere are skipped, so "1 000" reads as 1000.
                        if (characters[i].Equals('.') || characters[i].Equals(','))
                        {
                            // Second decimal sperator
                            if (afterDot)
                            {
                                return decimal.Zero;
                            }

                            afterDot = true;
                        }
                        else if (!characters[i].Equals(' '))
                        {
                            // A regular character
                            return decimal.Zero;
                        }
                    }
                }

                decimal result = default;
                // Get integer part
                if (intPart.Length > 0)
                {
                    // long.Parse throws when the integer digits exceed the long range; the catch
                    // below turns that into zero.
                    result = (decimal)long.Parse(intPart);
                }

                // Get fractional part
                if (decimalPart.Length > 0)
                {
                    // Fraction digits are divided by 10 raised to their count. For "3,25" that is
                    // 25 / 100 = 0.25, giving 3.25. Leading zeros survive: "3,05" is 5 / 100 =
                    // 0.05. More than 18 fraction digits overflow long and the result is zero.
                    result += decimal.Divide((decimal)long.Parse(decimalPart),
                                        (decimal)long.Parse("1".PadRight(decimalPart.Length + 1, '0')));
                }

                // Get negative sign
                if (negative) result = decimal.Negate(result);
                return result;
            }
            catch (Exception)
            {
                // Every parse failure collapses to zero, so callers cannot tell "0" from invalid
                // input.
                return decimal.Zero;
            }
        }
        #endregion

        #region ToMoney methods

        /// <summary>
        /// Converts the provided string to a decimal money value.
        /// </summary>
        /// <param name="str">String to convert</param>
        /// <returns>Money factor in decimal</returns>
        public static decimal ToMoney(string str)
        {
            return ToMoney(ToDecimal(str));
        }

        /// <summary>
        /// Converts the provided decimal to a decimal money value.
        /// </summary>
        /// <param name="d">Decimal to convert</param>
        /// <returns>Money factor in decimal</returns>
        public static decimal ToMoney(decimal d)
        {
            // Rounds halves away from zero to two places: 2.345 becomes 2.35 and -2.345 becomes
            // -2.35, instead of the banker's rounding that Math.Round uses by default.
            return Math.Round(d, 2, MidpointRounding.AwayFromZero);
        }
        #endregion

        #region ToInteger methods

        /// <summary>
        /// Converts the specified string to an integer.
        /// </summary>
        /// <param name="str">String to convert</param>
        /// <returns>converted integer</returns>
        public static int ToInteger(string str)
        {
            try
            {
                // TryParse uses the current culture, and it already handles null, so the catch is
                // only a fallback.
                if (int.TryParse(str, out int parsedValue))
                {
                    return parsedValue;
                }

                return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        #endregion

        #region ToByte methods

        /// <summary>
        /// Converts the specified string to a byte.
        /// </summary>
        /// <param name="str">String to convert</param>
        /// <returns>converted byte</returns>
        public static byte ToByte(string str)
        {
            try
            {
                // Values outside 0 to 255 or negative values fail TryParse and give 0.
                if (byte.TryParse(str, out byte parsedValue))
                {
                    return parsedValue;
                }

                return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        #endregion

        #region ToPoint methods

        /// <summary>
        /// Converts the specified string to a Point.
        /// </summary>
        /// <param name="str">String to convert</param>
        /// <returns>converted point</returns>
        public static System.Drawing.Point ToPoint(string str)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(str))
                {
                    return new System.Drawing.Point();
                }
                // Expects exactly "x,y". The int.TryParse calls tolerate spaces around each
                // number, so "10, 20" works, but a third part or a decimal comma gives the empty
                // point (0,0).
                string[] values = str.Split(',');
                if (values.Length != 2)
                {
                    return new System.Drawing.Point();
                }
                else
                {
                    if (int.TryParse(values[0], out int parsedX) && int.TryParse(values[1], out int parsedY))
                    {
                        return new System.Drawing.Point(parsedX, parsedY);
                    }

                    return new System.Drawing.Point();
                }
            }
            catch (Exception)
            {
                return new System.Drawing.Point();
            }
        }
        #endregion

        #region ToPercentage methods

        /// <summary>
        /// Converts the specified string to a percentage in decimal.
        /// Example: 100% converts to 1.0;
        ///          132.90% converts to 1.3290;
        ///          56% converts to 0.56;
        /// 
        /// </summary>
        /// <param name="str">String to convert</param>
        /// <returns>converted percentage value</returns>
        public static decimal ToPercentage(string str)
        {
            // A trailing percent sign is stripped before ToDecimal, so "56%" and the bare
            // number "56" both yield 0.56.
            return (ToDecimal(str?.Trim().TrimEnd('%')) / 100);
        }
        #endregion

        #region entity representation methods

        /// <summary>
        /// Convert the given string to the entity representation.
        /// </summary>
        /// <remarks>Entity representation can be read by application to turn
        /// into UI HTML codes. Entity representation is done either for
        /// alphanumerical and unicode values.
        /// This solves a limitation of W3C, where not all characters that
        /// might be used in a webpage could be visualized.</remarks>
        /// <param name="str">String to convert</param>
        /// <returns>Entity representation</returns>
        public static string StringToEntityRepresentation(string str)
        {
            if (str == null)
            {
                return "";
            }

            StringBuilder ret = new StringBuilder();

            char[] chararray = str.ToCharArray();  // '&' = 38, '#' = 35
            for (int i = 0; i < chararray.Length; i++)
            {
                // The range '+' to '.' covers the four characters + , - and . which are kept as
                // they are. Every other character, including spaces and non-ASCII letters, becomes
                // a decimal entity: "é" becomes "&#233;".
                if (((chararray[i] >= 'a') && (chararray[i] <= 'z')) ||
                     ((chararray[i] >= 'A') && (chararray[i] <= 'Z')) ||
                     ((chararray[i] >= '0') && (chararray[i] <= '9')) ||
                     ((chararray[i] >= '+') && (chararray[i] <= '.')))
                {
                    ret.Append(chararray[i]);
                }
                else
                {
                    ret.Append("&#");
                    // Each UTF-16 code unit is encoded separately, so a character outside the BMP
                    // becomes two surrogate entities.
                    ret.Append(((int)chararray[i]).ToString());
                    ret.Append(";");
                }
            }

            return ret.ToString();
        }

        /// <summary>
        /// Converts entity representation to string.
        /// </summary>
        /// <remarks>Entity representation can be read by application to turn
        /// into UI HTML codes. Entity representation is done either for
        /// alphanumerical and unicode values.
        /// This solves a limitation of W3C, where not all characters that
        /// might be used in a webpage could be visualized.</remarks>
        /// <param name="str">String to convert</param>
        /// <returns>String in entity representation</returns>
        public static string EntityRepresentationToString(string str)
        {
            if (str == null)
            {
                return "";
            }

            int i = 0, j = -1;
            int counter = 0;
            StringBuilder sb = new StringBuilder();

            // j marks the last character already consumed, so j + 1 is where copying resumes. It
            // starts at -1 so that the first search begins at position 0.
            while ((i = str.IndexOf("&#", j + 1)) >= 0)
            {
                // copy until i-th character
                sb.Append(str.Substring(j + 1, i - j - 1));

                // search for ';' after i-th character
                j = str.IndexOf(';', i);
                // A ';' more than ten characters away is not treated as the end of this entity,
                // and the '&#' is copied literally.
                if ((j < 0) || (j - i > 10))
                {
                    sb.Append("&#");
                    j = i + 1; // add '&#' to result and skip 2 chars
                }
                else
                {
                    // ToInteger returns 0 on non-numeric text, so "&#abc;" and "&#0;" are both
                    // kept as literal text. Hexadecimal forms such as "&#x41;" are not decoded
                    // either.
                    counter = ToInteger(str.Substring(i + 2, j - i - 2));
                    if (counter == 0)
                    {
                        sb.Append("&#");
                        j = i + 1; // add '&#' to result and skip 2 chars
                    }
                    else
                    {
                        // The cast to char keeps only the low 16 bits, so code points above 65535
                        // do not round-trip as a single character.
                        sb.Append((char)counter);
                    }
                }
            }
            // j stays -1 only when no "&#" was ever found; the input is then returned unchanged.
            if (j < 0)
            {
                return str;
            }

            sb.Append(str.Substring(j + 1));
            return sb.ToString();
        }
        #endregion

        #region datetime methods


        /// <summary>
        /// Converts the specified string to a DateTime.
        /// </summary>
        /// <param name="str">String to convert</param>
        /// <returns>converted DateTime</returns>
        public static DateTime ToDateTime(this string str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return DateUnknown;
            }

            try
            {
                int iDay = 0, iMonth = 0, iYear = 0;

                // If the string is 6 chars long check for format DDMMYY
                if ((str.Length == 6) &&
                    Regex.IsMatch(str, "^[0-3][0-9][0-1][0-9][0-9][0-9]$"))
                {
                    // The regex only bounds the digits loosely, e.g. day 39 or month 19. An
                    // invalid date throws in the DateTime constructor and is caught as
                    // DateUnknown.
                    iDay = int.Parse(str.Substring(0, 2));
                    iMonth = int.Parse(str.Substring(2, 2));
                    iYear = AddCentury(int.Parse(str.Substring(4, 2)));
                    return new DateTime(iYear, iMonth, iDay);
                }

                // If the string is 8 chars long check for format DDMMYYYY
                if ((str.Length == 8) &&
                    Regex.IsMatch(str, "^[0-3][0-9][0-1][0-9][1-2][09][0-9][0-9]$"))
                {
                    iDay = int.Parse(str.Substring(0, 2));
                    iMonth = int.Parse(str.Substring(2, 2));
                    iYear = int.Parse(str.Substring(4, 4));
                    return new DateTime(iYear, iMonth, iDay);
                }


                // Accepts string as: D(.- /)M(.- /)Y with
                //  - D = Day part
                //  - M = Month part, Numeral or literal
                //  - Y = Year part
                //
                // The delimiters which are allowed:
                // dash, point, space and slash
                char[] sep = { '.', '-', '/',' ', '\u00A0' };

                iDay = 0;
                iMonth = 0;
                iYear = 0;

                // Remove trailing and leading white space.
                str = str.Trim();
                string sDate;
                string sMonth; 

                // If no separator is found, the whole string holds the day part
                int end = str.IndexOfAny(sep);
                if (end < 0)
                {
                    // Check for single day eg. 1
                    sDate = str;
                    end = str.Length;

                }
                else
                {
                    sDate = str.Substring(0, end);
                }

                if (IsNumeric(sDate))
                {
                    iDay = int.Parse(sDate);
                }
                else
                {
                    char[] sdays = sDate.ToCharArray();
                    if (sdays.Length > 2 && char.IsDigit(sdays[0]) && char.IsDigit(sdays[1]))
                    {
                        iDay = int.Parse(sDate.Substring(0, 2));
                        // end is set just before the month text so that the ++end below starts
                        // right after the day digits. For "12jan2024": day 12, and the month
                        // search starts at index 2.
                        end = 1;
                    }
                    else if (sdays.Length > 1 && char.IsDigit(sdays[0]))
                    {
                        iDay = int.Parse(sDate.Substring(0, 1));
                        end = 0;
                    }
                }

                if (iDay == 0)
                {
                    // A zero or unreadable day stops parsing early.
                    return DateUnknown;
                }

                if (end >= str.Length)
                {
                    // A single day is that day of the current month.
                    return new DateTime(DateTime.Today.Year, DateTime.Today.Month, iDay);
                }

                // CHECK MONTH
                //--------------------------
                int start = ++end;
                end = str.IndexOfAny(sep, end);
                if (end < 0)
                {
                    // Set the data format that is specified
                    sMonth = str.Substring(start);
                    if (IsNumeric(sMonth))
                    {
                        iMonth = int.Parse(sMonth);
                    }
                    else
                    {
                        iMonth = DateTools.GetMonthInt(sMonth);
                    }

                    // Assume current year
                    iYear = DateTime.Today.Year;

                    // If the date lies more than 100 days in the future
                    // use the current year - 1 instead of the current year
                    if (new DateTime(iYear, iMonth, iDay) > DateTime.Today.AddDays(100))
                    {
                        iYear--;
                    }
                }
                else
                {
                    // Set the data format that is specified
                    sMonth = str.Substring(start, end - start);
                    if (IsNumeric(sMonth))
                    {
                        iMonth = int.Parse(sMonth);
                    }
                    else
                    {
                        iMonth = DateTools.GetMonthInt(sMonth);
                    }

                    // Get Year
                    // it can be in format YY or YYYY
                    if (!int.TryParse(str.Substring(end + 1), out iYear))
                    {
                        return DateUnknown;
                    }

                    // If year week of 2-digits add the century
                    iYear = AddCentury(iYear);
                }

                // Check if Month or Year is unknown
                if (iMonth == 0 || iYear == 0)
                {
                    return DateUnknown;
                }

                // And return the date
                return new DateTime(iYear, iMonth, iDay);
            }
            catch (Exception)
            {
                return DateUnknown;
            }
        }

        /// <summary>
        /// Converts the specified string to a DateTime contains a time.
        /// </summary>
        /// <param name="str">String to convert</param>
        /// <returns>converted DateTime</returns>
        public static DateTime ToDateTimeFromTime(string str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return DateUnknown;
            }

            try
            {
                // Colon forms are tried first. The invariant culture and NoCurrentDateDefault give
                // a DateTime on 1 January of year 1 with only the time set.
                string[] formats = { "H:mm", "HH:mm", "H:m" };
                if (DateTime.TryParseExact(str, formats,
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.AllowWhiteSpaces |
                    System.Globalization.DateTimeStyles.NoCurrentDateDefault,
                    out DateTime parsedTime))
                {
                    return parsedTime;
                }

                if (int.TryParse(str, out int time))
                {
                    // Bare numbers from 1 to 23 are read as whole hours, e.g. "9" becomes 09:00.
                    // "0" gives DateUnknown, because midnight would equal the unknown value.
                    if (time > 0 && time < 24)
                    {
                        return new DateTime(1, 1, 1, time, 0, 0);
                    }

                    // Numbers from 100 to 2359 are read as HHMM with minutes below 60: 1430
                    // becomes 14:30. The values 24 to 99 match neither form.
                    if (time >= 100 && time < 2400 && (time % 100) < 60)
                    {
                        int minutes = time % 100;
                        time /= 100;
                        return new DateTime(1, 1, 1, time, minutes, 0);
                    }
                }
            }
            catch (Exception)
            {
                return DateUnknown;
            }

            return DateUnknown;
        }

        /// <summary>
        /// Sliding pivot for two-digit years. In a year ending in 26, the pivot is 31: 30 becomes
        /// 2030 and 31 becomes 1931. Years of 100 or more are returned unchanged.
        /// </summary>
        private static int AddCentury(int year)
        {
            if (year < ((DateTime.Now.Year + 5) % 100))
            {
                year += 2000;
            }
            else if (year < 100)
            {
                year += 1900;
            }
            return year;
        }

        /// <summary>
        /// Gets the unknown date value.
        /// </summary>
        public static DateTime DateUnknown => new DateTime();

        /// <summary>
        /// Checks whether the date has the unknown date value.
        /// </summary>
        public static bool IsDateUnknown(this DateTime date)
        {
            if (date.Ticks == 0)
            {
                return true;
            }

            return date == new DateTime();
        }
        #endregion

        #region helper methods

        private static bool IsNumeric(string input)
        {
            bool ret = true;
            for (int i = 0; i < input.Length; i++)
            {
                // Char.IsNumber also accepts non-ASCII digits and numeric symbols that int.Parse
                // may reject; the callers' catch blocks then return DateUnknown. An empty string
                // counts as numeric, which sends "" into int.Parse.
                if (!Char.IsNumber(input[i]))
                {
                    ret = false;
                    break;
                }
            }
            return ret;
        }

        #endregion

        #region ToFloat methods

        /// <summary>
        /// Converts the specified string to float.
        /// </summary>
        /// <param name="str">String to convert</param>
        /// <returns>converted float</returns>
        public static float ToFloat(string str)
        {
            // Goes through ToDecimal, so it shares its comma or dot handling and its
            // zero-on-failure behaviour.
            return (float)ToDecimal(str);
        }
        #endregion
    }
}
