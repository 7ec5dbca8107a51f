// Stand-in for Microsoft Graph's SharePoint document libraries (sites, drives and drive items), as SolneTec reaches them
// through stubs/Microsoft.Graph. A folder on this machine holds them: each subfolder is a site, each folder in a site
// is a library (drive), and below that the drive items are plain folders and files. Ids are made from the paths.
// Only bearer tokens that the sign-in stand-in issued are let in.
using System;
using System.IO;
using System.Linq;
using System.Text;
using AccountingServices;
using Newtonsoft.Json.Linq;

namespace WebServices
{
	public class GraphStandIn
	{
		public const string Prefix = "/graph/v1.0";

		private readonly string _serverUrl;
		private readonly MicrosoftLoginStandIn _login;

		/// <summary>The folder that holds the sites.</summary>
		public string Folder { get; }

		public GraphStandIn(string serverUrl, string folder, MicrosoftLoginStandIn login)
		{
			_serverUrl = serverUrl;
			Folder = folder;
			_login = login;
		}

		public static string DriveId(string site, string library) => Hex(site + "/" + library);

		internal Reply Handle(Request request)
		{
			string token = (request.Headers["Authorization"] ?? "").Split(' ').Last();
			if (!_login.IsValid(token))
				return Error(401, "InvalidAuthenticationToken", "Access token is empty or not valid.");
			try
			{
				string path = request.Path.Substring(Prefix.Length);
				if (path.StartsWith("/sites/"))
					return Sites(path.Substring("/sites/".Length));
				if (path.StartsWith("/drives/"))
					return Drives(request, path.Substring("/drives/".Length));
			}
			catch (IOException e)
			{
				return Error(409, "nameAlreadyExists", e.Message);
			}
			return Error(400, "invalidRequest", "Not a site or drive: " + request.Path);
		}

		private Reply Sites(string rest)
		{
			// {host}:/{site path}  or  {site id}/drives
			int colon = rest.IndexOf(":/", StringComparison.Ordinal);
			if (colon >= 0)
			{
				string host = Uri.UnescapeDataString(rest.Substring(0, colon));
				string sitePath = Uri.UnescapeDataString(rest.Substring(colon + 2)).Trim('/');
				// Graph gives a site an id made of the host, a site collection id and a web id;
				// here the id is the last path segment, and the host only goes into webUrl.
				string site = sitePath.Split('/').Last();
				if (!Directory.Exists(Path.Combine(Folder, site)))
					return Error(404, "itemNotFound", "Site not found: " + sitePath);
				return Json(200, new JObject { ["id"] = site, ["name"] = site, ["webUrl"] = "https://" + host + "/" + sitePath });
			}
			string[] parts = rest.Split('/');
			string siteId = Uri.UnescapeDataString(parts[0]);
			if (parts.Length != 2 || parts[1] != "drives" || !Directory.Exists(Path.Combine(Folder, siteId)))
				return Error(404, "itemNotFound", "Site not found: " + siteId);
			var drives = new JArray(Directory.GetDirectories(Path.Combine(Folder, siteId)).Select(Path.GetFileName).Select(library =>
				new JObject { ["id"] = DriveId(siteId, library), ["name"] = library, ["webUrl"] = WebUrl(siteId + "/" + library) }));
			return Json(200, new JObject { ["value"] = drives });
		}

		private Reply Drives(Request request, string rest)
		{
			int slash = rest.IndexOf('/');
			string driveId = slash < 0 ? rest : rest.Substring(0, slash);
			string drive = Unhex(driveId);
			string driveFolder = Path.Combine(Folder, drive);
			if (drive == null || !Directory.Exists(driveFolder))
				return Error(404, "itemNotFound", "Drive not found: " + driveId);
			rest = slash < 0 ? "" : rest.Substring(slash + 1);

			// root | root/children | root:/{path} | root:/{path}:/children | root:/{path}:/content | items/{id}[/...]
			string itemPath, action = "";
			if (rest.StartsWith("root:/"))
			{
				string[] parts = rest.Substring("root:/".Length).Split(new[] { ":/" }, StringSplitOptions.None);
				itemPath = Uri.UnescapeDataString(parts[0]).Trim('/');
				action = parts.Length > 1 ? parts[1] : "";
			}
			else if (rest.StartsWith("items/"))
			{
				string[] parts = rest.Substring("items/".Length).Split('/');
				itemPath = Unhex(Uri.UnescapeDataString(parts[0]));
				action = parts.Length > 1 ? parts[1] : "";
				if (itemPath == null)
					return Error(404, "itemNotFound", "No item with id " + parts[0]);
			}
			else
			{
				itemPath = "";
				action = rest == "root/children" ? "children" : "";
			}
			string full = Path.Combine(driveFolder, itemPath.Replace('/', Path.DirectorySeparatorChar));
			bool exists = Exists(driveFolder, itemPath);

			if (request.Method == "PUT" && action == "content")
			{
				Directory.CreateDirectory(Path.GetDirectoryName(full));
				File.WriteAllBytes(full, request.Bytes ?? new byte[0]);
				return Json(exists ? 200 : 201, Item(driveId, driveFolder, itemPath));
			}
			if (!exists)
				return Error(404, "itemNotFound", "The resource could not be found: " + itemPath);

			switch (request.Method + " " + action)
			{
				case "GET ":
					return Json(200, Item(driveId, driveFolder, itemPath));
				case "GET content":
					return new Reply { ContentType = "application/octet-stream", Bytes = File.ReadAllBytes(full) };
				case "GET children":
					// Graph pages long child lists with @odata.nextLink; here every entry comes in
					// one reply, in ordinal name order.
					return Json(200, new JObject { ["value"] = new JArray(Directory.GetFileSystemEntries(full).OrderBy(e => e, StringComparer.Ordinal)
						.Select(entry => Item(driveId, driveFolder, Join(itemPath, Path.GetFileName(entry))))) });
				case "POST children":
					return NewFolder(driveId, driveFolder, itemPath, JObject.Parse(request.Body));
				case "PATCH ":
					return Move(driveId, driveFolder, itemPath, JObject.Parse(request.Body));
				// Graph moves a deleted item to the site's recycle bin; here it is removed from
				// disk for good, a folder with all its contents.
				case "DELETE ":
					if (Directory.Exists(full))
						Directory.Delete(full, true);
					else
						File.Delete(full);
					return new Reply { Status = 204, ContentType = "text/plain" };
			}
			return Error(405, "invalidRequest", request.Method + " " + request.Path);
		}

		private Reply NewFolder(string driveId, string driveFolder, string parent, JObject item)
		{
			string name = (string)item["name"];
			string path = Join(parent, name);
			if (Exists(driveFolder, path))
			{
				if ((string)item["@microsoft.graph.conflictBehavior"] != "rename")
					return Error(409, "nameAlreadyExists", "An item with this name already exists: " + path);
				for (int i = 1; Exists(driveFolder, path); i++)
					path = Join(parent, name + " " + i);
			}
			Directory.CreateDirectory(Path.Combine(driveFolder, path));
			return Json(201, Item(driveId, driveFolder, path));
		}

		private Reply Move(string driveId, string driveFolder, string from, JObject change)
		{
			string parentId = (string)change.SelectToken("parentReference.id");
			string parent = parentId == null ? Parent(from) : Unhex(parentId);
			string to = Join(parent, (string)change["name"] ?? Path.GetFileName(from));
			if (parent == null || !Directory.Exists(Path.Combine(driveFolder, parent)))
				return Error(400, "invalidRequest", "Parent not found: " + parentId);
			string source = Path.Combine(driveFolder, from), target = Path.Combine(driveFolder, to);
			if (Directory.Exists(source))
				Directory.Move(source, target);
			else
				File.Move(source, target);
			return Json(200, Item(driveId, driveFolder, to));
		}

		private JObject Item(string driveId, string driveFolder, string path)
		{
			string full = Path.Combine(driveFolder, path);
			var info = Directory.Exists(full) ? (FileSystemInfo)new DirectoryInfo(full) : new FileInfo(full);
			var item = new JObject
			{
				["id"] = Hex(path),
				["name"] = path == "" ? "root" : info.Name,
				["webUrl"] = WebUrl(Unhex(driveId) + "/" + path),
				["createdDateTime"] = info.CreationTimeUtc,
				["lastModifiedDateTime"] = info.LastWriteTimeUtc,
				["parentReference"] = new JObject
				{
					["driveId"] = driveId,
					["id"] = Hex(Parent(path)),
					["path"] = "/drives/" + driveId + "/root:" + (Parent(path) == "" ? "" : "/" + Parent(path))
				}
			};
			if (info is DirectoryInfo directory)
			{
				item["size"] = directory.GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
				item["folder"] = new JObject { ["childCount"] = directory.GetFileSystemInfos().Length };
			}
			else
			{
				item["size"] = ((FileInfo)info).Length;
				// Graph's file facet carries mimeType and hashes; this one is empty, and eTag,
				// cTag and createdBy are not given either.
				item["file"] = new JObject();
			}
			return item;
		}

		private string WebUrl(string path) => _serverUrl + "/sites/" + string.Join("/", path.TrimEnd('/').Split('/').Select(Uri.EscapeDataString));

		private static bool Exists(string driveFolder, string path) => Directory.Exists(Path.Combine(driveFolder, path)) || File.Exists(Path.Combine(driveFolder, path));

		private static string Join(string parent, string name) => parent == "" ? name : parent + "/" + name;

		private static string Parent(string path) => path.Contains("/") ? path.Substring(0, path.LastIndexOf('/')) : "";

		/// <summary>
		/// Ids encode the path, so unlike Graph, where an item keeps its id, a rename or move gives
		/// the item a new id and its old id stops resolving.
		/// </summary>
		private static string Hex(string text) => "x" + string.Concat(Encoding.UTF8.GetBytes(text).Select(b => b.ToString("x2")));

		private static string Unhex(string id)
		{
			if (id == null || !id.StartsWith("x") || id.Length % 2 != 1)
				return null;
			try
			{
				return Encoding.UTF8.GetString(Enumerable.Range(0, id.Length / 2).Select(i => Convert.ToByte(id.Substring(1 + 2 * i, 2), 16)).ToArray());
			}
			catch (FormatException)
			{
				return null;
			}
		}

		private static Reply Json(int status, JToken body) => new Reply { Status = status, ContentType = "application/json", Body = body.ToString() };

		internal static Reply Error(int status, string code, string message) =>
			Json(status, new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message } });
	}
}
