// Stand-in web server for SolneTec's online modules: the HttpListener of stubs/AccountingServices (StandInServer, with the
// accounting links and the token hub) on 127.0.0.1 at a free port, that also hands the requests under /graph,
// /microsoft, /tiq, /split and /mollie to the stand-ins of SharePoint (Graph), Microsoft's sign-in, TIQ Time,
// Split-Online and Mollie. The program's settings point at the addresses below.
using AccountingServices;

namespace WebServices
{
	public class WebServicesServer : StandInServer
	{
		public MicrosoftLoginStandIn MicrosoftLogin { get; }
		public GraphStandIn Graph { get; }
		public TiqTimeStandIn TiqTime { get; } = new TiqTimeStandIn();
		public SplitOnlineStandIn SplitOnline { get; }
		public MollieStandIn Mollie { get; }

		/// <param name="sharepointFolder">The folder that holds the SharePoint sites and their libraries.</param>
		public WebServicesServer(int port, string sharepointFolder)
			: base(port)
		{
			MicrosoftLogin = new MicrosoftLoginStandIn(TokenHub);
			Graph = new GraphStandIn(Url, sharepointFolder, MicrosoftLogin);
			SplitOnline = new SplitOnlineStandIn(Url);
			Mollie = new MollieStandIn(Url);
		}

		public string GraphUrl => Url + GraphStandIn.Prefix;
		public string MicrosoftLoginUrl => Url + MicrosoftLoginStandIn.Prefix;
		public string TiqTimeUrl => Url + TiqTimeStandIn.Prefix;
		public string SplitOnlineUrl => Url + SplitOnlineStandIn.Prefix;
		public string MollieUrl => Url + MollieStandIn.Prefix + "/v2/";

		protected override Reply Route(Request request)
		{
			string path = request.Path.ToLowerInvariant();
			if (path.StartsWith(GraphStandIn.Prefix + "/"))
				return Graph.Handle(request);
			if (path.StartsWith(MicrosoftLoginStandIn.Prefix + "/"))
				return MicrosoftLogin.Handle(request);
			if (path.StartsWith(TiqTimeStandIn.Prefix + "/"))
				return TiqTime.Handle(request);
			if (path.StartsWith(SplitOnlineStandIn.Prefix + "/"))
				return SplitOnline.Handle(request);
			if (path.StartsWith(MollieStandIn.Prefix + "/"))
				return Mollie.Handle(request);
			return base.Route(request);
		}
	}
}
