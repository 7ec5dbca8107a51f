// Stand-in for the token hub (<hub>/{application}/get/tokens): the OAuth redirect target that keeps the tokens a
// sign-in brought under its state, and hands them to the program that posts that state (JSON).
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace AccountingServices
{
	public class TokenHubStandIn
	{
		private readonly Dictionary<string, (string Access, string Refresh)> _tokens = new Dictionary<string, (string, string)>();

		public void Put(string state, string accessToken, string refreshToken)
		{
			lock (_tokens)
				_tokens[state ?? ""] = (accessToken, refreshToken);
		}

		internal Reply Handle(Request request)
		{
			// {"ixmemex_secret": "...", "<application>_state": "..."}
			Match state = Regex.Match(request.Body ?? "", "\"[a-z0-9]+_state\"\\s*:\\s*\"([^\"]*)\"");
			lock (_tokens)
			{
				if (!state.Success || !_tokens.TryGetValue(state.Groups[1].Value, out var tokens))
					return new Reply { Status = 404, ContentType = "application/json", Body = "{}" };
				_tokens.Remove(state.Groups[1].Value);
				return new Reply { ContentType = "application/json", Body = "{\"access_token\":\"" + tokens.Access + "\",\"refresh_token\":\"" + tokens.Refresh + "\"}" };
			}
		}
	}
}
