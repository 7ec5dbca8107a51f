using System;
using System.ServiceModel;

namespace SolneTec.Modules.Twinfield.Services
{
	/// <summary>
	/// Builds SOAP clients whose endpoints are the base URL plus a fixed service path. The base URL
	/// should carry no trailing slash.
	/// </summary>
	public class ClientFactory
	{
		private const string SessionServicePath = "/webservices/session.asmx";
		private const string FinderServicePath = "/webservices/finder.asmx";
		private const string ProcessXmlServicePath = "/webservices/processxml.asmx";

		private string _baseUrl;

		public ClientFactory(string baseUrl)
		{
			_baseUrl = baseUrl;
		}

#if TWINFIELD_SESSION_AND_FINDER_PROXIES
		// The session and finder proxies are not in the sources; nothing calls these.
		public TwinfieldLoginSessionService.SessionSoapClient CreateLoginSessionClient()
		{
			var url = _baseUrl + SessionServicePath;
			return new TwinfieldLoginSessionService.SessionSoapClient(GetBinding(), new EndpointAddress(url));
		}

		/// <summary>
		/// Uses the same session endpoint as the login client but the other generated proxy type.
		/// </summary>
		public TwinfieldSessionService.SessionSoapClient CreateSessionClient()
		{
			var url = _baseUrl + SessionServicePath;
			return new TwinfieldSessionService.SessionSoapClient(GetBinding(), new EndpointAddress(url));
		}

		public TwinfieldFinderService.FinderSoapClient CreateFinderClient()
		{
			var url = _baseUrl + FinderServicePath;
			return new TwinfieldFinderService.FinderSoapClient(GetBinding(), new EndpointAddress(url));
		}
#endif

		public TwinfieldProcessXmlService.ProcessXmlSoapClient CreateProcessXmlClient()
		{
			var url = _baseUrl + ProcessXmlServicePath;
			return new TwinfieldProcessXmlService.ProcessXmlSoapClient(GetBinding(), new EndpointAddress(url));
		}

		private BasicHttpBinding GetBinding()
		{
			// Only a base URL starting with "https" gets transport security; any other scheme is
			// sent without it.
			var binding = new BasicHttpBinding(_baseUrl.StartsWith("https") ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);

			// The WCF default of 65536 bytes is too small for large browse and XML responses, so
			// this allows about 20 MB.
			binding.MaxReceivedMessageSize = 20000000;
			// Long-running requests are allowed up to 15 minutes before the send times out.
			binding.SendTimeout = new TimeSpan(0, 15, 0);

			return binding;
		}
	}
}
