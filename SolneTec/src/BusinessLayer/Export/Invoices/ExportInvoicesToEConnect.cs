/*
 * Builds a UBL 2.1 invoice object graph from a FinalInvoice and serializes it to XML, optionally
 * saving it as a file. PopulateInvoiceWithData drives the work, calling helpers for header values,
 * supplier and customer parties, tax totals, lines, payment means and an embedded PDF attachment.
 * Tax is summed per VAT rate in GetTaxTotal and kept in _invoiceTax, which the monetary totals
 * then read, so the tax step must run before the totals are computed. The serialized result is
 * held in XmlString for callers to read or write out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.VariableDefinitions;
using UblSharp;
using UblSharp.CommonAggregateComponents;
using UblSharp.CoreComponentTypes;
using UblSharp.UnqualifiedDataTypes;
using SolneTec.Modules.Documents;
using AmountType = UblSharp.UnqualifiedDataTypes.AmountType;
using XmlSerializer = System.Xml.Serialization.XmlSerializer;

namespace SolneTec.BusinessLayer.Export.Invoices
{
	/// <summary>
	/// Exporter for a single invoice: each instance is bound to the FinalInvoice and PDF path given
	/// at construction, and every export call rebuilds the UBL document from them.
	/// </summary>
	public class ExportInvoicesToEConnect : ExportInvoicesToAccountingSystem
	{
		private readonly FinalInvoice _finalInvoice;
		/// <summary>
		/// Total VAT in document currency, reset and summed by GetTaxTotal and then subtracted from
		/// the invoice total to get tax-exclusive amounts; it holds no meaningful value until
		/// GetTaxTotal has run.
		/// </summary>
		private decimal               _invoiceTax;
		/// <summary>
		/// Path of a PDF that is embedded in the invoice as an attachment when it exists and can be
		/// read.
		/// </summary>
		private string                _pdfFile;

		private const string _schemeKVK = "NL:KVK";
		private const string _schemeOIN = "NL:OIN";
		private const string _schemeVAT = "NL:VAT";

		/// <summary>
		/// Variable source for PrintableObject.SubstituteVariables; the constructor points it at
		/// the invoice so placeholders in the closing sentence and line descriptions resolve
		/// against it.
		/// </summary>
		private readonly DummyInvoiceBody _templateBody = new DummyInvoiceBody();

		public ExportInvoicesToEConnect(FinalInvoice finalInvoice, string pdfFile)
		{
			_finalInvoice = finalInvoice;
			_templateBody.Invoice = finalInvoice;
			_pdfFile = pdfFile;
		}

		/// <summary>
		/// Builds a fresh UBL object graph and serializes it with XmlSerializer into a string;
		/// because a StringWriter reports UTF-16 as its encoding, the XML declaration in XmlString
		/// names that encoding.
		/// </summary>
		public override void CreateExportFile()
		{
			var ublInvoice = PopulateInvoiceWithData();

			// Convert to XML
			var xmlSerializer = new XmlSerializer(typeof(InvoiceType));
			using (var stringWriter = new StringWriter())
			{
				xmlSerializer.Serialize(stringWriter, ublInvoice);

				// The invoice file as string
				XmlString = stringWriter.ToString();
			}
		}

		/// <summary>
		/// Serializes the invoice, reparses the string into an XmlDocument and hands it to
		/// XmlTools.SaveAsUtf8; any exception from building, parsing or saving is swallowed and
		/// reported only as a false return, in which case XmlString may already hold the new XML.
		/// </summary>
		public bool CreateAndSaveExportFile(string xmlFilePath)
		{
			try
			{
				CreateExportFile();
				var xmlDocument = new XmlDocument();
				// Parsing the string back means malformed serializer output throws here and ends
				// in a false return before anything is written.
				xmlDocument.LoadXml(XmlString);
				XmlTools.SaveAsUtf8(xmlDocument, xmlFilePath);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Last serialized invoice; null until CreateExportFile has run, and overwritten on each
		/// call.
		/// </summary>
		public string XmlString { get; set; }

		private InvoiceType PopulateInvoiceWithData()
		{
			var result = new InvoiceType();

			result.CustomizationID = "urn:www.cenbii.eu:transaction:biitrns010:ver2.0:extended:urn:www.peppol.eu:bis:peppol4a:ver2.0:extended:urn:www.simplerinvoicing.org:si:si-ubl:ver1.2";
			result.ProfileID       = "urn:www.cenbii.eu:profile:bii04:ver1.0";
			result.UBLVersionID    = "2.1";

			result.InvoiceTypeCode    = new CodeType {listID = "UNCL1001", listAgencyID                = "6", Value = "380"};
			result.DocumentCurrencyCode = new CodeType {listID = "ISO4217", Value = _currency.Iso4217};

			// A blank invoice number falls back to ShortId of the invoice Id, so an invoice
			// without a number still gets a document ID.
			result.ID                  = string.IsNullOrWhiteSpace(_finalInvoice.Number) ? _finalInvoice.Id.ShortId() : _finalInvoice.Number;
			result.BuyerReference      = StringOrNullIfWhiteSpaceOrEmpty(_finalInvoice.YourReference);
			result.IssueDate           = _finalInvoice.Date;
			result.DueDate             = _finalInvoice.Date.AddDays(_finalInvoice.PayWithinDays);
			result.PaymentTerms        = GetPaymentTerms();
			result.AdditionalDocumentReference = GetDocumentReference();

			result.AccountingSupplierParty = GetSupplierPartyType();
			result.AccountingCustomerParty = GetCustomerPartyType();

			// Must stay before the totals below: GetTaxTotal fills _invoiceTax, which the
			// tax-exclusive and line-extension amounts subtract from the rounded invoice total.
			result.TaxTotal            = GetTaxTotal();

			// Example: a TotalAmount of 181.504 rounds to 181.50; with 31.50 tax the exclusive and
			// line-extension amounts become 150.00.
			var invoiceTotal = Math.Round(_finalInvoice.TotalAmount, 2, MidpointRounding.AwayFromZero);
			result.LegalMonetaryTotal = new MonetaryTotalType
			{
				PayableAmount       = GetAmountType(invoiceTotal),
				TaxInclusiveAmount  = GetAmountType(invoiceTotal),
				TaxExclusiveAmount  = GetAmountType(invoiceTotal - _invoiceTax),
				LineExtensionAmount = GetAmountType(invoiceTotal - _invoiceTax)
			};

			result.InvoiceLine = GetInvoiceLine();

			// Payment means are added only when the sender has a bank account number or an IBAN;
			// otherwise the element stays null.
			if (!string.IsNullOrEmpty(_finalInvoice.Sender.BankAccount1) || !string.IsNullOrEmpty(_finalInvoice.Sender.Iban1))
			{
				result.PaymentMeans = GetPaymentMeans();
			}

			return result;
		}

		private CustomerPartyType GetCustomerPartyType()
		{
			// When AnonimizeData is set, every customer field below is read from the copy returned
			// by Anonimize instead of the real client.
			var client = _finalInvoice.Client;
			if (AnonimizeData)
			{
				client = _finalInvoice.Client.Anonimize();
			}
			// The customer endpoint comes from the client's stored recipient identifier in
			// "scheme:value" form; a blank or colon-free value leaves EndpointID null.
			var party = new PartyType
			{
				EndpointID = GetIdentifierTypeByPeppolId(client.EconnectRecipient),
				PartyName = new List<PartyNameType>()
				{
					new PartyNameType
					{
						// Companies are named by their full company name, other clients by their
						// formal name, which also fills the contact name below.
						Name = client.IsCompany ? client.CompanyFullName : client.FormalName
					}
				},
				PostalAddress = new AddressType
				{
					StreetName = client.StreetName,
					BuildingNumber = client.HouseNumber,
					CityName = client.City,
					PostalZone = client.PostalCode,
					Country = new CountryType
					{
						IdentificationCode = GetCountryIdentificationCode(client.CountryClass.Code)
					}
				},
				Contact = new ContactType
				{
					Name = client.FormalName,
					Telephone = client.GetFirstPhoneNumber(),
					Telefax = client.GetFirstFaxNumber(),
					ElectronicMail = client.GetFirstEmailAddress()
				}
			};
			// The client's own country code builds the VAT scheme, e.g. "BE" gives "BE:VAT"; each
			// of these three helpers returns null when its numbers are blank.
			party.PartyTaxScheme      = GetPartyTaxScheme(client.VatNumber, client.CountryClass.Code);
			party.PartyLegalEntity    = GetPartyLegalEntity(client.TradeRegisterNumber, client.OinNumber);
			party.PartyIdentification = GetPartyIdentification(client.TradeRegisterNumber, client.OinNumber);

			return new CustomerPartyType
			{
				SupplierAssignedAccountID = client.Number,
				Party                     = party
			};
		}

		private SupplierPartyType GetSupplierPartyType()
		{
			// The supplier endpoint is derived from the sender's trade register number under the
			// "NL:KVK" scheme; without that number it is null.
			var party = new PartyType
			{
				EndpointID = GetIdentifierTypeByKvkNr(_finalInvoice.Sender.TradeRegisterNumber),
				PartyName = new List<PartyNameType>()
				{
					new PartyNameType
					{
						Name = _finalInvoice.Sender.SenderName
					}
				},
				PostalAddress = new AddressType
				{
					StreetName   = Configuration.Instance.GetSettingAsString("OfficeAddress"),
					CityName     = Configuration.Instance.GetSettingAsString("OfficeTown"),
					PostalZone   = Configuration.Instance.GetSettingAsString("OfficePostcode"),
					Country = new CountryType
					{
						IdentificationCode = GetCountryIdentificationCode("NL")
					}
				},
				PartyTaxScheme = GetPartyTaxScheme(_finalInvoice.Sender.VatNumber),
				Contact = new ContactType
				{
					Name = _finalInvoice.Sender.SenderName,
					Telephone = _finalInvoice.Sender.PhoneNumber,
					ElectronicMail = _finalInvoice.Sender.Email
				}
			};
			party.PartyLegalEntity    = GetPartyLegalEntity(_finalInvoice.Sender.TradeRegisterNumber);
			party.PartyIdentification = GetPartyIdentification(_finalInvoice.Sender.TradeRegisterNumber);

			return new SupplierPartyType
			{
				Party = party
			};
		}

		private IdentifierType GetIdentifierTypeByPeppolId(string peppolId)
		{
			if (string.IsNullOrWhiteSpace(peppolId))
			{
				return null;
			}

			// The identifier is split at its last colon, so "NL:KVK:12345678" gives scheme
			// "NL:KVK" and value "12345678". An input with no colon has no scheme and yields no
			// identifier.
			var i = peppolId.LastIndexOf(':');
			if (i < 0)
			{
				return null;
			}
			var schemeId = peppolId.Substring(0, i);
			var id = peppolId.Substring(i+1);

			var result = new IdentifierType
			{
				schemeID = schemeId,
				Value = id
			};
			// Whenever IsNumber reports the scheme as non-numeric, as with "NL:KVK",
			// schemeAgencyID is set to "ZZZ"; numeric schemes get no agency.
			if (!schemeId.IsNumber())
			{
				result.schemeAgencyID = "ZZZ";
			}

			return result;
		}

		private IdentifierType GetIdentifierTypeByKvkNr(string kvkNr)
		{
			if (string.IsNullOrWhiteSpace(kvkNr))
			{
				return null;
			}

			// Example: "12.345.678" becomes "NL:KVK:12345678" once non-alphanumeric characters are
			// stripped, which the parser then splits back into scheme "NL:KVK" and value
			// "12345678".
			return GetIdentifierTypeByPeppolId(
				"NL:KVK:" + kvkNr.StripAllNonAlphanumericChars());
		}

		private List<PaymentTermsType> GetPaymentTerms()
		{
			var result = new List<PaymentTermsType>
			{
				new PaymentTermsType
				{
					Note = new List<TextType>
					{
						new TextType
						{
							// The invoice's closing sentence, with its variables resolved against
							// _templateBody, becomes the single payment terms note.
							Value = PrintableObject.SubstituteVariables(_finalInvoice.ClosingSentence, _templateBody)
						}
					}
				}
			};
			return result;
		}

		private List<PartyTaxSchemeType> GetPartyTaxScheme(string vatNumber, string countryCode = "NL")
		{
			// A blank VAT number yields null rather than an empty list, so no tax scheme is
			// attached to the party.
			if (string.IsNullOrWhiteSpace(vatNumber))
			{
				return null;
			}
			return new List<PartyTaxSchemeType>
			{
				NewVatPartyTaxSchemeType(vatNumber, countryCode)
			};
		}

		private PartyTaxSchemeType NewVatPartyTaxSchemeType(string vatNumber, string countryCode = "NL")
		{
			return new PartyTaxSchemeType
			{
				CompanyID = new IdentifierType
				{
					schemeID = $"{countryCode}:VAT",
					schemeAgencyID = "ZZZ",
					Value = vatNumber.StripAllNonAlphanumericChars()
				},
				TaxScheme = new TaxSchemeType
				{
					ID = GetTaxSchemeId()
				}
			};
		}

		private List<InvoiceLineType> GetInvoiceLine()
		{
			// One UBL line is emitted per entry of GetAllLines, each with quantity 1 so that the
			// price equals the line amount.
			var lines = _finalInvoice.GetAllLines();

			var result = new List<InvoiceLineType>();
			foreach (var line in lines)
			{
				result.Add(new InvoiceLineType
				{
					ID = line.Id.ToString(),
					LineExtensionAmount = GetAmountType(Math.Round(line.Amount, 2, MidpointRounding.AwayFromZero)),
					InvoicedQuantity = new QuantityType
					{
						unitCode = "ZZ",
						Value = 1
					},
					Item = new ItemType
					{
						Name = StringReplaceEuroSign(PrintableObject.SubstituteVariables(line.Description, _templateBody)),
						ClassifiedTaxCategory = new List<TaxCategoryType>
						{
							GetTaxCategory(line.VatPercentage)
						}
					},
					Price = new PriceType
					{
						PriceAmount = GetAmountType(line.Amount),
						BaseQuantity = new QuantityType
						{
							unitCode = "ZZ",
							Value = 1
						}
					}
				});
			}
			return result;
		}

		private List<TaxTotalType> GetTaxTotal()
		{
            // Calculate taxes
            var taxPerRate = new Dictionary<decimal, decimal>();
			// The first pass groups lines by VAT rate, stored as a fraction, and sums their
			// unrounded amounts, e.g. two 0.21 lines of 100.004 and 50.00 give one entry 0.21 ->
			// 150.004.
			foreach (var line in _finalInvoice.GetAllLines())
			{
				if (!taxPerRate.Keys.Contains(line.VatPercentage))
				{
					taxPerRate.Add(line.VatPercentage, line.Amount);
				}
				else
				{
					taxPerRate[line.VatPercentage] += line.Amount;
				}
			}

			// Reset so repeated calls do not add onto the previous run's total.
			_invoiceTax  = 0;
			var result = new TaxTotalType();

			result.TaxSubtotal = new List<TaxSubtotalType>(taxPerRate.Count());
			foreach (var key in taxPerRate)
			{
				// Rounding happens per rate, not per line: continuing the example, 150.004 rounds
				// to 150.00 and the tax 0.21 × 150.00 gives 31.50, which is added to _invoiceTax.
				var taxableAmount = Math.Round(key.Value, 2, MidpointRounding.AwayFromZero);
				var taxAmount = Math.Round(key.Key * taxableAmount, 2, MidpointRounding.AwayFromZero);
				_invoiceTax += taxAmount;
				result.TaxSubtotal.Add(new TaxSubtotalType
				{
					TaxableAmount = GetAmountType(taxableAmount),
					TaxAmount     = GetAmountType(taxAmount),
					Percent = Math.Round(key.Key * 100, 2, MidpointRounding.AwayFromZero),
					TaxCategory = GetTaxCategory(key.Key)
				});
			}

			// Each subtotal is already rounded, so this final rounding only keeps the sum at two
			// decimals.
			_invoiceTax     = Math.Round(_invoiceTax, 2, MidpointRounding.AwayFromZero);
			result.TaxAmount = GetAmountType(_invoiceTax);

			return new List<TaxTotalType>
			{
				result
			};
		}

		private TaxCategoryType GetTaxCategory(decimal vatPercentage)
		{
			return new TaxCategoryType
			{
				ID = GetTaxCategoryId(vatPercentage),
				Percent = Math.Round(vatPercentage * 100, 2, MidpointRounding.AwayFromZero),
				TaxScheme = new TaxSchemeType
				{
					ID = GetTaxSchemeId()
				}
			};
		}

		private IdentifierType GetTaxCategoryId(decimal vatPercentage)
		{
			var result = new IdentifierType
			{
				schemeAgencyID = "6",
				schemeID = "UNCL5305"
			};
			// The invoice-level NoVat flag takes precedence over the line rate: such invoices get
			// "G" when OutsideEU is set and "K" otherwise, whatever the percentage; only when
			// NoVat is false does the rate decide, giving "E" for zero and "S" for anything else.
			if (_finalInvoice.NoVat && _finalInvoice.OutsideEU)
			{
				result.Value = "G";
			}
			else if (_finalInvoice.NoVat && !_finalInvoice.OutsideEU)
			{
				result.Value = "K";
			}
			else if (vatPercentage == new Decimal(0.0))
			{
				result.Value = "E";
			}
			else
			{
				result.Value = "S";
			}
			return result;
		}

		private IdentifierType GetTaxSchemeId()
		{
			return new IdentifierType
			{
				Value = "VAT",
				schemeAgencyID = "6",
				schemeID = "UN/ECE 5153"
			};
		}

		/// <summary>
		/// The country code is passed through unchanged; callers supply two-letter codes to match
		/// the ISO 3166-1 alpha-2 list ID.
		/// </summary>
		private CodeType GetCountryIdentificationCode(string countryCode = "NL")
		{
			var result = new CodeType
			{
				listID = "ISO3166-1:Alpha2",
				listAgencyID = "6",
				Value = countryCode
			};
			return result;
		}

		/// <summary>
		/// Adds a KVK entry and an OIN entry for each number present, so a party carries zero, one
		/// or two; with none it returns null instead of an empty list.
		/// </summary>
		private List<PartyLegalEntityType> GetPartyLegalEntity(string tradeRegisterNumber, string oinNumber = null)
		{
			var result = new List<PartyLegalEntityType>();
			if (!string.IsNullOrWhiteSpace(tradeRegisterNumber))
			{
				result.Add(NewPartyLegalEntityType(_schemeKVK, tradeRegisterNumber));
			}
			if (!string.IsNullOrWhiteSpace(oinNumber))
			{
				result.Add(NewPartyLegalEntityType(_schemeOIN, oinNumber));
			}
			if (result.Count == 0)
			{
				return null;
			}
			return result;
		}

		private PartyLegalEntityType NewPartyLegalEntityType(string scheme, string value)
		{
			return new PartyLegalEntityType
			{
				CompanyID = new IdentifierType
				{
					schemeID = scheme,
					Value = value
				}
			};
		}

		/// <summary>
		/// Mirrors GetPartyLegalEntity with the same schemes and the same null result when both
		/// numbers are blank, but builds PartyIdentification entries.
		/// </summary>
		private List<PartyIdentificationType> GetPartyIdentification(string tradeRegisterNumber, string oinNumber = null)
		{
			var result = new List<PartyIdentificationType>();
			if (!string.IsNullOrWhiteSpace(tradeRegisterNumber))
			{
				result.Add(NewPartyIdentificationType(_schemeKVK, tradeRegisterNumber));
			}
			if (!string.IsNullOrWhiteSpace(oinNumber))
			{
				result.Add(NewPartyIdentificationType(_schemeOIN, oinNumber));
			}
			if (!result.Any())
			{
				return null;
			}
			return result;
		}

		private PartyIdentificationType NewPartyIdentificationType(string scheme, string number)
		{
			return new PartyIdentificationType
			{
				ID = new IdentifierType
				{
					schemeID = scheme,
					Value = number
				}
			};
		}

		private List<PaymentMeansType> GetPaymentMeans()
		{
			var result = new List<PaymentMeansType>
			{
				new PaymentMeansType
				{
					PaymentMeansCode = new CodeType
					{
						listID = "UNCL4461",
						listAgencyID = "6",
						Value = "30"
					},
					PaymentID = new List<IdentifierType>
					{
						new IdentifierType
						{
							Value = _finalInvoice.Number
						}
					},
					PayeeFinancialAccount = new FinancialAccountType
					{
						ID = new IdentifierType
						{
							schemeAgencyID = "2",
							schemeID = "IBAN",
							Value = string.IsNullOrEmpty(_finalInvoice.Sender.Iban1) ? _finalInvoice.Sender.BankAccount1 : _finalInvoice.Sender.Iban1
						},
						FinancialInstitutionBranch = GetFinancialInstitutionBranch()
					}
				}
			};
			return result;
		}

		private List<DocumentReferenceType> GetDocumentReference()
		{
			// A missing PDF means no attachment rather than an error.
			if (!FolderManagement.FileExists(_pdfFile))
			{
				return null;
			}

			try
			{
				// The file name after the last directory separator serves as both the reference ID
				// and the attachment filename.
				var fileName = _pdfFile.FromLastDirectorySeperator();
				byte[] bytes;
				using (var stream = FolderManagement.ReadFile(_pdfFile))
				{
					// The whole file is read into memory before the reference is built.
					bytes = Tools.StreamToByteArray(stream);
				}

				var result = new List<DocumentReferenceType>
				{
					new DocumentReferenceType
					{
						ID = new IdentifierType
						{
							Value = fileName
						},
						DocumentType = "PrimaryImage",
						Attachment   = new AttachmentType
						{
							EmbeddedDocumentBinaryObject = new BinaryObjectType
							{
								Value     = bytes,
								format    = "pdf",
								mimeCode  = "application/pdf",
								filename  = fileName
							}
						}
					}
				};
				return result;
			}
			catch (Exception)
			{
				return null;
			}
		}

		private BranchType GetFinancialInstitutionBranch()
		{
			var bic = _finalInvoice.Sender.Bic1;
			// Without a BIC no branch is emitted, and the payee account carries only its ID.
			if (string.IsNullOrWhiteSpace(bic))
			{
				return null;
			}

			var result = new BranchType
			{
				FinancialInstitution = new FinancialInstitutionType
				{
					ID = new IdentifierType
					{
						schemeID = "BIC",
						Value    = bic
					},
					Name = StringOrNullIfWhiteSpaceOrEmpty(GetBankNameBasedOnBic(bic))
				}
			};

			return result;
		}

		/// <summary>
		/// Every amount carries the currency code of _currency, the same one used for
		/// DocumentCurrencyCode.
		/// </summary>
		private AmountType GetAmountType(decimal amount)
		{
			var result = new AmountType
			{
				Value = amount,
				currencyID = _currency.Iso4217
			};
			return result;
		}

		/// <summary>
		/// Matches on the first four characters of the trimmed BIC, which must be at least six
		/// characters long; shorter, blank or unlisted codes return an empty string. Comparison is
		/// ordinal and case-sensitive, so a lowercase BIC matches nothing. Example: " ABCDNL2A "
		/// trims to eight characters and is looked up as "ABCD".
		/// </summary>
		private string GetBankNameBasedOnBic(string bic)
		{
			if (string.IsNullOrWhiteSpace(bic))
			{
				return string.Empty;
			}
			bic = bic.Trim();
			if (bic.Length < 6)
			{
				return string.Empty;
			}

			var bankCode = bic.Substring(0, 4);

			if ("ABNA".Equals(bankCode))
			{
				return "ABN Amro";
			}
			if ("AEGO".Equals(bankCode))
			{
				return "Aegon bank";
			}
			if ("ARSN".Equals(bankCode))
			{
				return "Argenta Spaarbank";
			}
			if ("ANAA".Equals(bankCode))
			{
				return "Allianz Nederland Asset Management";
			}
			if ("ANDL".Equals(bankCode))
			{
				return "Anadolubank";
			}
			if ("ARBN".Equals(bankCode))
			{
				return "Achmea Bank";
			}
			if ("ARSN".Equals(bankCode))
			{
				return "Argenta Spaarbank";
			}
			if ("ARTE".Equals(bankCode))
			{
				return "GE Artesia Bank";
			}
			if ("ASNB".Equals(bankCode))
			{
				return "ASN BANK";
			}
			if ("ASRB".Equals(bankCode))
			{
				return "ASR BANK";
			}
			if ("ATBA".Equals(bankCode))
			{
				return "Amsterdam Trade Bank";
			}
			if ("BBRU".Equals(bankCode))
			{
				return "ING Belgie";
			}
			if ("BCDM".Equals(bankCode))
			{
				return "Banque Chaabi Du Maroc";
			}
			if ("BCIT".Equals(bankCode))
			{
				return "Intesa Sanpaolo";
			}
			if ("BICK".Equals(bankCode))
			{
				return "BinckBank";
			}
			if ("BKCH".Equals(bankCode))
			{
				return "Bank of China";
			}
			if ("BKMG".Equals(bankCode))
			{
				return "Bank Mendes Gans";
			}
			if ("BMEU".Equals(bankCode))
			{
				return "Bmce Euroservice";
			}
			if ("BNGH".Equals(bankCode))
			{
				return "Bank Nederlandse Gemeenten";
			}
			if ("BNPA".Equals(bankCode))
			{
				return "BNP Paribas Fortis";
			}
			if ("BOFA".Equals(bankCode))
			{
				return "Bank of America";
			}
			if ("BOFS".Equals(bankCode))
			{
				return "Bank of Scotland";
			}
			if ("BUNQ".Equals(bankCode))
			{
				return "bunq";
			}
			if ("CEBU".Equals(bankCode))
			{
				return "C & E Bankiers";
			}
			if ("CITI".Equals(bankCode))
			{
				return "Citybank International";
			}
			if ("CHAS".Equals(bankCode))
			{
				return "JPMorgan Chase";
			}
			if ("CITC".Equals(bankCode))
			{
				return "Citco Bank Nederland ";
			}
			if ("COBA".Equals(bankCode))
			{
				return "Commerzbank";
			}
			if ("DEUT".Equals(bankCode))
			{
				return "Deutsche Bank";
			}
			if ("DHBN".Equals(bankCode))
			{
				return "Demir-Halk Bank ";
			}
			if ("DLBK".Equals(bankCode))
			{
				return "Delta Lloyd Bank";
			}
			if ("FVLB".Equals(bankCode))
			{
				return "F. van Lanshot Bankiers";
			}
			if ("DNIB".Equals(bankCode))
			{
				return "NIBC Bank";
			}
			if ("FBHL".Equals(bankCode))
			{
				return "Credit Europe Bank";
			}
			if ("FLOR".Equals(bankCode))
			{
				return "De Nederlandsche Bank";
			}
			if ("FRBK".Equals(bankCode))
			{
				return "Friesland Bank";
			}
			if ("FRGH".Equals(bankCode))
			{
				return "FGH Bank";
			}
			if ("GILL".Equals(bankCode))
			{
				return "Theodoor Gilissen Bankiers";
			}
			if ("HAND".Equals(bankCode))
			{
				return "Svenska Handelsbanken AB";
			}
			if ("HHBA".Equals(bankCode))
			{
				return "Hof Hoorneman Bankiers";
			}
			if ("HSBC".Equals(bankCode))
			{
				return "HSBC BANK";
			}
			if ("ICBK".Equals(bankCode))
			{
				return "Industrial and Commercial Bank of China";
			}
			if ("INGB".Equals(bankCode))
			{
				return "ING bank";
			}
			if ("INSI".Equals(bankCode))
			{
				return "Insinger de Beaufort";
			}
			if ("KABA".Equals(bankCode))
			{
				return "Yapi Kredi Bank";
			}
			if ("KASA".Equals(bankCode))
			{
				return "KAS BANK";
			}
			if ("KNAB".Equals(bankCode))
			{
				return "KNAB";
			}
			if ("KOEX".Equals(bankCode))
			{
				return "Korea Exchange Bank";
			}
			if ("KRED".Equals(bankCode))
			{
				return "KBC Bank";
			}
			if ("LOYD".Equals(bankCode))
			{
				return "Lloyds Bank";
			}
			if ("LPLN".Equals(bankCode))
			{
				return "LeasePlan Corporation";
			}
			if ("MHCB".Equals(bankCode))
			{
				return "Mizuho Corporate Bank";
			}
			if ("NNBA".Equals(bankCode))
			{
				return "Nationale-Nederlanden Bank";
			}
			if ("NWAB".Equals(bankCode))
			{
				return "Nederlandse Waterschapsbank";
			}
			if ("OVBN".Equals(bankCode))
			{
				return "Levob Bank";
			}
			if ("RABO".Equals(bankCode))
			{
				return "Rabobank";
			}
			if ("RBOS".Equals(bankCode))
			{
				return "Royal Bank of Scotland";
			}
			if ("RBRB".Equals(bankCode))
			{
				return "RegioBank";
			}
			if ("SNSB".Equals(bankCode))
			{
				return "SNS Bank";
			}
			if ("STAL".Equals(bankCode))
			{
				return "Staalbankiers";
			}
			if ("TRIO".Equals(bankCode))
			{
				return "Triodos Bank";
			}
			if ("UGBI".Equals(bankCode))
			{
				return "Garantibank";
			}
			if ("VOWA".Equals(bankCode))
			{
				return "Volkswagen Bank";
			}
			if ("ZWLB".Equals(bankCode))
			{
				return "ZwitserlevenBank";
			}
			return string.Empty;
		}

		/// <summary>
		/// Maps null, empty and whitespace-only strings to null so XmlSerializer leaves the element
		/// out; other values pass through untouched.
		/// </summary>
		private string StringOrNullIfWhiteSpaceOrEmpty(string value)
		{
			if (!string.IsNullOrWhiteSpace(value))
			{
				return value;
			}
			return null;
		}

		/// <summary>
		/// Replaces every occurrence of "€"; a null input would throw, since Replace is called on
		/// it directly.
		/// </summary>
		private string StringReplaceEuroSign(string str)
		{
			return str.Replace("€", "EUR");
		}
	}
}
