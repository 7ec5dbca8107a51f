/*
 * Builds the read request for the browse definition of one office and code, as a read element
 * holding the type browse, the office and the code.
 */
using System.Xml;

namespace SolneTec.Modules.Twinfield.Services.Browse.Query
{
	internal class ReadBrowseDefinitionCommand
	{
		public string Office { get; set; }
		public string Code { get; set; }

		internal XmlDocument ToXml()
		{
			var document = new XmlDocument();

			var readElement = document.AppendNewElement("read");
			readElement.AppendNewElement("type").InnerText = "browse";
			readElement.AppendNewElement("office").InnerText = Office;
			readElement.AppendNewElement("code").InnerText = Code;

			return document;
		}
	}
}
