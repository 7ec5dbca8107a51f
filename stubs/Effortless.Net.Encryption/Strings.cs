// Stand-in for Effortless.Net.Encryption (the package is not served): Strings.Decrypt, which
// Norlania.Library calls for its legacy encryption format 2, handed on to the framework's
// Rijndael (AES). Written from its caller, not from the package.
using System;
using System.IO;
using System.Security.Cryptography;

namespace Effortless.Net.Encryption
{
    public static class Strings
    {
        /// <summary>
        /// Decrypts Base64 cipher text made with Rijndael in CBC mode with PKCS7 padding. The
        /// block size follows the length of the IV (16 bytes for AES, 32 for Rijndael-256).
        /// </summary>
        public static string Decrypt(string cipherText, byte[] key, byte[] iv)
        {
            using (Rijndael rijndael = Rijndael.Create())
            {
                rijndael.BlockSize = iv.Length * 8;
                rijndael.Key = key;
                rijndael.IV = iv;
                using (ICryptoTransform decryptor = rijndael.CreateDecryptor())
                using (var memoryStream = new MemoryStream(Convert.FromBase64String(cipherText)))
                using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                using (var reader = new StreamReader(cryptoStream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
