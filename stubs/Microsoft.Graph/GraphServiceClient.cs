// Stand-in for Microsoft.Graph 4.x (its Core 2.x isn't served): the client, its authentication
// provider and the request builders that SolneTec's SharePoint code calls (sites, their drives, drive
// items by id or by path, children, content), written from those callers. Each request is sent with
// HttpClient to the base address given to the client (Graph's own address by default), after the
// authentication provider has set its header; an error answer becomes a ServiceException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.Graph
{
	public interface IAuthenticationProvider
	{
		Task AuthenticateRequestAsync(HttpRequestMessage request);
	}

	public class DelegateAuthenticationProvider : IAuthenticationProvider
	{
		private readonly Func<HttpRequestMessage, Task> _authenticateRequest;

		public DelegateAuthenticationProvider(Func<HttpRequestMessage, Task> authenticateRequest)
		{
			_authenticateRequest = authenticateRequest;
		}

		public Task AuthenticateRequestAsync(HttpRequestMessage request)
		{
			return _authenticateRequest(request);
		}
	}

	public class GraphServiceClient
	{
		public const string DefaultBaseUrl = "https://graph.microsoft.com/v1.0";

		private static readonly HttpClient HttpClient = new HttpClient();

		public GraphServiceClient(IAuthenticationProvider authenticationProvider)
			: this(DefaultBaseUrl, authenticationProvider)
		{
		}

		public GraphServiceClient(string baseUrl, IAuthenticationProvider authenticationProvider)
		{
			BaseUrl = baseUrl.TrimEnd('/');
			AuthenticationProvider = authenticationProvider;
		}

		private string BaseUrl { get; }
		private IAuthenticationProvider AuthenticationProvider { get; }

		public GraphServiceSitesCollectionRequestBuilder Sites
		{
			get { return new GraphServiceSitesCollectionRequestBuilder(new RequestUrl(this, BaseUrl + "/sites")); }
		}

		public GraphServiceDrivesCollectionRequestBuilder Drives
		{
			get { return new GraphServiceDrivesCollectionRequestBuilder(new RequestUrl(this, BaseUrl + "/drives")); }
		}

		internal async Task<HttpResponseMessage> SendAsync(HttpMethod method, string url, HttpContent content)
		{
			HttpRequestMessage request = new HttpRequestMessage(method, url) { Content = content };
			if (AuthenticationProvider != null)
			{
				await AuthenticationProvider.AuthenticateRequestAsync(request).ConfigureAwait(false);
			}
			// Each request is sent once, with no retry. The SDK's default pipeline retries
			// throttled or unavailable answers (429, 503, 504) after their Retry-After wait. Here
			// such an answer is thrown as a ServiceException at once.
			HttpResponseMessage response = await HttpClient.SendAsync(request).ConfigureAwait(false);
			if (!response.IsSuccessStatusCode)
			{
				string body = response.Content == null ? "" : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				// Graph's error code and message are only folded into the exception's text. The
				// SDK's ServiceException also carries them as a separate Error object, which this
				// one lacks.
				throw new ServiceException(response.StatusCode, ErrorMessage(response, body));
			}
			return response;
		}

		internal Task<T> SendJsonAsync<T>(HttpMethod method, string url, object body)
		{
			HttpContent content = body == null ? null
				: new StringContent(JsonConvert.SerializeObject(body, JsonSettings), Encoding.UTF8, "application/json");
			return SendForJsonAsync<T>(method, url, content);
		}

		/// <summary>Sends the content and reads the JSON answer.</summary>
		internal async Task<T> SendForJsonAsync<T>(HttpMethod method, string url, HttpContent content)
		{
			using (HttpResponseMessage response = await SendAsync(method, url, content).ConfigureAwait(false))
			{
				string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				return string.IsNullOrWhiteSpace(json) ? default(T) : JsonConvert.DeserializeObject<T>(json, JsonSettings);
			}
		}

		internal static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
		{
			NullValueHandling = NullValueHandling.Ignore,
			DateParseHandling = DateParseHandling.DateTimeOffset
		};

		/// <summary>"code: message" from Graph's error body, else the HTTP status.</summary>
		private static string ErrorMessage(HttpResponseMessage response, string body)
		{
			try
			{
				JToken error = JObject.Parse(body)["error"];
				if (error != null)
				{
					return error.Value<string>("code") + ": " + error.Value<string>("message");
				}
			}
			catch (JsonException)
			{
			}
			return (int)response.StatusCode + " " + response.ReasonPhrase;
		}
	}

	/// <summary>A resource's address. Below an item addressed by path ("root:/a/b") the next
	/// segment follows a colon ("root:/a/b:/children"), as Graph wants.</summary>
	internal class RequestUrl
	{
		public RequestUrl(GraphServiceClient client, string url, bool pathAddressed = false)
		{
			Client = client;
			Url = url;
			PathAddressed = pathAddressed;
		}

		public GraphServiceClient Client { get; }
		public string Url { get; }
		public bool PathAddressed { get; }

		public RequestUrl Append(string segment)
		{
			return new RequestUrl(Client, Url + (PathAddressed ? ":/" : "/") + segment);
		}

		public RequestUrl AppendId(string id)
		{
			return Append(Uri.EscapeDataString(id));
		}

		/// <summary>Addresses a resource by its path below this one ("segment:/a/b").</summary>
		public RequestUrl AppendPath(string segment, string path)
		{
			string escaped = string.Join("/", path.Trim('/').Split('/').Select(Uri.EscapeDataString));
			return new RequestUrl(Client, Append(segment).Url + ":/" + escaped, true);
		}
	}

	public class GraphServiceSitesCollectionRequestBuilder
	{
		private readonly RequestUrl _url;

		internal GraphServiceSitesCollectionRequestBuilder(RequestUrl url)
		{
			_url = url;
		}

		public SiteRequestBuilder this[string id]
		{
			get { return new SiteRequestBuilder(_url.AppendId(id)); }
		}

		/// <summary>The site at a server-relative path on a host: sites/{hostname}:/{path}.</summary>
		public SiteRequestBuilder GetByPath(string path, string hostname)
		{
			return new SiteRequestBuilder(_url.AppendPath(Uri.EscapeDataString(hostname), path));
		}
	}

	public class SiteRequestBuilder
	{
		private readonly RequestUrl _url;

		internal SiteRequestBuilder(RequestUrl url)
		{
			_url = url;
		}

		public SiteDrivesCollectionRequestBuilder Drives
		{
			get { return new SiteDrivesCollectionRequestBuilder(_url.Append("drives")); }
		}

		/// <summary>
		/// Request takes no query options here. The SDK's request builders also accept options and
		/// offer Select or Expand on the request, so none of those can be added to the URL in this
		/// stub.
		/// </summary>
		public SiteRequest Request()
		{
			return new SiteRequest(_url);
		}
	}

	public class SiteRequest
	{
		private readonly RequestUrl _url;

		internal SiteRequest(RequestUrl url)
		{
			_url = url;
		}

		public Task<Site> GetAsync()
		{
			return _url.Client.SendJsonAsync<Site>(HttpMethod.Get, _url.Url, null);
		}
	}

	public class SiteDrivesCollectionRequestBuilder
	{
		private readonly RequestUrl _url;

		internal SiteDrivesCollectionRequestBuilder(RequestUrl url)
		{
			_url = url;
		}

		public SiteDrivesCollectionRequest Request()
		{
			return new SiteDrivesCollectionRequest(_url);
		}
	}

	public class SiteDrivesCollectionRequest
	{
		private readonly RequestUrl _url;

		internal SiteDrivesCollectionRequest(RequestUrl url)
		{
			_url = url;
		}

		public async Task<ISiteDrivesCollectionPage> GetAsync()
		{
			CollectionResponse<Drive> response = await _url.Client.SendJsonAsync<CollectionResponse<Drive>>(HttpMethod.Get, _url.Url, null).ConfigureAwait(false);
			SiteDrivesCollectionPage page = new SiteDrivesCollectionPage(response.Value);
			if (!string.IsNullOrEmpty(response.NextLink))
			{
				page.NextPageRequest = new SiteDrivesCollectionRequest(new RequestUrl(_url.Client, response.NextLink));
			}
			return page;
		}
	}

	public class GraphServiceDrivesCollectionRequestBuilder
	{
		private readonly RequestUrl _url;

		internal GraphServiceDrivesCollectionRequestBuilder(RequestUrl url)
		{
			_url = url;
		}

		public DriveRequestBuilder this[string id]
		{
			get { return new DriveRequestBuilder(_url.AppendId(id)); }
		}
	}

	public class DriveRequestBuilder
	{
		private readonly RequestUrl _url;

		internal DriveRequestBuilder(RequestUrl url)
		{
			_url = url;
		}

		public DriveItemRequestBuilder Root
		{
			get { return new DriveItemRequestBuilder(_url.Append("root")); }
		}

		public DriveItemsCollectionRequestBuilder Items
		{
			get { return new DriveItemsCollectionRequestBuilder(_url.Append("items")); }
		}
	}

	public class DriveItemsCollectionRequestBuilder
	{
		private readonly RequestUrl _url;

		internal DriveItemsCollectionRequestBuilder(RequestUrl url)
		{
			_url = url;
		}

		public DriveItemRequestBuilder this[string id]
		{
			get { return new DriveItemRequestBuilder(_url.AppendId(id)); }
		}
	}

	public class DriveItemRequestBuilder
	{
		private readonly RequestUrl _url;

		internal DriveItemRequestBuilder(RequestUrl url)
		{
			_url = url;
		}

		/// <summary>The item at a path below this one, e.g. Root.ItemWithPath("Cases/2023").</summary>
		public DriveItemRequestBuilder ItemWithPath(string path)
		{
			if (_url.PathAddressed)
			{
				// Here a path below an item that is itself path-addressed throws. The SDK's
				// ItemWithPath has no such check and builds the URL all the same.
				throw new NotSupportedException("ItemWithPath below an item that is itself addressed by path.");
			}
			string url = _url.Url;
			int slash = url.LastIndexOf('/');
			return new DriveItemRequestBuilder(new RequestUrl(_url.Client, url.Substring(0, slash), false).AppendPath(url.Substring(slash + 1), path));
		}

		public DriveItemChildrenCollectionRequestBuilder Children
		{
			get { return new DriveItemChildrenCollectionRequestBuilder(_url.Append("children")); }
		}

		public DriveItemContentRequestBuilder Content
		{
			get { return new DriveItemContentRequestBuilder(_url.Append("content")); }
		}

		public DriveItemRequest Request()
		{
			return new DriveItemRequest(_url);
		}
	}

	public class DriveItemRequest
	{
		private readonly RequestUrl _url;

		internal DriveItemRequest(RequestUrl url)
		{
			_url = url;
		}

		public Task<DriveItem> GetAsync()
		{
			return _url.Client.SendJsonAsync<DriveItem>(HttpMethod.Get, _url.Url, null);
		}

		/// <summary>PATCH: changes the properties set in the item, e.g. a new parent and name (a move).</summary>
		public Task<DriveItem> UpdateAsync(DriveItem driveItem)
		{
			return _url.Client.SendJsonAsync<DriveItem>(new HttpMethod("PATCH"), _url.Url, driveItem);
		}

		public async Task DeleteAsync()
		{
			(await _url.Client.SendAsync(HttpMethod.Delete, _url.Url, null).ConfigureAwait(false)).Dispose();
		}
	}

	public class DriveItemChildrenCollectionRequestBuilder
	{
		private readonly RequestUrl _url;

		internal DriveItemChildrenCollectionRequestBuilder(RequestUrl url)
		{
			_url = url;
		}

		public DriveItemChildrenCollectionRequest Request()
		{
			return new DriveItemChildrenCollectionRequest(_url);
		}
	}

	public class DriveItemChildrenCollectionRequest
	{
		private readonly RequestUrl _url;

		internal DriveItemChildrenCollectionRequest(RequestUrl url)
		{
			_url = url;
		}

		public async Task<IDriveItemChildrenCollectionPage> GetAsync()
		{
			CollectionResponse<DriveItem> response = await _url.Client.SendJsonAsync<CollectionResponse<DriveItem>>(HttpMethod.Get, _url.Url, null).ConfigureAwait(false);
			DriveItemChildrenCollectionPage page = new DriveItemChildrenCollectionPage(response.Value);
			if (!string.IsNullOrEmpty(response.NextLink))
			{
				page.NextPageRequest = new DriveItemChildrenCollectionRequest(new RequestUrl(_url.Client, response.NextLink));
			}
			return page;
		}

		/// <summary>POST: makes a new child, e.g. a folder.</summary>
		public Task<DriveItem> AddAsync(DriveItem driveItem)
		{
			return _url.Client.SendJsonAsync<DriveItem>(HttpMethod.Post, _url.Url, driveItem);
		}
	}

	public class DriveItemContentRequestBuilder
	{
		private readonly RequestUrl _url;

		internal DriveItemContentRequestBuilder(RequestUrl url)
		{
			_url = url;
		}

		public DriveItemContentRequest Request()
		{
			return new DriveItemContentRequest(_url);
		}
	}

	public class DriveItemContentRequest
	{
		private readonly RequestUrl _url;

		internal DriveItemContentRequest(RequestUrl url)
		{
			_url = url;
		}

		/// <summary>PUT: writes the stream as the file's content, making the file if needed.</summary>
		public Task<T> PutAsync<T>(Stream content)
		{
			StreamContent body = new StreamContent(content);
			body.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
			return _url.Client.SendForJsonAsync<T>(HttpMethod.Put, _url.Url, body);
		}

		/// <summary>The file's content (Graph's download redirect is followed).</summary>
		public async Task<Stream> GetAsync()
		{
			using (HttpResponseMessage response = await _url.Client.SendAsync(HttpMethod.Get, _url.Url, null).ConfigureAwait(false))
			{
				// The whole body is read into memory before a stream is handed back, unlike the
				// SDK, which returns the response's own content stream. A large file here costs
				// its full size in memory.
				MemoryStream stream = new MemoryStream(await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
				return stream;
			}
		}
	}

	internal class CollectionResponse<T>
	{
		[JsonProperty("value")] public List<T> Value { get; set; } = new List<T>();
		[JsonProperty("@odata.nextLink")] public string NextLink { get; set; }
	}

	public interface ISiteDrivesCollectionPage : IList<Drive>
	{
		SiteDrivesCollectionRequest NextPageRequest { get; }
	}

	public interface IDriveItemChildrenCollectionPage : IList<DriveItem>
	{
		DriveItemChildrenCollectionRequest NextPageRequest { get; }
	}

	internal class SiteDrivesCollectionPage : List<Drive>, ISiteDrivesCollectionPage
	{
		public SiteDrivesCollectionPage(IEnumerable<Drive> items) : base(items ?? Enumerable.Empty<Drive>()) { }
		public SiteDrivesCollectionRequest NextPageRequest { get; set; }
	}

	internal class DriveItemChildrenCollectionPage : List<DriveItem>, IDriveItemChildrenCollectionPage
	{
		public DriveItemChildrenCollectionPage(IEnumerable<DriveItem> items) : base(items ?? Enumerable.Empty<DriveItem>()) { }
		public DriveItemChildrenCollectionRequest NextPageRequest { get; set; }
	}
}
