/*
 * Encrypts strings with a random salt and the newest cipher version, and decrypts strings written
 * by any of four versions. Encrypt prepends a five-character random salt, and the newest
 * BaseEncryption subclass ciphers it and adds a version prefix such as "#encrypted#03#". Decrypt
 * reads that version from the prefix and looks up the matching subclass in a shared static list.
 * It then removes the salt from the result. Values that are null, empty or already encrypted pass
 * through Encrypt unchanged, and values without the prefix pass through Decrypt unchanged.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Effortless.Net.Encryption;
using Norlania.Library.DataTypes;

namespace Norlania.Library.Crypto
{
	public class StringEncryption
	{
		private const int _saltLength = 5;
		public const string EncryptedStringPrefix = "#encrypted#";
		private const string ValidCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

		public string Encrypt(string source)
		{
			if (string.IsNullOrEmpty(source)) {
				return source;
			}

			// Every version prefix starts with EncryptedStringPrefix, so this check stops a value
			// from being encrypted twice.
			if (IsEncrypted(source)) {
				return source;
			}

			var salt = RandomString(_saltLength);
			var newest = BaseEncryption.GetNewest();

			return newest.Encrypt(salt, source);
		}

		public string Decrypt(string source)
		{
			if (string.IsNullOrEmpty(source)) {
				return source;
			}

			if (!IsEncrypted(source)) {
				return source;
			}

			// Per versie decrypten op basis van prefix
			if (!BaseEncryption.TryGetByVersion(EncryptionVersion(source), out var encryption)) {
				return source;
			}
			var decrypted = encryption.Decrypt(source);
			// The five salt characters are dropped only when the result is longer than the salt. A
			// result of five characters or fewer, as from an encrypted empty string, is returned
			// as is.
			if (decrypted.Length > _saltLength) {
				decrypted = decrypted.Substring(_saltLength);
			}

			return decrypted;
		}

		public bool IsEncrypted(string str)
		{
			return str.StartsWith(EncryptedStringPrefix);
		}

		public int EncryptionVersion(string encryptedString)
		{
			if (!IsEncrypted(encryptedString)) {
				return -1;
			}

			// For "#encrypted#03#abc" the three characters after the prefix are "03#". This throws
			// if fewer than three characters follow the prefix.
			var versionString = encryptedString.RemoveStart(EncryptedStringPrefix).Substring(0, 3);

			var versioned = "^0[0-9]#$";
			// "03#" matches, and its first two digits parse to 3. Any text that does not match,
			// such as version 0 data that follows the bare prefix directly, yields 0.
			if (Regex.IsMatch(versionString, versioned)) {
				var versionNumber = int.Parse(versionString.Substring(0, 2));
				return versionNumber;
			} else {
				return 0;
			}
		}

		/// <summary>
		/// Each random byte from 0 to 255 is mapped onto the 62 characters by modulo. For example,
		/// byte 200 gives 200 % 62 = 14, which is 'O'.
		/// </summary>
		private string RandomString(int length)
		{
			var bytes = new byte[length];
			using (var rng = RandomNumberGenerator.Create()) {
				rng.GetBytes(bytes);
			}
			return new string(
				bytes
				.Select(b => ValidCharacters[b % ValidCharacters.Length])
				.ToArray()
			);
		}

		/// <summary>
		/// Each subclass pairs a version number with its prefix and its cipher. Only the newest
		/// subclass implements EncryptInternal; the others throw and are kept for decryption.
		/// </summary>
		private abstract class BaseEncryption
		{
			// In deze volgorde de oudere encryptie tot en met de nieuwere.
			// De nieuwste encryptie wordt voor nieuwe encryptie toegepast.
			private static readonly System.Collections.Generic.List<BaseEncryption> _encryptors =
				new System.Collections.Generic.List<BaseEncryption>
				{
					new V0EncryptionBlowFishAscii(),
					new V1EncryptionBlowFishUtf(),
					new V2EncryptionRijndael(),
					new V3EncryptionStandardizedRijndael()
				};

			public abstract int Version { get; }
			public abstract string StringPrefix { get; }
			protected abstract string EncryptInternal(string plainText);
			protected abstract string DecryptInternal(string encryptedText);

			/// <summary>
			/// Geef de tekst terug, gecodeerd en voorzien van StringPrefix.
			/// </summary>
			/// <param name="salt">Het salt zit voor salt+plainText vóór de encryptie wordt toegepast.</param>
			/// <param name="plainText">De tekst die gecodeerd gaat worden.</param>
			public string Encrypt(string salt, string plainText)
			{
				// The salt is ciphered together with the text, so the same input gives different
				// output on each call.
				return StringPrefix + EncryptInternal(salt + plainText);
			}

			/// <summary>
			/// Geef de gedecrypte tekst terug.
			/// </summary>
			/// <param name="encryptedText">De StringPrefix wordt verwijderd en de rest van de tekst wordt gedecrypt.</param>
			public string Decrypt(string encryptedText)
			{
				// The prefix for this version is stripped here, so DecryptInternal receives only
				// the ciphertext.
				return DecryptInternal(encryptedText.RemoveStart(StringPrefix));
			}

			public static bool TryGetByVersion(int version, out BaseEncryption result)
			{
				result = _encryptors.FirstOrDefault(encryptor => encryptor.Version == version);
				return result != null;
			}

			public static BaseEncryption GetNewest()
			{
				// Single throws if two subclasses report the same highest version, so version
				// numbers must stay unique.
				var maxVersion = _encryptors.Max(encryptor => encryptor.Version);
				return _encryptors.Single(encryptor => encryptor.Version == maxVersion);
			}
		}

		private class V0EncryptionBlowFishAscii : BaseEncryption
		{
			private const string _blowFishKey = "PLACEHOLDER_BLOWFISH_KEY";
			/// <summary>
			/// The same key bytes serve versions 0 and 1; they differ only in how DecryptInternal
			/// decodes text, as ASCII or as UTF-8.
			/// </summary>
			private readonly BlowFish _blowFish = new BlowFish(Encoding.ASCII.GetBytes(_blowFishKey));

			public override int Version { get { return 0; } }
			/// <summary>
			/// Version 0 has no number in its prefix, so only the bare prefix is removed before
			/// decrypting.
			/// </summary>
			public override string StringPrefix { get { return EncryptedStringPrefix; } }
			protected override string EncryptInternal(string plainText)
			{
				// Encryptie versie 0 is inmiddels verouderd, decrypt moet nog kunnen
				throw new NotImplementedException("Version 3 or newer encryption should be used.");
			}
			protected override string DecryptInternal(string encryptedText)
			{
				return _blowFish.DecryptStringASCII(encryptedText);
			}
		}

		private class V1EncryptionBlowFishUtf : BaseEncryption
		{
			private const string _blowFishKey = "PLACEHOLDER_BLOWFISH_KEY";
			private readonly BlowFish _blowFish = new BlowFish(Encoding.ASCII.GetBytes(_blowFishKey));

			public override int Version { get { return 1; } }
			public override string StringPrefix { get { return "#encrypted#01#"; } }
			protected override string EncryptInternal(string plainText)
			{
				// Encryptie versie 1 is inmiddels verouderd, decrypt moet nog kunnen
				throw new NotImplementedException("Version 3 or newer encryption should be used.");
			}
			protected override string DecryptInternal(string encryptedText)
			{
				return _blowFish.DecryptStringUTF8(encryptedText);
			}
		}

		private class V2EncryptionRijndael : BaseEncryption
		{
			/// <summary>
			/// Version 2 delegates to the Effortless.Net Strings helper with its own key and IV.
			/// </summary>
			private readonly byte[] _rijndaelKey = Encoding.ASCII.GetBytes($"PLACEHOLDER_RIJNDAEL_KEY_32_CHAR");
			private readonly byte[] _rijndaelIv = Encoding.ASCII.GetBytes($"PLACEHOLDER_RIJNDAEL_IV_32_CHARS");

			public override int Version { get { return 2; } }
			public override string StringPrefix { get { return "#encrypted#02#"; } }
			protected override string EncryptInternal(string plainText)
			{
				// Encryptie versie 2 is inmiddels verouderd, decrypt moet nog kunnen
				throw new NotImplementedException("Version 3 or newer encryption should be used.");
			}
			protected override string DecryptInternal(string encryptedText)
			{
				return Strings.Decrypt(encryptedText, _rijndaelKey, _rijndaelIv);
			}
		}

		private class V3EncryptionStandardizedRijndael : BaseEncryption
		{
			private readonly byte[] _rijndaelKey = Encoding.ASCII.GetBytes($"PLACEHOLDER_RIJNDAEL_KEY_32_CHAR");
			private readonly byte[] _rijndaelIv = Encoding.ASCII.GetBytes($"PLACEHOLDER_IV16");

			public override int Version { get { return 3; } }
			public override string StringPrefix { get { return "#encrypted#03#"; } }
			protected override string EncryptInternal(string plainText)
			{
				// The key and IV are set on the instance and also passed explicitly to
				// CreateEncryptor.
				using (var rijndael = Rijndael.Create()) {

					rijndael.Key = _rijndaelKey;
					rijndael.IV = _rijndaelIv;

					var encryptor = rijndael.CreateEncryptor(_rijndaelKey, _rijndaelIv);

					byte[] encrypted;
					using (var memoryStream = new MemoryStream()) {
						using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write)) {
							using (var writer = new StreamWriter(cryptoStream)) {
								// StreamWriter encodes the text as UTF-8, which the StreamReader
								// in DecryptInternal reads back by default.
								writer.Write(plainText);
							}
							// ToArray runs only after the writer is disposed. Disposing it closes
							// the CryptoStream, which writes the final padded block; reading
							// earlier would leave that block out.
							encrypted = memoryStream.ToArray();
						}
					}

					var base64Encrypted = Convert.ToBase64String(encrypted, 0, encrypted.Length);
					return base64Encrypted;
				}
			}
			protected override string DecryptInternal(string base64encrypted)
			{
				using (var rijndael = Rijndael.Create()) {

					rijndael.Key = _rijndaelKey;
					rijndael.IV = _rijndaelIv;

					// Input that is not valid Base64 throws FormatException here and is not caught
					// in this class.
					byte[] encrypted = Convert.FromBase64String(base64encrypted);

					var decryptor = rijndael.CreateDecryptor(_rijndaelKey, _rijndaelIv);

					using (var memoryStream = new MemoryStream(encrypted))
					using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
					using (var reader = new StreamReader(cryptoStream)) {
						return reader.ReadToEnd();
					}
				}
			}
		}
	}
}
