// Stand-in web server for the online accounting links: one HttpListener on 127.0.0.1 at a free port that hands
// each request to the stand-in of the service whose path it names. Not the services themselves: plain stand-ins
// that keep what the code sends and answer with what they hold.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AccountingServices
{
	/// <summary>The answer of a stand-in to one request.</summary>
	public class Reply
	{
		public int Status = 200;
		public string ContentType = "text/xml; charset=utf-8";
		public string Body = "";
		/// <summary>A binary answer, sent instead of Body when set.</summary>
		public byte[] Bytes;
		public string Location;
	}

	/// <summary>One request as the stand-ins read it.</summary>
	public class Request
	{
		public string Method;
		public string Path;
		public NameValueCollection Query;
		public NameValueCollection Headers;
		public string Body;
		/// <summary>The raw body (Body is its text).</summary>
		public byte[] Bytes;

		/// <summary>The fields of a form post (application/x-www-form-urlencoded).</summary>
		public NameValueCollection Form
		{
			get
			{
				var form = new NameValueCollection();
				foreach (string pair in (Body ?? "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] parts = pair.Split(new[] { '=' }, 2);
					form.Add(Uri.UnescapeDataString(parts[0].Replace('+', ' ')), parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : "");
				}
				return form;
			}
		}
	}

	public class StandInServer : IDisposable
	{
		private readonly HttpListener _listener = new HttpListener();

		public string Url { get; }
		public TwinfieldStandIn Twinfield { get; }
		public YukiStandIn Yuki { get; } = new YukiStandIn();
		public EConnectStandIn EConnect { get; } = new EConnectStandIn();
		public ExactOnlineStandIn ExactOnline { get; } = new ExactOnlineStandIn();
		public TokenHubStandIn TokenHub { get; } = new TokenHubStandIn();

		/// <summary>A port of 127.0.0.1 that nothing listens on now.</summary>
		public static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public StandInServer(int port)
		{
			Url = "http://127.0.0.1:" + port;
			Twinfield = new TwinfieldStandIn(Url, TokenHub);
			_listener.Prefixes.Add(Url + "/");
			_listener.Start();
			new Thread(Listen) { IsBackground = true }.Start();
		}

		private void Listen()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try { context = _listener.GetContext(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Answer(context));
			}
		}

		private void Answer(HttpListenerContext context)
		{
			Reply reply;
			try
			{
				var raw = new MemoryStream();
				context.Request.InputStream.CopyTo(raw);
				byte[] body = raw.ToArray();
				var request = new Request
				{
					Bytes = body,
					Method = context.Request.HttpMethod,
					Path = context.Request.Url.AbsolutePath,
					Query = context.Request.QueryString,
					Headers = context.Request.Headers,
					Body = (context.Request.ContentEncoding ?? Encoding.UTF8).GetString(body)
				};
				reply = Route(request);
			}
			catch (Exception e)
			{
				reply = Soap.Fault(e.Message);
			}
			byte[] bytes = reply.Bytes ?? Encoding.UTF8.GetBytes(reply.Body ?? "");
			context.Response.StatusCode = reply.Status;
			context.Response.ContentType = reply.ContentType;
			if (reply.Location != null)
				context.Response.RedirectLocation = reply.Location;
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		protected virtual Reply Route(Request request)
		{
			string path = request.Path.ToLowerInvariant();
			if (path.StartsWith("/webservices/processxml.asmx") || path.StartsWith("/auth/"))
				return Twinfield.Handle(request);
			if (path.StartsWith("/yuki/"))
				return Yuki.Handle(request);
			if (path.StartsWith("/econnect"))
				return EConnect.Handle(request);
			if (path.StartsWith("/api/oauth2/") || path.StartsWith("/docs/") || path.StartsWith("/api/v1/"))
				return ExactOnline.Handle(request);
			if (path.EndsWith("/get/tokens"))
				return TokenHub.Handle(request);
			return new Reply { Status = 404, ContentType = "text/plain", Body = "No stand-in at " + request.Path };
		}

		public void Dispose()
		{
			_listener.Close();
		}
	}
}
