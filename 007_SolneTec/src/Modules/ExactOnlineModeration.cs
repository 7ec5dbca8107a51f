namespace SolneTec.Modules
{
	/// <summary>
	/// Token response values, all kept as strings, including the expiry.
	/// </summary>
	public class ExactOnlineRefreshToken
	{
		public string AccessToken { get; set; }
		public string TokenType { get; set; }
		public string ExpiresIn { get; set; }
		public string RefreshToken { get; set; }

		public ExactOnlineRefreshToken() { }
	}

	public class ExactOnlineDivision
	{
		public string Code { get; set; }
		public string Description { get; set; }

		public ExactOnlineDivision() { }
	}
}
