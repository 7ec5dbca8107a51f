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
		private const string ProcessXmlServicePath = "/webservices/processxml.asmx";

		private string _baseUrl;

		public ClientFactory(string baseUrl)
		{
			_baseUrl = baseUrl;
		}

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
