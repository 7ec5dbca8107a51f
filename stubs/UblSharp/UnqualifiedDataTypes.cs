// Stand-in for UblSharp (not served): the UBL 2.1 unqualified data types (the cbc element values:
// text content plus attributes) that SolneTec ExportInvoicesToEConnect fills, written from that caller.
// Plain strings, dates and numbers convert to them, a null string to no element.
using System;
using System.Xml.Serialization;

namespace UblSharp.UnqualifiedDataTypes
{
	[XmlType(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:UnqualifiedDataTypes-2")]
	public class AmountType : CoreComponentTypes.AmountType
	{
	}

	/// <summary>
	/// UBL 2.1's identifier and code types also carry attributes such as schemeName,
	/// schemeVersionID, listVersionID and listURI; only the two on each class exist here, so the
	/// rest cannot be written.
	/// </summary>
	public class IdentifierType
	{
		[XmlAttribute] public string schemeID { get; set; }
		[XmlAttribute] public string schemeAgencyID { get; set; }
		[XmlText] public string Value { get; set; }

		public static implicit operator IdentifierType(string value)
		{
			return value == null ? null : new IdentifierType { Value = value };
		}
	}

	public class CodeType
	{
		[XmlAttribute] public string listID { get; set; }
		[XmlAttribute] public string listAgencyID { get; set; }
		[XmlText] public string Value { get; set; }
	}

	public class TextType
	{
		[XmlText] public string Value { get; set; }

		public static implicit operator TextType(string value)
		{
			return value == null ? null : new TextType { Value = value };
		}
	}

	public class NameType
	{
		[XmlText] public string Value { get; set; }

		public static implicit operator NameType(string value)
		{
			return value == null ? null : new NameType { Value = value };
		}
	}

	public class DateType
	{
		[XmlText(DataType = "date")] public DateTime Value { get; set; }

		public static implicit operator DateType(DateTime value)
		{
			return new DateType { Value = value };
		}
	}

	public class PercentType
	{
		[XmlText] public decimal Value { get; set; }

		public static implicit operator PercentType(decimal value)
		{
			return new PercentType { Value = value };
		}
	}

	public class QuantityType
	{
		[XmlAttribute] public string unitCode { get; set; }
		[XmlText] public decimal Value { get; set; }
	}

	public class BinaryObjectType
	{
		[XmlAttribute] public string format { get; set; }
		[XmlAttribute] public string mimeCode { get; set; }
		[XmlAttribute] public string filename { get; set; }
		[XmlText(DataType = "base64Binary")] public byte[] Value { get; set; }
	}
}
