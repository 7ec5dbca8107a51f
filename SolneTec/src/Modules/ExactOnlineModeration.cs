/*
 * Two plain data holders: one maps a token response's snake_case JSON fields onto properties
 * through Newtonsoft attributes, the other carries a division's code and description.
 */
using Newtonsoft.Json;

namespace SolneTec.Modules
{
	/// <summary>
	/// Token response values, all kept as strings, including the expiry.
	/// </summary>
	public class ExactOnlineRefreshToken
	{
		[JsonProperty("access_token")]
		public string AccessToken { get; set; }
		[JsonProperty("token_type")]
		public string TokenType { get; set; }
		[JsonProperty("expires_in")]
		public string ExpiresIn { get; set; }
		[JsonProperty("refresh_token")]
		public string RefreshToken { get; set; }

		public ExactOnlineRefreshToken() { }
	}

	/// <summary>
	/// Has no JsonProperty attributes, so Newtonsoft binds by property name.
	/// </summary>
	public class ExactOnlineDivision
	{
		public string Code { get; set; }
		public string Description { get; set; }

		public ExactOnlineDivision() { }
	}
}
