/*
 * Processes a Twinfield XML request sent with a session header, as a string, an XML node or
 * compressed bytes, each returning the same form.
 */
using System.Xml;
using SolneTec.TwinfieldProcessXmlService;

namespace SolneTec.Modules.Twinfield.Services
{
	public interface IProcessXmlSoapClient
	{
		string ProcessXmlString(Header Header, string xmlRequest);
		XmlNode ProcessXmlDocument(Header Header, XmlNode xmlRequest);
		byte[] ProcessXmlCompressed(Header Header, byte[] xmlRequest);
	}
}
