/*
 * Sends an XML document to the process-XML SOAP service and returns the response element. Each
 * call builds a new client from the factory and a header from the session. A response that fails
 * IsSuccess is thrown as ProcessXmlException, whose Message is built from the response's messages.
 */
using System.Linq;
using System.Xml;

namespace SolneTec.Modules.Twinfield.Services
{
	public class ProcessXmlService
	{
		private readonly Session _session;
		private readonly ClientFactory _clientFactory;

		/// <summary>
		/// When no factory is passed, one is made from the session's ClusterUrl, so clients use
		/// that cluster's endpoints.
		/// </summary>
		public ProcessXmlService(Session session)
			: this(session, new ClientFactory(session.ClusterUrl))
		{
		}

		public ProcessXmlService(Session session, ClientFactory clientFactory)
		{
			_session = session;
			_clientFactory = clientFactory;
		}

		public bool Compressed { get; set; }

		public XmlElement Process(XmlDocument input)
		{
			var client = _clientFactory.CreateProcessXmlClient();
			var header = _session.CreateSoapHeader();

			var output = Process(client, header, input);

			if (!output.IsSuccess())
				throw new ProcessXmlException(output);

			return output;
		}

		private XmlElement Process(IProcessXmlSoapClient client, TwinfieldProcessXmlService.Header header, XmlDocument input)
		{
			// A response that is not an element becomes null here.
			return client.ProcessXmlDocument(header, input) as XmlElement;
		}
	}

	internal class ProcessXmlException : System.Exception
	{
		private readonly XmlElement element;

		public ProcessXmlException(XmlElement element)
		{
			this.element = element;
		}
		public ProcessXmlException(XmlDocument document)
		{
			if (document != null)
			{
				this.element = document.DocumentElement;
			}
		}

		public override string Message
		{
			get
			{
				if (element == null)
				{
					return "Process XML didn't return any XML.";
				}

				var messages = element.GetMessages();

				if (!messages.Any())
				{
					return "Process XML returned XML that contains an unknown error.";
				}

				return string.Join(" ", messages.ToArray());
			}
		}
	}
}
