/*
 * Pairs each MailKit SecureSocketOptions value with a display name and an integer stored in the
 * database, and resolves an option from that integer. GetByDbValue hands the full list to the
 * DataValue<int> base, with StartTlsWhenAvailable as the default argument.
 */
using System.Collections.Generic;
using Norlania.Library.DataTypes;
using MailKit.Security;

namespace SolneTec
{
    /// <summary>
    /// From MailKit.Security.SecureSocketOptions.
    /// </summary>
    public class SslOption : DataValue<int>
    {
        /// <summary>
        /// _dbValue is the persisted number, so stored settings depend on 0 to 4 staying tied to
        /// these options; names may change, the numbers may not.
        /// </summary>
        public static SslOption None = new() { Name = "(geen)", MailKitSslOption = SecureSocketOptions.None, _dbValue = 0 };
        public static SslOption Auto = new() { Name = "Auto", MailKitSslOption = SecureSocketOptions.Auto, _dbValue = 1 };
        public static SslOption SslOnConnect = new() { Name = "Direct", MailKitSslOption = SecureSocketOptions.SslOnConnect, _dbValue = 2 };
        public static SslOption StartTls = new() { Name = "STARTTLS", MailKitSslOption = SecureSocketOptions.StartTls, _dbValue = 3 };
        public static SslOption StartTlsWhenAvailable = new() { Name = "STARTTLS als beschikbaar", MailKitSslOption = SecureSocketOptions.StartTlsWhenAvailable, _dbValue = 4 };

        public static IEnumerable<SslOption> GetAll()
        {
            yield return None;
            yield return Auto;
            yield return SslOnConnect;
            yield return StartTls;
            yield return StartTlsWhenAvailable;
        }

        public static SslOption GetByDbValue(int value) => GetByDbValue(value, GetAll(), StartTlsWhenAvailable); // StartTLS When Available = The default for previous Ixmemex versions

        /// <summary>
        /// Passed unchanged to MailKit's Connect when SendEmail uses the MailKit back end.
        /// </summary>
        public SecureSocketOptions MailKitSslOption { get; private set; }
        public string Name { get; private set; }

        public override string ToString() => Name;
    }
}
