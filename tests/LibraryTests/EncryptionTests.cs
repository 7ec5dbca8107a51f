/*
 * Checks that StringEncryption round-trips text with non-ASCII characters, marks its output with a
 * versioned prefix, and leaves already-encrypted and plain text alone where it should.
 */
using Norlania.Library.Crypto;
using Xunit;

namespace LibraryTests
{
    public class EncryptionTests
    {
        [Fact]
        public void EncryptedValuesDecryptToTheOriginal()
        {
            var encryption = new StringEncryption();
            string encrypted = encryption.Encrypt("wachtwoord één €");

            Assert.StartsWith("#encrypted#03#", encrypted);
            // The 03 in the prefix is the version EncryptionVersion reads back.
            Assert.Equal(3, encryption.EncryptionVersion(encrypted));
            // Encrypting an already encrypted value returns it unchanged, so it is never encrypted
            // twice.
            Assert.Equal(encrypted, encryption.Encrypt(encrypted));
            Assert.Equal("wachtwoord één €", encryption.Decrypt(encrypted));
            // The random salt makes each encryption differ.
            Assert.NotEqual(encrypted, encryption.Encrypt("wachtwoord één €"));
            // Text without the prefix comes back from Decrypt as it is.
            Assert.Equal("niet versleuteld", encryption.Decrypt("niet versleuteld"));
        }
    }
}
