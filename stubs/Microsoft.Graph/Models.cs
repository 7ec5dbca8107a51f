// Stand-in for Microsoft.Graph 4.x (its Core 2.x isn't served): the resources that SolneTec's
// SharePoint code reads and writes (site, drive, drive item), as Graph's JSON (camelCase names;
// AdditionalData holds the other properties, such as "@microsoft.graph.conflictBehavior").
using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;

namespace Microsoft.Graph
{
	public class Site
	{
		[JsonProperty("id")] public string Id { get; set; }
	}

	public class Drive
	{
		[JsonProperty("id")] public string Id { get; set; }
		[JsonProperty("name")] public string Name { get; set; }
		[JsonProperty("webUrl")] public string WebUrl { get; set; }
	}

	public class DriveItem
	{
		[JsonProperty("id")] public string Id { get; set; }
		[JsonProperty("name")] public string Name { get; set; }
		[JsonProperty("webUrl")] public string WebUrl { get; set; }
		[JsonProperty("size")] public long? Size { get; set; }
		[JsonProperty("createdDateTime")] public DateTimeOffset? CreatedDateTime { get; set; }
		[JsonProperty("lastModifiedDateTime")] public DateTimeOffset? LastModifiedDateTime { get; set; }
		[JsonProperty("parentReference")] public ItemReference ParentReference { get; set; }
		[JsonProperty("folder")] public Folder Folder { get; set; }
		[JsonProperty("file")] public File File { get; set; }
		[JsonExtensionData] public IDictionary<string, object> AdditionalData { get; set; }
	}

	public class ItemReference
	{
		[JsonProperty("id")] public string Id { get; set; }
		[JsonProperty("driveId")] public string DriveId { get; set; }
		[JsonProperty("path")] public string Path { get; set; }
	}

	/// <summary>Set on a drive item that is a folder.</summary>
	public class Folder
	{
		[JsonProperty("childCount")] public int? ChildCount { get; set; }
	}

	/// <summary>Set on a drive item that is a file.</summary>
	public class File
	{
	}

	/// <summary>An error answer from Graph: its HTTP status and its error code and message.</summary>
	public class ServiceException : Exception
	{
		public ServiceException(HttpStatusCode statusCode, string message)
			: base(message)
		{
			StatusCode = statusCode;
		}

		public HttpStatusCode StatusCode { get; }
	}
}
