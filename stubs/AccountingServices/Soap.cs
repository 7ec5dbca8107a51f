// SOAP 1.1 envelopes for the stand-ins of the SOAP services (Twinfield ProcessXml, Yuki, e-Connect): reads the
// header and body a client sends, and wraps an answer or a fault.
using System.Linq;
using System.Xml.Linq;

namespace AccountingServices
{
	internal static class Soap
	{
		private static readonly XNamespace Envelope = "http://schemas.xmlsoap.org/soap/envelope/";

		/// <summary>The first element in the body: the operation the client calls.</summary>
		public static XElement Body(string envelope)
		{
			return XDocument.Parse(envelope).Root.Element(Envelope + "Body").Elements().First();
		}

		public static XElement Header(string envelope, XName name)
		{
			return XDocument.Parse(envelope).Root.Element(Envelope + "Header")?.Element(name);
		}

		public static Reply Answer(XElement content)
		{
			return new Reply { Body = new XDocument(new XElement(Envelope + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Envelope.NamespaceName), new XElement(Envelope + "Body", content))).ToString(SaveOptions.DisableFormatting) };
		}

		public static Reply Fault(string message)
		{
			Reply reply = Answer(new XElement(Envelope + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", message)));
			reply.Status = 500;
			return reply;
		}
	}
}
