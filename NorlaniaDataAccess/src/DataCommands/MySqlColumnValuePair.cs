/*
 * Turns a CLR value into a MySQL literal for generated SQL. ToSqlValue checks the runtime type in
 * a fixed order and quotes, formats or encodes the value, throwing ArgumentException for any type
 * it does not handle. Strings are encrypted through DatabaseEncryption when the pair allows it and
 * encryption is switched on; otherwise they are encoded with EncodeAsSqlSafeAsciiString.
 */
using System;
using Norlania.DataAccess.Crypto;
using Norlania.Library.DataTypes;

namespace Norlania.DataAccess.DataCommands
{
    /// <summary>
    /// The class MySqlColumnValuePair encapsulates a columnname and its value and translates these 
    /// two to a string suitable for MySQL commands.
    /// </summary>
    /// <remarks>
    /// Understands:
    /// - Guid
    /// - string
    /// - int
    /// - Date
    /// - Enumerations based on int
    /// - Byte array
    /// - all IDataValue classes
    /// </remarks>
    class MySqlColumnValuePair : AbstractColumnValuePair
    {
        public MySqlColumnValuePair( string column, object value ) : base( column, value ) { }

        protected override string ToSqlString( object value, bool encryptStrings = true ) {
            return MySqlColumnValuePair.ToSqlValue( value, encryptStrings ); }

        public static string ToSqlValue(object value, bool encryptStrings = true)
        {
            // Null becomes an empty string literal, not SQL null; only DBNull gives null.
            if (value == null) return "''";

            Type type = value.GetType();

            if (type == typeof(Guid))
            {
                return "'" + ((Guid)value).ToString() + "'";
            }
            if (type == typeof(string))
            {
                var valueString = value.ToString();
                // Encrypted text is quoted without the ASCII encoding step.
                if (encryptStrings && DatabaseEncryption.Instance.EncryptStringsInDatabase)
                {
                    valueString = DatabaseEncryption.Instance.Encrypt(valueString, false);
                }
                else
                {
                    valueString = valueString.EncodeAsSqlSafeAsciiString();
                }

                valueString = "'" + valueString + "'";
                return valueString;
            }
            // Exact types only, so short, uint and similar types fall through to the exception.
            if (type == typeof(int) || type == typeof(long) || type == typeof(byte))
            {
                return value.ToString();
            }
            if (type == typeof(float) || type == typeof(decimal) || type == typeof(double))
            {
                // Under a culture with comma decimals, 3,5 becomes 3.5.
                return value.ToString().Replace(",", ".");
            }
            if (type == typeof(DateTime))
            {
                var date = (DateTime) value;
                // The default DateTime gives null. Midnight values use the compact yyyyMMdd form,
                // and others use the full form with seconds, dropping milliseconds.
                if (date.Ticks == 0) return "null";
                if (date.Hour > 0 || date.Minute > 0 || date.Second > 0)
                {
                    return "'" + date.ToString("yyyy-MM-dd HH:mm:ss") + "'";
                }
                else
                {
                    return "'" + date.ToString("yyyyMMdd") + "'";
                }
            }
            if (type == typeof(bool))
            {
                return ((bool)value ? "1" : "0");
            }
            if (type == typeof(Trivalent))
            {
                return ((int)value).ToString();
            }
            if (type == typeof(Language))
            {
                // Stored as its RFC 4646 tag.
                return "'" + LanguageTools.Instance.GetRFC4646((Language)value) + "'";
            }
            if (value is IDataValue)
            {
                // These types render themselves, and the encryption flag is not passed on to them.
                return ((IDataValue)value).GetSqlValue();
            }
            if (value is byte[])
            {
                // An empty array gives null; otherwise the bytes become hex, so 0A and FF become
                // 0x0AFF.
                if (((byte[])value).Length == 0) return "null";
                return "0x" + BitConverter.ToString((byte[])value).Replace("-", ""); 
            }
            // The exact type checks above never match enums, so enums land here; enums based on
            // other integer types such as short fall through to the exception.
            if( type.IsEnum ) {
                Type enumType = Enum.GetUnderlyingType( type );
                if( enumType == typeof( int ) ) {
                    return ( ( int )value ).ToString(); }
                if( enumType == typeof( long ) ) {
                    return ( ( long )value ).ToString(); }
                if( enumType == typeof( byte ) ) {
                    return ( ( byte )value ).ToString(); }
            }
            if( type == typeof( DBNull ) ) {
                return "null";
            }

            throw new ArgumentException("ToSqlString: Type " + type.Name + " not supported in Norlania.DataAccess.DataCommands.MySqlColumnValuePair.");

        }
    }
}
