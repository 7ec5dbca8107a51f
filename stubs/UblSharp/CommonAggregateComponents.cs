// Stand-in for UblSharp (not served): the UBL 2.1 common aggregate components (cac) that SolneTec
// ExportInvoicesToEConnect fills, written from that caller. Elements come in the order of the UBL
// 2.1 schema; null elements and lists are left out.
using System.Collections.Generic;
using System.Xml.Serialization;
using UblSharp.UnqualifiedDataTypes;

namespace UblSharp.CommonAggregateComponents
{
	public class PaymentTermsType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public List<TextType> Note { get; set; }
	}

	public class DocumentReferenceType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public IdentifierType ID { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public TextType DocumentType { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public AttachmentType Attachment { get; set; }
	}

	public class AttachmentType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public BinaryObjectType EmbeddedDocumentBinaryObject { get; set; }
	}

	public class SupplierPartyType
	{
		[XmlElement(Namespace = UblNamespaces.Cac)] public PartyType Party { get; set; }
	}

	public class CustomerPartyType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public IdentifierType SupplierAssignedAccountID { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public PartyType Party { get; set; }
	}

	/// <summary>
	/// UBL 2.1's PartyType also has Person, PhysicalLocation, AgentParty and more, which this stub
	/// lacks, unlike UblSharp, whose generated classes hold the whole schema.
	/// </summary>
	public class PartyType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public IdentifierType EndpointID { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public List<PartyIdentificationType> PartyIdentification { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public List<PartyNameType> PartyName { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public AddressType PostalAddress { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public List<PartyTaxSchemeType> PartyTaxScheme { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public List<PartyLegalEntityType> PartyLegalEntity { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public ContactType Contact { get; set; }
	}

	public class PartyIdentificationType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public IdentifierType ID { get; set; }
	}

	public class PartyNameType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public NameType Name { get; set; }
	}

	/// <summary>
	/// AdditionalStreetName, CountrySubentity and AddressLine are among the UBL 2.1 address
	/// elements that this stub has no property for.
	/// </summary>
	public class AddressType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public NameType StreetName { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public TextType BuildingNumber { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public NameType CityName { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public TextType PostalZone { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public CountryType Country { get; set; }
	}

	public class CountryType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public CodeType IdentificationCode { get; set; }
	}

	public class PartyTaxSchemeType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public IdentifierType CompanyID { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public TaxSchemeType TaxScheme { get; set; }
	}

	public class TaxSchemeType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public IdentifierType ID { get; set; }
	}

	public class PartyLegalEntityType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public IdentifierType CompanyID { get; set; }
	}

	public class ContactType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public NameType Name { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public TextType Telephone { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public TextType Telefax { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public TextType ElectronicMail { get; set; }
	}

	public class TaxTotalType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public AmountType TaxAmount { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public List<TaxSubtotalType> TaxSubtotal { get; set; }
	}

	public class TaxSubtotalType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public AmountType TaxableAmount { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public AmountType TaxAmount { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public PercentType Percent { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public TaxCategoryType TaxCategory { get; set; }
	}

	/// <summary>
	/// UBL 2.1 also gives a tax category Name, TaxExemptionReasonCode and TaxExemptionReason; this
	/// stub has no place for them.
	/// </summary>
	public class TaxCategoryType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public IdentifierType ID { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public PercentType Percent { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public TaxSchemeType TaxScheme { get; set; }
	}

	/// <summary>
	/// AllowanceTotalAmount, ChargeTotalAmount, PrepaidAmount and PayableRoundingAmount of UBL
	/// 2.1's MonetaryTotalType are missing, so nothing can be written between TaxInclusiveAmount
	/// and PayableAmount.
	/// </summary>
	public class MonetaryTotalType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public AmountType LineExtensionAmount { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public AmountType TaxExclusiveAmount { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public AmountType TaxInclusiveAmount { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public AmountType PayableAmount { get; set; }
	}

	/// <summary>
	/// UBL 2.1's InvoiceLineType also has Note, InvoicePeriod, AllowanceCharge and TaxTotal, among
	/// others, which this stub lacks.
	/// </summary>
	public class InvoiceLineType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public IdentifierType ID { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public QuantityType InvoicedQuantity { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public AmountType LineExtensionAmount { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public ItemType Item { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public PriceType Price { get; set; }
	}

	public class ItemType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public NameType Name { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public List<TaxCategoryType> ClassifiedTaxCategory { get; set; }
	}

	public class PriceType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public AmountType PriceAmount { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public QuantityType BaseQuantity { get; set; }
	}

	public class PaymentMeansType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public CodeType PaymentMeansCode { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public List<IdentifierType> PaymentID { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public FinancialAccountType PayeeFinancialAccount { get; set; }
	}

	public class FinancialAccountType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public IdentifierType ID { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cac)] public BranchType FinancialInstitutionBranch { get; set; }
	}

	public class BranchType
	{
		[XmlElement(Namespace = UblNamespaces.Cac)] public FinancialInstitutionType FinancialInstitution { get; set; }
	}

	public class FinancialInstitutionType
	{
		[XmlElement(Namespace = UblNamespaces.Cbc)] public IdentifierType ID { get; set; }
		[XmlElement(Namespace = UblNamespaces.Cbc)] public NameType Name { get; set; }
	}
}
