// Stand-in for the TIQ Time external API (tiqexternalapi2.azurewebsites.net/api): accounts that may sign in, users,
// activity descriptions (global WBS items), projects (cases) and hour bookings, kept as the program and the test
// (as TIQ Time users booking hours) send them. Bookings carry the external ids of their user and project.
using System;
using System.Collections.Generic;
using System.Linq;
using AccountingServices;
using Newtonsoft.Json.Linq;

namespace WebServices
{
	public class TiqTimeStandIn
	{
		public const string Prefix = "/tiq";

		private readonly HashSet<string> _tokens = new HashSet<string>();
		private long _lastId;

		/// <summary>User names and passwords that may sign in.</summary>
		public readonly Dictionary<string, string> Accounts = new Dictionary<string, string>();
		public readonly List<JObject> Users = new List<JObject>();
		public readonly List<JObject> ActivityDescriptions = new List<JObject>();
		public readonly List<JObject> Projects = new List<JObject>();
		public readonly List<JObject> Bookings = new List<JObject>();

		private long NewId() => ++_lastId;

		public long AddUser(string email, string firstName, string lastName)
		{
			long id = NewId();
			lock (Users)
				Users.Add(new JObject { ["UserId"] = id, ["Email"] = email, ["FirstName"] = firstName, ["LastName"] = lastName, ["ExternalId"] = null });
			return id;
		}

		/// <summary>A TIQ Time user books hours on a project.</summary>
		public long Book(long userId, long projectId, DateTime date, decimal hours, string description)
		{
			long id = NewId();
			lock (Users)
				Bookings.Add(new JObject
				{
					["BookingId"] = id, ["Date"] = date, ["Description"] = description, ["Amount"] = hours, ["UserId"] = userId,
					["ProjectId"] = projectId, ["WbsItemGlobalId"] = 0, ["WbsItemGlobalName"] = "", ["ExternalId"] = null,
					["IsDone"] = false, ["IsExported"] = false, ["IsExportFailed"] = false, ["Updated"] = DateTime.UtcNow
				});
			return id;
		}

		internal Reply Handle(Request request)
		{
			string path = request.Path.Substring(Prefix.Length).ToLowerInvariant().TrimEnd('/');
			JToken body = string.IsNullOrWhiteSpace(request.Body) ? null : JToken.Parse(request.Body);
			lock (Users)
			{
				if (path == "/api/auth/login")
				{
					if (!Accounts.TryGetValue((string)body["UserName"] ?? "", out string password) || password != (string)body["Password"])
						return Answer(false, null);
					string token = Guid.NewGuid().ToString("N");
					_tokens.Add(token);
					return Answer(true, new JObject { ["AccessToken"] = new JObject { ["Token"] = token }, ["RefreshToken"] = Guid.NewGuid().ToString("N") });
				}
				if (!_tokens.Contains((request.Headers["Authorization"] ?? "").Replace("Bearer ", "")))
					return new Reply { Status = 401, ContentType = "application/json", Body = "{\"Message\":\"Authorization has been denied for this request.\"}" };

				switch (request.Method + " " + path)
				{
					case "GET /api/users/get":
						return Answer(true, new JArray(Users));
					case "GET /api/globalwbsitems/get":
						return Answer(true, new JArray(ActivityDescriptions));
					case "POST /api/globalwbsitems/postlist":
						foreach (JObject item in body)
						{
							item["WbsItemGlobalId"] = NewId();
							ActivityDescriptions.Add(item);
						}
						return Answer(true, null);
					case "GET /api/projects":
						int size = int.Parse(request.Query["pageSize"]), page = int.Parse(request.Query["pageNo"]);
						return Answer(true, new JArray(Projects.Skip((page - 1) * size).Take(size)));
					case "POST /api/projects":
						body["ProjectId"] = NewId();
						body["RoundHoursTo"] = 0;
						Projects.Add((JObject)body);
						return Answer(true, body);
					case "PUT /api/projects":
						JObject project = Projects.FirstOrDefault(p => (string)p["ProjectId"] == request.Query["projectId"]);
						if (project == null)
							return Answer(false, null);
						project.Merge(body);
						return Answer(true, project);
					case "GET /api/hours":
						DateTime since = DateTime.Parse(request.Query["lastUpdateDate"], null, System.Globalization.DateTimeStyles.AdjustToUniversal);
						return Answer(true, new JArray(Bookings.Where(b => (DateTime)b["Updated"] >= since).Select(WithExternalIds)));
					case "POST /api/externalreferences":
					case "POST /api/bookingsexportdata/externalreference":
						var list = (string)body["TableName"] == "User" ? Users : Bookings;
						JObject row = list.FirstOrDefault(r => (long)r[(string)body["TableName"] + "Id"] == (long)body["InternalId"]);
						if (row == null)
							return Answer(false, null);
						row["ExternalId"] = body["ExternalId"];
						row["Updated"] = DateTime.UtcNow;
						return Answer(true, null);
					case "POST /api/bookingsexportdata":
						JObject booking = Bookings.FirstOrDefault(b => (long)b["BookingId"] == (long)body["BookingId"]);
						if (booking == null)
							return Answer(false, null);
						booking["IsExportFailed"] = true;
						booking["FailedReason"] = body["FailedReason"];
						return Answer(true, null);
				}
				return new Reply { Status = 404, ContentType = "application/json", Body = "{\"Message\":\"No HTTP resource was found that matches " + request.Path + "\"}" };
			}
		}

		/// <summary>A booking as the API lists it: with the external ids of its project and user.</summary>
		private JObject WithExternalIds(JObject booking)
		{
			var listed = (JObject)booking.DeepClone();
			listed["ExternalProjectId"] = Projects.FirstOrDefault(p => (long)p["ProjectId"] == (long)booking["ProjectId"])?["ExternalId"];
			listed["ExternalUserId"] = Users.FirstOrDefault(u => (long)u["UserId"] == (long)booking["UserId"])?["ExternalId"];
			return listed;
		}

		private static Reply Answer(bool success, JToken result) =>
			new Reply { ContentType = "application/json", Body = new JObject { ["IsSuccess"] = success, ["Result"] = result }.ToString() };
	}
}
