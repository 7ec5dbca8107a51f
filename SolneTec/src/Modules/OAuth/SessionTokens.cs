using System;

namespace SolneTec.Modules.OAuth
{
	/// <summary>
	/// Tokens of one OAuth session. LoggedOn only checks that an access token is present; it does
	/// not check expiry.
	/// </summary>
	public class SessionTokens
	{
		// Public members

		public bool LoggedOn => !string.IsNullOrWhiteSpace(AccessToken);
		public string AccessToken { get; set; }
		public string RefreshToken { get; set; }
		public DateTime AccessTokenExpiresAtUtc { get; set; }

		public bool SessionIsExpired => AccessTokenExpiresAtUtc < DateTime.UtcNow;

		public void SetExpiresAtBasedOnSeconds(int expiresIn)		// This function that will calculate the AccessTokenExpiresAtUTC based on the number of seconds Microsoft tells us that it is valid for. 
		{
			// The expiry is set 5 seconds early. Example: expiresIn 3600 gives an expiry 3595
			// seconds from now.
			int secondsSecurityMargin = 5;       // Always think ahead. In case Microsoft's servers and our server time are a little off
			AccessTokenExpiresAtUtc = DateTime.UtcNow.AddSeconds(expiresIn - secondsSecurityMargin);
		}
	}
}
