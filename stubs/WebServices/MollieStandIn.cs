// Stand-in for the Mollie API (api.mollie.com/v2): known API keys with their profile, the payment links that are made
// (amount, description) and their pay page. Nothing is ever paid here: every link stays unpaid.
using System.Collections.Generic;
using System.Linq;
using AccountingServices;
using Newtonsoft.Json.Linq;

namespace WebServices
{
	public class MollieStandIn
	{
		public const string Prefix = "/mollie";

		private readonly string _serverUrl;

		/// <summary>API keys and the name of the profile (the office) each belongs to.</summary>
		public readonly Dictionary<string, string> ApiKeys = new Dictionary<string, string>();
		public readonly List<JObject> PaymentLinks = new List<JObject>();

		public MollieStandIn(string serverUrl)
		{
			_serverUrl = serverUrl;
		}

		internal Reply Handle(Request request)
		{
			string path = request.Path.Substring(Prefix.Length);
			lock (PaymentLinks)
			{
				if (path.StartsWith("/pay/"))
				{
					JObject link = PaymentLink(path.Substring("/pay/".Length));
					return link == null
						? new Reply { Status = 404, ContentType = "text/plain", Body = "Betaallink niet gevonden." }
						: new Reply { ContentType = "text/html; charset=utf-8", Body = "<html><body>" + link["description"] + ": EUR " + link.SelectToken("amount.value") + " - niet betaald</body></html>" };
				}
				string key = (request.Headers["Authorization"] ?? "").Replace("Bearer ", "");
				if (!ApiKeys.TryGetValue(key, out string profile))
					return Error(401, "Unauthorized Request", "Missing authentication, or failed to authenticate");
				switch (request.Method + " " + path)
				{
					case "GET /v2/methods":
						// This stub always lists iDEAL alone, with only its resource and id.
						// Mollie itself lists the methods enabled for the profile, with more
						// fields per method.
						return Json(200, new JObject { ["count"] = 1, ["_embedded"] = new JObject { ["methods"] = new JArray(new JObject { ["resource"] = "method", ["id"] = "ideal" }) } });
					case "GET /v2/profiles/me":
						return Json(200, new JObject { ["resource"] = "profile", ["name"] = profile });
					case "POST /v2/payment-links":
						JObject body = JObject.Parse(request.Body);
						if (body.SelectToken("amount.value") == null || body["description"] == null)
							return Error(422, "Unprocessable Entity", "The amount and the description are required");
						// Here ids count up from pl_1, unlike Mollie's random tokens. Nothing here
						// ever sets paidAt, so a link never shows as paid.
						string id = "pl_" + (PaymentLinks.Count + 1);
						var link = new JObject
						{
							["resource"] = "payment-link", ["id"] = id, ["description"] = body["description"], ["amount"] = body["amount"], ["paidAt"] = null,
							["_links"] = new JObject { ["paymentLink"] = new JObject { ["href"] = _serverUrl + Prefix + "/pay/" + id, ["type"] = "text/html" } }
						};
						PaymentLinks.Add(link);
						return Json(201, link);
				}
				if (request.Method == "GET" && path.StartsWith("/v2/payment-links/"))
				{
					JObject link = PaymentLink(path.Substring("/v2/payment-links/".Length));
					return link == null ? Error(404, "Not Found", "No payment link exists with token " + path) : Json(200, link);
				}
				return Error(404, "Not Found", "The resource does not exist: " + path);
			}
		}

		private JObject PaymentLink(string id) => PaymentLinks.FirstOrDefault(l => (string)l["id"] == id);

		private static Reply Json(int status, JObject body) => new Reply { Status = status, ContentType = "application/hal+json", Body = body.ToString() };

		private static Reply Error(int status, string title, string detail) =>
			Json(status, new JObject { ["status"] = status, ["title"] = title, ["detail"] = detail });
	}
}
