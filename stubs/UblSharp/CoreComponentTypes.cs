// Stand-in for UblSharp (not served): the core component type that UBL's unqualified AmountType
// is based on (a decimal with its currency), written from SolneTec ExportInvoicesToEConnect.
using System.Xml.Serialization;

namespace UblSharp.CoreComponentTypes
{
	[XmlType(Namespace = "urn:un:unece:uncefact:data:specification:CoreComponentTypeSchemaModule:2")]
	public class AmountType
	{
		[XmlAttribute] public string currencyID { get; set; }
		[XmlText] public decimal Value { get; set; }
	}
}
