// Stand-in for UblSharp (not served): the UBL 2.1 Invoice document as XmlSerializer classes, with
// only the elements that SolneTec ExportInvoicesToEConnect sets, written from that caller. Elements come
// in the order of the UBL 2.1 Invoice schema; null elements and lists are left out.
using System.Collections.Generic;
using System.Xml.Serialization;
using UblSharp.CommonAggregateComponents;
using UblSharp.UnqualifiedDataTypes;

namespace UblSharp
{
	internal static class UblNamespaces
	{
		public const string Invoice = "urn:oasis:names:specification:ubl:schema:xsd:Invoice-2";
		public const string Cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
		public const string Cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
	}

	/// <summary>
	/// UBL 2.1's Invoice also has elements such as Note, OrderReference, InvoicePeriod, Delivery
	/// and AllowanceCharge, which this class lacks, unlike UblSharp's InvoiceType, which covers the
	/// whole schema.
	/// </summary>
	[XmlRoot("Invoice", Namespace = UblNamespaces.Invoice)]
	[XmlType("InvoiceType", Namespace = UblNamespaces.Invoice)]
	public class InvoiceType
	{
		/// <summary>Gives the serialized document the usual cac and cbc prefixes.</summary>
		[XmlNamespaceDeclarations]
		public XmlSerializerNamespaces Xmlns { get; set; }

		public InvoiceType()
		{
			Xmlns = new XmlSerializerNamespaces();
			Xmlns.Add("", UblNamespaces.Invoice);
			Xmlns.Add("cac", UblNamespaces.Cac);
			Xmlns.Add("cbc", UblNamespaces.Cbc);
		}

		[XmlElement(Namespace = UblNamespaces.Cbc)] public IdentifierType UBLVersionID { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public IdentifierType CustomizationID { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public IdentifierType ProfileID { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public IdentifierType ID { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public DateType IssueDate { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public DateType DueDate { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public CodeType InvoiceTypeCode { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public CodeType DocumentCurrencyCode { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public TextType BuyerReference { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public List<DocumentReferenceType> AdditionalDocumentReference { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public SupplierPartyType AccountingSupplierParty { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public CustomerPartyType AccountingCustomerParty { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public List<PaymentMeansType> PaymentMeans { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public List<PaymentTermsType> PaymentTerms { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public List<TaxTotalType> TaxTotal { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public MonetaryTotalType LegalMonetaryTotal { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public List<InvoiceLineType> InvoiceLine { get; set; }
	}
}
