/*
 * Reads a browse definition from XML: the office, code and name texts, plus the column list that
 * QueryColumnList.FromXml parses from the columns child.
 */
using System.Xml;

namespace SolneTec.Modules.Twinfield.Services.Browse.Query
{
	public class BrowseDefinition
	{
		internal static BrowseDefinition FromXml(XmlElement element)
		{
			return new BrowseDefinition
			{
				Office = element.SelectInnerText("office"),
				Code = element.SelectInnerText("code"),
				Name = element.SelectInnerText("name"),
				QueryColumns = QueryColumnList.FromXml(element.SelectSingleElement("columns")),
			};
		}

		public string Office { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }

		public QueryColumnList QueryColumns { get; set; }

		internal XmlDocument ToXml()
		{
			var document = new XmlDocument();

			return document;
		}
	}
}
