/*
 * Converts a runtime value into SQL Server literal text for a column/value pair, choosing the form
 * by the value's exact runtime type. ToSqlString forwards to the static ToSqlValue, which other
 * code can also call directly. Strings are either encrypted or encoded, depending on the flag and
 * the global encryption setting. Any type that matches no branch ends in an ArgumentException.
 */
using Norlania.DataAccess.Crypto;
using Norlania.Library;
using Norlania.Library.DataTypes;

namespace Norlania.DataAccess.DataCommands
{
    internal class MsSqlColumnValuePair : AbstractColumnValuePair
    {

        public MsSqlColumnValuePair(string column, object value)
            : base(column, value)
        {
        }


        protected override string ToSqlString(object value, bool encryptStrings = true)
        {
            return (ToSqlValue(value, encryptStrings));
        }

        public static string ToSqlValue(object value, bool encryptStrings = true)
        {
            // A null reference becomes an empty string literal, while DBNull further down becomes
            // SQL null.
            if ((value == null)) return ("''");
            System.Type valueType = value.GetType();

            if (valueType == TypeOf.Guid) return ("'" + ((System.Guid)value).ToString() + "'");
            else if (valueType == TypeOf.String)
            {
                string s = value.ToString();
                // Encryption needs both the caller's flag and the database-wide setting; otherwise
                // the text goes through the ASCII encoder before it is quoted.
                if (encryptStrings && DatabaseEncryption.Instance.EncryptStringsInDatabase)
                {
                    s = DatabaseEncryption.Instance.Encrypt(s, false);
                }
                else
                {
                    s = StringTools.EncodeAsSqlSafeAsciiString(s);
                }
                s = "'" + s + "'";
                return (s);  // Considered safe...
            }
            else if ((valueType == TypeOf.Int || valueType == TypeOf.Long || valueType == TypeOf.Byte)) return (value.ToString());
            else if ((valueType == TypeOf.Float || valueType == TypeOf.Decimal || valueType == TypeOf.Double)) return (value.ToString().Replace(",", "."));
            else if (valueType == TypeOf.DateTime)
            {
                System.DateTime dt = (System.DateTime)value;
                // Ticks 0 is written as null. Any other value with a nonzero hour, minute or
                // second keeps its time: 2020-03-05 14:07:00 gives '20200305 14:07:00', the same
                // time in year 1 gives '14:07:00', and a midnight value gives only the date,
                // '20200305'.
                if (dt.Ticks == 0) return ("null");
                if ((dt.Hour > 0) || (dt.Minute > 0) || (dt.Second > 0))
                {
                    if (dt.Year > 1) return ("'" + dt.ToString("yyyyMMdd HH:mm:ss") + "'");
                    else return ("'" + dt.ToString("HH:mm:ss") + "'");  // Only time, no date.

                }
                else return ("'" + dt.ToString("yyyyMMdd") + "'");  // Only date, no time.

            }
            else if (valueType == TypeOf.Boolean)
            {
                if (((bool)value)) return ("1");
                else return ("0");
            }
            else if (valueType == TypeOf.Trivalent) return (((int)value).ToString());
            else if (valueType == TypeOf.Language) return ("'" + LanguageTools.Instance.GetRFC4646((Library.DataTypes.Language)value) + "'");
            else if (value is Norlania.Library.DataTypes.IDataValue) return ((Norlania.Library.DataTypes.IDataValue)value).GetSqlValue();
            else if (value is byte[])
            {
                // BitConverter writes bytes as "0A-FF"; removing the hyphens and prefixing 0x
                // gives 0x0AFF.
                return ("0x" + System.BitConverter.ToString((byte[])value).Replace("-", ""));  // Binary data as hex. (This is interpreted by SQL).
            }
            else if (valueType.IsEnum)
            {
                // An enum is written as its number, cast by its underlying type; an enum backed by
                // any other integer type leaves this branch and reaches the exception.
                System.Type type = System.Enum.GetUnderlyingType(valueType);
                if (type == Norlania.Library.TypeOf.Int) return (((int)value).ToString());
                else if (type == Norlania.Library.TypeOf.Long) return (((long)value).ToString());
                else if (type == Norlania.Library.TypeOf.Byte) return (((byte)value).ToString());
            }
            else if (valueType == Norlania.Library.TypeOf.DBNull) return "null";

            throw new System.ArgumentException("ToSqlString: Type " + valueType.Name + " not supported in Norlania.DataAccess.DataCommands.MsSqlColumnValuePair.");
        }

    }
}
