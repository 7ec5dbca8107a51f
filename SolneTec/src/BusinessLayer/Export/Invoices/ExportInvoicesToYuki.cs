using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Export.Invoices;

/// <summary>
/// Class to export invoices to Yuki xml files
/// </summary>
/// <remarks>
/// This class has the following configuration settings:
/// * AccountingDefaultYourReference - This is the default debtor code added on invoices when the client has no own debtor code in Yuki. By default this value is '16000'.
/// </remarks>
public class ExportInvoicesToYuki : ExportInvoicesToAccountingSystem
{
   #region Constructor(s)

   public ExportInvoicesToYuki()
      : base()
   {
      // The VAT codes below are only defaults; GetVatCode reads the configured code per accounting
      // book.
      UsesVatCodes = true;
      DefaultVatCodes = new DefaultVatCodes()
      {
         Zero = "0",
         Low = "2",
         High = "1",
         ShiftedInsideEU = "20",
         NoVatOutsideEU = "6"
      };
      _xmlDocs = new();
   }

   #endregion

   #region Methods

   /// <summary>
   /// Method to create (all) yuki xml file(s)
   /// </summary>
   /// <remarks>
   /// Yuki only accepts 100 invoices per xml file; if there are more than 100 invoices, multiple files will be created.
   /// </remarks>
   public override void CreateExportFile()
   {
      // The transaction is committed in the finally block, so a failure while writing a batch
      // still commits whatever was read before it.
      try
      {
         _generatedFiles = new();

         DataCommandFactory.Instance.BeginTransaction();

         var allInvoices = GetInvoiceList();
         // Up to 100 invoices go to the single configured file name; only larger sets get numbered
         // files.
         if (allInvoices.Count() <= _maxInvoicesInBatch)
         {
            CreateBatchFile(_fileName, allInvoices);
         }
         else
         {
            var batch = new List<FinalInvoice>(_maxInvoicesInBatch);
            var batchCounter = 0;

            foreach (var invoice in allInvoices)
            {
               batch.Add(invoice);
               // Each full batch of 100 is written at once and the list is reused, so 250 invoices
               // give files -01 and -02 with 100 each and -03 with 50.
               if (batch.Count == _maxInvoicesInBatch)
               {
                  batchCounter++;
                  CreateBatchFile(CreateBatchFileName(_fileName, batchCounter), batch);
                  batch.Clear();
               }
            }

            // The leftover partial batch is written last; it is skipped when the count is an exact
            // multiple of 100.
            if (batch.Count > 0)
            {
               batchCounter++;
               CreateBatchFile(CreateBatchFileName(_fileName, batchCounter), batch);
            }
         }
      }
      finally
      {
         DataCommandFactory.Instance.CommitTransaction();
      }
   }


   /// <summary>
   /// Create an XmlDocument containing the xml structure for Yuki xml files.
   /// </summary>
   /// <param name="finalInvoices">The invoices that are should be included in this batch.</param>
   public XmlDocument PrepareXmlDocument(IEnumerable<FinalInvoice> finalInvoices)
   {
      var doc = CreateEmptyXmlDocumentWithDeclaration();
      var root = CreateRootElement(doc);
      foreach (var invoice in finalInvoices)
      {
         var invoiceElement = CreateSalesInvoice(doc, invoice);
         root.AppendChild(invoiceElement);
      }

      // The root is attached only after all invoices are added, so a failing invoice leaves no
      // half-filled document.
      doc.AppendChild(root);

      return doc;
   }


   private void CreateBatchFile(string batchFileName, IEnumerable<FinalInvoice> batch)
   {
      // Read back from its text, as YukiService does: the elements take the namespace of the root's xmlns attribute,
      // which an XmlWriter refuses on an element made without it.
      var doc = new XmlDocument();
      doc.LoadXml(PrepareXmlDocument(batch).OuterXml);

      XmlTools.SaveAsUtf8(doc, batchFileName);

      _generatedFiles.Add(batchFileName);

      // Every written document is also kept in memory, one per batch file.
      _xmlDocs.Add(doc);
   }


   private string CreateBatchFileName(string fileName, int batchNumber)
   {
      // D2 pads the batch number to two digits, so "export.xml" becomes "export-01.xml"; from 100
      // batches on the number gets three digits.
      var newFileName = $"{Path.GetFileNameWithoutExtension(fileName)}-{batchNumber:D2}.xml";

      return Path.Combine(Path.GetDirectoryName(fileName), newFileName);
   }


   private XmlDocument CreateEmptyXmlDocumentWithDeclaration()
   {
      var doc = new XmlDocument();
      // The prefix is registered only in this local manager; the xsi declaration that actually
      // appears in the output comes from CreateRootElement.
      var ns = new XmlNamespaceManager(doc.NameTable);
      ns.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");

      return doc;
   }


   private XmlElement CreateRootElement(XmlDocument doc)
   {
      var attrXmlns = doc.CreateAttribute("xmlns");
      attrXmlns.Value = "urn:xmlns:http://www.theyukicompany.com:salesinvoices";

      var attrXsi = doc.CreateAttribute("xmlns:xsi");
      attrXsi.Value = "http://www.w3.org/2001/XMLSchema-instance";

      var root = doc.CreateElement("SalesInvoices");
      root.SetAttributeNode(attrXmlns);
      root.SetAttributeNode(attrXsi);

      return root;
   }


   private XmlElement CreateSalesInvoice(XmlDocument doc, FinalInvoice invoice)
   {
      var elSalesInvoice = doc.CreateElement("SalesInvoice");

      var reference = invoice.Number;
      // An invoice without a number gets its date and a counter instead, e.g. 20220802-1. The
      // counter is kept per exporter instance, so it carries on across batch files.
      if (string.IsNullOrWhiteSpace(reference))
      {
         //Yuki voegt automatisch een factuurnummer toe als bij een factuur geen nummer is opgegeven. Door zelf een nummer toe te voegen kan er toch een unieker nummer komen te staan:
         //Datum factuur + - + tellertje (wordt opgehoogd per factuur)
         //bijv: 20220802-1 (voor de eerste factuur die wordt verwerkt, en dan 20220802-2 voor de volgende...)
         reference = invoice.Date.ToString("yyyyMMdd") + "-" + ++_referenceNumber;
      }

      elSalesInvoice.AppendTextChild("Reference", reference);

      if (!AnonimizeData)
      {
         elSalesInvoice.AppendTextChildIfNotEmpty("Subject", invoice.Concerning);
      }

      elSalesInvoice.AppendTextChild("PaymentMethod", "ElectronicTransfer");
      elSalesInvoice.AppendTextChild("Process", "true");
      elSalesInvoice.AppendTextChild("EmailToCustomer", "false");
      elSalesInvoice.AppendTextChild("Date", invoice.Date.ToString("yyyy-MM-dd"));
      // The due date is the invoice date plus PayWithinDays, e.g. 2022-08-02 plus 30 days gives
      // 2022-09-01.
      elSalesInvoice.AppendTextChild("DueDate", invoice.Date.AddDays(invoice.PayWithinDays).ToString("yyyy-MM-dd"));

      if (!AnonimizeData)
      {
         elSalesInvoice.AppendChild(CreateRemarks(doc, invoice));
      }

      elSalesInvoice.AppendChild(CreateContact(doc, invoice));
      // Private clients have no contact person, and in that case CreateContactPerson returns null.
      elSalesInvoice.AppendChildOnlyIfNewChildHasValue(CreateContactPerson(doc, invoice));

      var elInvoiceLines = doc.CreateElement("InvoiceLines");
      foreach (var invoiceLine in invoice.CreateAccountingLines(false, false, AnonimizeData))
      {
         elInvoiceLines.AppendChild(CreateInvoiceLine(doc, invoice, invoiceLine));
      }

      //Zorg dat de algemene omschrijving bovenaan komt te staan.
      if (!AnonimizeData)
         elInvoiceLines.FirstChild?.InsertAfter(CreateRemarks(doc, invoice), elInvoiceLines.FirstChild.FirstChild);

      elSalesInvoice.AppendChild(elInvoiceLines);

      return elSalesInvoice;
   }


   private XmlElement CreateRemarks(XmlDocument doc, FinalInvoice invoice)
   {
      var txtRemark = StringTools.JoinSkipEmpty(" ", invoice.IntroducingSentence, invoice.ClosingSentence);
      txtRemark = StringTools.ReplaceNewLines(txtRemark, " ");
      txtRemark = txtRemark.Replace("[%client.aanhef%]", "").Trim();
      txtRemark = InvoiceLogic.SubstituteVariables(invoice, txtRemark);
      return doc.CreateXmlTextElement("Remarks", txtRemark);
   }


   private XmlElement CreateContact(XmlDocument doc, FinalInvoice invoice)
   {
      Client client = invoice.Client;
      if (AnonimizeData)
      {
         client = client.Anonimize();
      }

      var elContact = doc.CreateElement("Contact");
      elContact.AppendTextChild("ContactCode", GetDebtorCode(invoice));
      elContact.AppendTextChild("FullName", (client.IsCompany ? client.CompanyName : client.FormalName));
      elContact.AppendTextChildIfNotEmpty("FirstName", client.Initials);
      elContact.AppendTextChildIfNotEmpty("LastName", client.LastName);
      elContact.AppendTextChild("Gender", FormatGender(client));
      elContact.AppendTextChildIfNotEmpty("CountryCode", client.CountryClass.Code);
      elContact.AppendTextChildIfNotEmpty("City", client.City);
      elContact.AppendTextChildIfNotEmpty("Zipcode", client.PostalCode);
      elContact.AppendTextChildIfNotEmpty("AddressLine_1", StringTools.JoinSkipEmpty(" ", client.StreetName, client.HouseNumber));

      var emailAddress = MailTools.CleanEmailAddress(client.GetAllEmailAddresses().FirstOrDefault());
      elContact.AppendTextChildIfNotEmpty("EmailAddress", emailAddress);
      elContact.AppendTextChildIfNotEmpty("CoCNumber", client.TradeRegisterNumber);
      elContact.AppendTextChildIfNotEmpty("VATNumber", client.VatNumber);
      elContact.AppendTextChild("ContactType", client.IsCompany ? "Company" : "Person");

      return elContact;
   }


   private XmlElement? CreateContactPerson(XmlDocument doc, FinalInvoice invoice)
   {
      Client client = invoice.Client;
      if (AnonimizeData)
      {
         client = client.Anonimize();
      }

      //Als er geen achternaam is, dan is er geen contactpersoon en wordt teruggekeerd met aparte waarde.
      if (string.IsNullOrWhiteSpace(client.LastName))
      {
         return null;
      }

      //Als de 'klant' geen bedrijf is, dan is er geen contactpersoon en wordt teruggekeerd met aparte waarde.
      if (string.IsNullOrWhiteSpace(client.CompanyName))
      {
         return null;
      }

      var elContactPerson = doc.CreateElement("ContactPerson");

      var fullName = StringTools.JoinSkipEmpty(" ", client.Initials, client.LastNamePrefix, client.LastName);
      elContactPerson.AppendTextChildIfNotEmpty("FullName", fullName);
      elContactPerson.AppendTextChildIfNotEmpty("FirstName", client.Initials);
      elContactPerson.AppendTextChildIfNotEmpty("LastName", client.LastName);
      // Gender is taken from the original client rather than the anonimized copy.
      elContactPerson.AppendTextChildIfNotEmpty("Gender", FormatGender(invoice.Client));

      // Contactpersoon veld heeft geen telefoonnummer, emailadres of werk aanhef.
      return elContactPerson;
   }


   private XmlElement CreateInvoiceLine(XmlDocument doc, FinalInvoice invoice, AccountingLine line)
   {
      var elInvoiceLine = doc.CreateElement("InvoiceLine");

      elInvoiceLine.AppendTextChild("Description", line.Description);
      // Every line is exported as quantity 1 with the full line amount as the price.
      elInvoiceLine.AppendTextChild("ProductQuantity", 1.ToString());

      var elProduct = doc.CreateElement("Product");
      elProduct.AppendTextChild("Description", line.Description);
      elProduct.AppendTextChild("Reference", string.Empty);
      elProduct.AppendTextChild("Category", 13.ToString());
      elProduct.AppendTextChild("SalesPrice", FormatAmount(line.Amount));
      // VatPercentage is held as a fraction, so 0.21 is written as 21.00.
      elProduct.AppendTextChild("VATPercentage", FormatAmount(line.VatPercentage * 100));
      elProduct.AppendTextChild("VATIncluded", "false");
      elProduct.AppendTextChildIfNotEmpty("VATType", GetVatCode(invoice, line));
      elProduct.AppendTextChild("GLAccountCode", line.BookNumber.ToString());
      elInvoiceLine.AppendChild(elProduct);

      return elInvoiceLine;
   }


   private string FormatAmount(decimal amount)
   {
      amount = decimal.Round(amount, 2, MidpointRounding.AwayFromZero);
      // The replace ensures a decimal point when the current culture uses a comma.
      return amount.ToString("#############0.00").Replace(',', '.');
   }


   private string FormatGender(IPerson client)
   {
      if (client.IsMale)
      {
         return "Male";
      }

      if (client.IsFemale)
      {
         return "Female";
      }

      return "Unknown";
   }


   #endregion

   #region Fields

   /// <summary>
   /// Maximum number of invoices Yuki can have in each xml batch file.
   /// </summary>
   const int _maxInvoicesInBatch = 100;

   int _referenceNumber;

   List<XmlDocument> _xmlDocs;

   #endregion

   #region Assertion Methods

   #endregion

}
