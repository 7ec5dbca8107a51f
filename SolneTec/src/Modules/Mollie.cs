using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json.Linq;
using SolneTec.BusinessLayer;

namespace SolneTec.Modules
{
    /// <summary>
    /// Mollie's REST API, called with the office's API key: payment links for invoices and reminders,
    /// and a check of the key. The office setting "MollieApiUrl" may point at another address.
    /// </summary>
    public static class Mollie
    {
        private const string DefaultApiUrl = "https://api.mollie.com/v2/";

        private static string ApiUrl => Configuration.Instance.GetSettingAsString("MollieApiUrl", DefaultApiUrl).TrimEnd('/') + "/";

        /// <summary>
        /// Creates a payment link for the amount in euros; the link is where the client pays.
        /// </summary>
        public static string GetPayOnlineUrl(decimal amountToPay, string paymentDescription, string apiKey)
        {
            var paymentLink = new JObject
            {
                ["amount"] = new JObject
                {
                    ["currency"] = "EUR",
                    ["value"] = amountToPay.ToString("0.00", CultureInfo.InvariantCulture)
                },
                ["description"] = paymentDescription
            };

            JObject answer = Send(HttpMethod.Post, "payment-links", apiKey, paymentLink);
            return (string)answer.SelectToken("_links.paymentLink.href");
        }

        /// <summary>
        /// True when Mollie accepts the key; profileName is then the name of the profile it belongs
        /// to, or empty when Mollie doesn't give it for this key.
        /// </summary>
        public static bool CheckApiKey(string apiKey, out string profileName, out string error)
        {
            profileName = string.Empty;
            try
            {
                Send(HttpMethod.Get, "methods", apiKey, null);
                error = string.Empty;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }

            try
            {
                profileName = (string)Send(HttpMethod.Get, "profiles/me", apiKey, null)["name"] ?? string.Empty;
            }
            catch (Exception)
            {
                // Only some keys may read their profile.
            }

            return true;
        }

        private static JObject Send(HttpMethod method, string path, string apiKey, JObject body)
        {
            using (var request = new HttpRequestMessage(method, ApiUrl + path))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
                if (body != null)
                {
                    request.Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json");
                }

                using (HttpResponseMessage response = GlobalMethods.HttpClient.SendAsync(request).Result)
                {
                    string text = response.Content.ReadAsStringAsync().Result;
                    if (!response.IsSuccessStatusCode)
                    {
                        string detail = null;
                        try { detail = (string)JObject.Parse(text)["detail"]; } catch (Exception) { }
                        throw new InvalidOperationException($"Mollie: {(int)response.StatusCode} {detail ?? response.ReasonPhrase}");
                    }

                    return JObject.Parse(text);
                }
            }
        }
    }
}
