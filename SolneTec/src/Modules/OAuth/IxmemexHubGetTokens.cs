using Newtonsoft.Json.Linq;
using SolneTec.BusinessLayer;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace SolneTec.Modules.OAuth
{
	/// <summary>
	/// Polls the central token service for the tokens that belong to one OAuth state value.
	/// </summary>
	public class IxmemexHubGetTokens
	{
		// Private members

		private string _oAuthState;
		private string _stateKey;
		private string _getTokensUrl;

		// Constructor

		public IxmemexHubGetTokens(string applicationId, string state)
		{
			// The application id goes into the URL path and also into the JSON key for the state,
			// so both must match what the token service expects.
			// The office setting IxmemexHubTokensUrl may point at another hub address.
			_getTokensUrl = Configuration.Instance.GetSettingAsString("IxmemexHubTokensUrl", "https://hub.tokens.example").TrimEnd('/') + "/" + applicationId + "/get/tokens";
			_oAuthState = state;
			_stateKey = applicationId + "_state";
		}

		// Public members

		public bool TryGetTokens(out string accessToken, out string refreshToken, TimeSpan maxWaitingTime)
		{
			TimeSpan sleepTime = TimeSpan.FromSeconds(10);
			DateTime stopTime = DateTime.Now.Add(maxWaitingTime);
			while(DateTime.Now < stopTime)
			{
				if (TryGetTokensNow(out accessToken, out refreshToken))
				{
					return true;
				}
				Thread.Sleep(sleepTime);
			}
			accessToken = null;
			refreshToken = null;
			return false;
		}

		// Private functions

		private bool TryGetTokensNow(out string accessToken, out string refreshToken)
		{
			accessToken = null;
			refreshToken = null;
			try
			{
				string secret = JsonIxmemexSecretAndApplicationState.ToString();

				HttpClient httpClient = GlobalMethods.HttpClient;
				HttpContent httpContent = new StringContent(secret, Encoding.UTF8, "application/json");
				HttpResponseMessage httpResponse = httpClient.PostAsync(_getTokensUrl, httpContent).Result;
				if (httpResponse.StatusCode != HttpStatusCode.OK)
				{
					return false;
				}

				JObject obj = JObject.Parse(httpResponse.Content.ReadAsStringAsync().Result);
				accessToken = obj.GetValue("access_token").ToString();
				refreshToken = obj.GetValue("refresh_token").ToString();
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Built fresh on each request, so the secret is read again for every poll.
		/// </summary>
		private JObject JsonIxmemexSecretAndApplicationState => new JObject()
		{
			{ "ixmemex_secret", IxmemexHub.GetIxmemexSecret()},
			{ _stateKey, _oAuthState}
		};
	}
}
