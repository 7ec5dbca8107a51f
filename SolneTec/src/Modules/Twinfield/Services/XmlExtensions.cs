using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace SolneTec.Modules.Twinfield.Services
{
	/// <summary>
	/// Helpers for the XML that Twinfield's ProcessXml service takes and returns: every element of a
	/// response carries result="1" on success, and messages in msg attributes.
	/// </summary>
	internal static class XmlExtensions
	{
		public static XmlElement AppendNewElement(this XmlDocument document, string name)
		{
			return (XmlElement)document.AppendChild(document.CreateElement(name));
		}

		public static XmlElement AppendNewElement(this XmlElement parent, string name)
		{
			return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
		}

		/// <summary>
		/// Null when no node matches.
		/// </summary>
		public static string SelectInnerText(this XmlElement element, string xpath)
		{
			return element.SelectSingleNode(xpath)?.InnerText;
		}

		public static XmlElement SelectSingleElement(this XmlElement element, string xpath)
		{
			return element.SelectSingleNode(xpath) as XmlElement;
		}

		public static bool IsSuccess(this XmlElement element)
		{
			return element != null && element.GetAttribute("result") == "1";
		}

		/// <summary>
		/// The msg attributes of the element and all elements below it, in document order.
		/// </summary>
		public static IEnumerable<string> GetMessages(this XmlElement element)
		{
			return element.SelectNodes("descendant-or-self::*[@msg]").Cast<XmlElement>().Select(e => e.GetAttribute("msg"));
		}

		public static XElement ToXElement(this XmlNode node)
		{
			return XElement.Parse(node.OuterXml);
		}
	}
}
