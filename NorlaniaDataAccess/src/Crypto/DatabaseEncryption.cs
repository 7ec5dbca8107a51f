using Norlania.Library.Crypto;

namespace Norlania.DataAccess.Crypto
{
	/// <summary>
	/// Handles encryption and decryption of strings
	/// </summary>
	public class DatabaseEncryption
	{
		/// <summary>
		/// Constant, so EncryptStringsInDatabase is always false.
		/// </summary>
		private const bool _encryptStrings = false;

		private static DatabaseEncryption _instance;
		private StringEncryption _stringEncryption = new StringEncryption();

		private DatabaseEncryption()
		{

		}

		/// <summary>
		/// Created and configured on first access.
		/// </summary>
		public static DatabaseEncryption Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new DatabaseEncryption();
					_instance.Configure();
				}
				return _instance;
			}
		}

		public void Configure()
		{
		}

		/// <summary>
		/// Returns the string unchanged, strings are not encrypted in the database, unless encryption is forced
		/// (the encryption worker).
		/// </summary>
		/// <param name="source"></param>
		/// <returns></returns>
		public string Encrypt(string source, bool forceEncryption = false)
		{
			// Without forceEncryption the string is stored as given.
			return forceEncryption ? _stringEncryption.Encrypt(source) : source;
		}

		/// <summary>
		/// Decrypts a string obtained from the database
		/// </summary>
		/// <param name="source"></param>
		/// <returns></returns>
		public string Decrypt(string source)
		{
			// Decrypt always runs, regardless of whether Encrypt was forced.
			return _stringEncryption.Decrypt(source);
		}
		
		public bool EncryptStringsInDatabase
		{
			get { return _encryptStrings; }
		}
	}
}
