/*
 * Two static helpers: one builds a URI query string from a dictionary, and the other moves text
 * into and out of a SecureString.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security;

namespace Norlania.Library.DataTypes
{
    public static class HttpTools
    {
        /// <summary>
        /// "a=1&amp;b=x%20y": the pairs with their values URI-escaped.
        /// </summary>
        public static string CreateUriQueryString(IDictionary<string, string> parameters)
        {
            // Pairs come out in the dictionary's enumeration order, and a null value becomes an
            // empty value, so {"a": null} gives "a=".
            return string.Join("&", parameters.Select(pair => System.Uri.EscapeDataString(pair.Key) + "=" + System.Uri.EscapeDataString(pair.Value ?? string.Empty)));
        }
    }

    public static class SecureStringTools
    {
        public static SecureString ToSecureString(string value)
        {
            var result = new SecureString();
            foreach (char c in value ?? string.Empty)
            {
                result.AppendChar(c);
            }
            // The result is read-only once filled, so callers cannot append to it.
            result.MakeReadOnly();
            return result;
        }

        public static string ToString(SecureString value)
        {
            System.IntPtr pointer = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                return System.Runtime.InteropServices.Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                // Runs even when the copy fails, and zeroes the unmanaged copy of the characters
                // before freeing it.
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }
    }
}
