/*
 * Exports final invoices as Exact Online GLTransactions XML files, one file for up to 100 invoices
 * and numbered files beyond that. CreateExportFile opens a data transaction, splits the invoice
 * list into batches and hands each batch to CreateBatchFile, which writes it out and records the
 * path in _generatedFiles. PrepareXmlDocument builds one GLTransaction per invoice from the
 * invoice's accounting lines. Each accounting line becomes a GLTransactionLine with its amount,
 * VAT data and, for the debtor line, the client's account details. Amounts and dates are formatted
 * to fixed, culture-independent strings.
 */
using System.Collections.Generic;

using System.Linq;
using System.Xml;

using Norlania.DataAccess.DataCommands;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;

using SolneTec.BusinessLayer.Entities;
using SolneTec.Modules.Documents;
using System;

namespace SolneTec.BusinessLayer.Export.Invoices
{
    /// <summary>
    /// Export to the Exact accounting program
    /// </summary>
    public class ExportInvoicesToExactOnline:ExportInvoicesToAccountingSystem
    {
        /// <summary>
        /// Upper bound on invoices per XML file; a list of exactly this size still goes to a single
        /// unnumbered file.
        /// </summary>
        private const int _maxInvoicesInBatch = 100;

        /// <summary>
        /// Set this to true if you want to include the PDF document of the invoice in the export
        /// </summary>
        public bool IncludePdfDocument = false;

        /// <summary>
        /// Sets this exporter's base defaults: journal code "70", and VAT code strings for each VAT
        /// category, used because UsesVatCodes is true.
        /// </summary>
        public ExportInvoicesToExactOnline():base()
        {
            DefaultJournalCode = "70";
            UsesVatCodes = true;
            DefaultVatCodes = new DefaultVatCodes()
            {
                Zero = "0",
                Low = "1",
                High = "2",
                ShiftedInsideEU = "0",
                NoVatOutsideEU = "0"
            };
        }

        /// <summary>
        /// The transaction is committed in the finally block, so it is committed even when writing
        /// a batch throws. With 250 invoices and _fileName "out.xml", the loop writes "out-01.xml"
        /// and "out-02.xml" with 100 invoices each, and the remainder check writes "out-03.xml"
        /// with 50. _generatedFiles is reset first, so it lists only this run's files.
        /// </summary>
        public override void CreateExportFile()
        {
            try
            {
                _generatedFiles = new List<string>();
                DataCommandFactory.Instance.BeginTransaction();
                var invoiceList = GetInvoiceList();
                // Count() walks the list once and the foreach below walks it again, so both passes
                // see the same sequence of invoices.
                if (invoiceList.Count() <= _maxInvoicesInBatch)
                {
                    CreateBatchFile(_fileName, invoiceList);
                }
                else
                {
                    List<FinalInvoice> batch = new List<FinalInvoice>(_maxInvoicesInBatch);
                    int batchNumber = 0;
                    foreach (var invoice in invoiceList)
                    {
                        batch.Add(invoice);
                        if (batch.Count == _maxInvoicesInBatch)
                        {
                            batchNumber++;
                            CreateBatchFile(CreateBatchFileName(_fileName, batchNumber), batch);
                            batch.Clear();
                        }
                    }

                    // Writes the final partial batch; when the count is an exact multiple of the
                    // batch size this is empty and no extra file is made.
                    if (batch.Count > 0)
                    {
                        batchNumber++;
                        CreateBatchFile(CreateBatchFileName(_fileName, batchNumber), batch);
                    }
                }
            }
            finally
            {
                DataCommandFactory.Instance.CommitTransaction();
            }
        }

        /// <summary>
        /// Writes the batch as UTF-8 to the given path and only then records the path, so a failed
        /// save leaves it out of _generatedFiles.
        /// </summary>
        public void CreateBatchFile(string batchFileName, IEnumerable<FinalInvoice> batch)
        {
            var xmlDoc = PrepareXmlDocument(batch);
            xmlDoc.SaveAsUtf8(batchFileName);
            _generatedFiles.Add(batchFileName);
        }

        /// <summary>
        /// Returns the xml (=GLTransactions) containing the invoices
        /// </summary>
        public XmlDocument PrepareXmlDocument(IEnumerable<FinalInvoice> finalInvoices)
        {
            /// Create an XML element for gltransactions
            /// Loop over the invoices
            /// - Create a new GLTransaction element within gltransactions for each invoice with accounting lines

            XmlDocument doc = CreateEmptyXmlDocumentWithDeclaration();
            // The root element is attached to the document only after GLTransactions is filled, at
            // the end of this method.
            XmlElement rootElement = CreateRootElement(doc);
            XmlElement gltransactions = doc.CreateElement("GLTransactions");

            foreach (var invoice in finalInvoices)
            {
                // Invoices that produce no accounting lines are skipped, so an empty or
                // all-skipped batch still gives a valid eExact root with an empty GLTransactions
                // element.
                List<AccountingLine> accountingLines = invoice.CreateAccountingLines(false, true, AnonimizeData);
                if (accountingLines.Count == 0)
                {
                    continue;
                }

                XmlElement gltransaction = CreateGLTransaction(doc, invoice, accountingLines);
                gltransactions.AppendChild(gltransaction);
            }

            rootElement.AppendChild(gltransactions);
            doc.AppendChild(rootElement);

            return doc;
        }

        /// <summary>
        /// Keeps the directory and base name, appends the batch number padded to at least two
        /// digits, and always uses ".xml". Example: "C:\exp\inv.txt" with batch 3 gives
        /// "C:\exp\inv-03.xml"; batch 100 gives "inv-100.xml".
        /// </summary>
        private string CreateBatchFileName(string fileName, int batchNumber)
        {
            string part1 = System.IO.Path.GetFileNameWithoutExtension(fileName);
            string part2 = string.Format("{0}-{1:D2}.xml", part1, batchNumber);
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileName), part2);
        }

        private XmlDocument CreateEmptyXmlDocumentWithDeclaration()
        {
            XmlDocument doc = new XmlDocument();
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("xsi", @"http://www.w3.org/2001/XMLSchema-instance");
            return doc;
        }

        private XmlElement CreateRootElement(XmlDocument doc)
        {
            // Creates the xsi:noNamespaceSchemaLocation attribute in the XML Schema instance
            // namespace, pointing at "eExact-XML.xsd", for the eExact root.
            XmlAttribute xsiAttribute = doc.CreateAttribute("xsi", "noNamespaceSchemaLocation", @"http://www.w3.org/2001/XMLSchema-instance");
            xsiAttribute.Value = "eExact-XML.xsd";
            XmlElement rootElement = doc.CreateElement("eExact");
            rootElement.SetAttributeNode(xsiAttribute);
            return rootElement;
        }

        /// <summary>
        /// Child order is TransactionType, Journal, Date, optional Document, then the lines
        /// numbered from 1 in accounting-line order.
        /// </summary>
        private XmlElement CreateGLTransaction(XmlDocument doc, FinalInvoice invoice, List<AccountingLine> accountingLines)
        {
            XmlElement gltransaction = doc.CreateElement("GLTransaction");

            // The entry number keeps only the digits of the invoice number, e.g. "INV-0042"
            // becomes "0042".
            gltransaction.SetAttribute("entry", StringTools.StripAllNonDigits(invoice.Number));

            XmlElement transactionType = doc.CreateElement("TransactionType");
            // A negative invoice total selects transaction type "21", otherwise "20".
            transactionType.SetAttribute("number", invoice.TotalAmount < 0M ? "21" : "20");
            transactionType.AppendTextChild("Description", "Sales entry");

            // Single requires exactly one debtor line; zero or several matches throw
            // InvalidOperationException and stop the whole export.
            var debtorAccountingLine = accountingLines.Single(line => line.Book.ConfigurationKey == AccountingBook.Debtors.ConfigurationKey);
            string debtorsBook = debtorAccountingLine.BookNumber.ToString();
            XmlElement transactionJournal = CreateJournalElement(doc, invoice, debtorsBook);

            gltransaction.AppendChild(transactionType);
            gltransaction.AppendChild(transactionJournal);

            gltransaction.AppendTextChild("Date", FormatDate(invoice.Date));

            XmlElement documentElement = CreateDocument(doc, invoice);
            if (documentElement != null)
            {
                // This seems odd, but the Document element must be third!
                gltransaction.AppendChild(documentElement);
            }

            int lineNumber = 1;

            foreach (var accountingLine in accountingLines)
            {
                XmlElement invoiceLine = CreateGLTransactionLine(doc, invoice, accountingLine, lineNumber);
                gltransaction.AppendChild(invoiceLine);
                lineNumber++;
            }

            return gltransaction;
        }

        /// <summary>
        /// Returns null, which means no Document element, when PDF inclusion is off, data is
        /// anonymised, or the invoice has no PDF. Otherwise it embeds the whole PDF as Base64 in an
        /// Attachment, together with a subject, document type and the debtor's account code.
        /// </summary>
        private XmlElement CreateDocument(XmlDocument doc, FinalInvoice invoice)
        {
            if (!IncludePdfDocument || _anonimizeData)
            {
                return null;
            }

            Document pdfDocument = invoice.GetPdfFileIfExists();
            if (pdfDocument == null)
            {
                return null;
            }

            XmlElement documentType = doc.CreateElement("DocumentType");
            documentType.SetAttribute("number", "10"); // 10 is a Sales invoice

            XmlElement account = doc.CreateElement("Account");
            account.SetAttribute("code", GetDebtorCode(invoice));

            XmlElement attachment = doc.CreateElement("Attachment");
            attachment.AppendTextChild("Name", pdfDocument.Name);
            attachment.AppendTextChild("BinaryData", FolderManagement.FileToBase64String(pdfDocument.FullPath));
            XmlElement attachments = doc.CreateElement("Attachments");
            attachments.AppendChild(attachment);

            XmlElement documentForGltransaction = doc.CreateElement("Document");
            documentForGltransaction.AppendTextChild("Subject", "Factuur " + invoice.Number);
            documentForGltransaction.AppendChild(documentType);
            documentForGltransaction.AppendChild(account);
            documentForGltransaction.AppendChild(attachments);
            return documentForGltransaction;
        }

        /// <summary>
        /// The journal code comes from GetJournalCode for the invoice. The description is fixed.
        /// </summary>
        private XmlElement CreateJournalElement(XmlDocument doc, FinalInvoice invoice, string debtorsBook)
        {
            XmlElement journal = doc.CreateElement("Journal");
            journal.SetAttribute("code", GetJournalCode(invoice));
            journal.AppendTextChild("Description", "Verkoopboek");
            return journal;
        }

        /// <summary>
        /// Builds one GLTransactionLine. Only the debtor line carries an Account block with client
        /// details. Credit lines are negated and get VAT data, and debit lines get a ForeignAmount
        /// at rate 1 in the same currency.
        /// </summary>
        private XmlElement CreateGLTransactionLine(XmlDocument doc, FinalInvoice invoice, AccountingLine line, int lineNumber)
        {
            XmlElement invoiceline = doc.CreateElement("GLTransactionLine");
            invoiceline.SetAttribute("type", "20");
            invoiceline.SetAttribute("linetype", "0");
            invoiceline.SetAttribute("line", lineNumber.ToString());

            invoiceline.AppendTextChild("Date", FormatDate(invoice.Date));
            invoiceline.AppendTextChild("VATType", GetVatType(line));

            XmlElement glAccount = doc.CreateElement("GLAccount");
            glAccount.SetAttribute("code", line.BookNumber.ToString());
            glAccount.SetAttribute("type", GetGLAccountType(line));
            invoiceline.AppendChild(glAccount);

            invoiceline.AppendTextChild("Description", line.Description);

            if (line.Book.ConfigurationKey == AccountingBook.Debtors.ConfigurationKey)
            {
                XmlElement account = doc.CreateElement("Account");
                account.SetAttribute("code", GetDebtorCode(invoice));

                if (invoice.Client != null)
                {
                    // When anonymising, the client details come from the anonymised copy, so
                    // names, phone and address below are not the real data.
                    var client = AnonimizeData ? invoice.Client.Anonimize() : invoice.Client;

					account.AppendTextChild("Name", client.IsCompany ? client.CompanyName : client.FormalName);

                    string phone = client.GetFirstPhoneOrMobileNumber();
                    account.AppendTextChildIfNotEmpty("Phone", phone);
                    // Contact is added only when a last name exists, and Address only when a city
                    // exists. A missing street or postal code is simply left out, but Country is
                    // always written inside Address.
                    if (!String.IsNullOrEmpty(client.LastName))
                    {
                        XmlElement contact = doc.CreateElement("Contact");
                        contact.AppendTextChildIfNotEmpty("LastName", client.LastName);
                        contact.AppendTextChildIfNotEmpty("FirstName", client.CallName);
                        contact.AppendTextChildIfNotEmpty("Initials", client.Initials);
                        account.AppendChild(contact);
                    }

                    if (!String.IsNullOrEmpty(client.City))
                    {
                        XmlElement address = doc.CreateElement("Address");
                        address.AppendTextChildIfNotEmpty("AddressStreet", client.StreetName);
                        address.AppendTextChildIfNotEmpty("AddressStreetNumber", client.HouseNumberWithoutSuffix);
                        address.AppendTextChildIfNotEmpty("AddressStreetSuffix", client.HouseNumberSuffix);
                        address.AppendTextChildIfNotEmpty("PostalCode", client.PostalCode);
                        address.AppendTextChildIfNotEmpty("City", client.City);
                        XmlElement country = doc.CreateElement("Country");
                        country.SetAttribute("code", client.CountryClass.Code);
                        country.AppendTextChild("Description", client.CountryClass.Full);
                        address.AppendChild(country);
                        account.AppendChild(address);
                    }
					
                    account.AppendTextChildIfNotEmpty("VATNumber", client.VatNumber);
                }
                invoiceline.AppendChild(account);
            }

            XmlElement amount = doc.CreateElement("Amount");
            XmlElement currency = doc.CreateElement("Currency");
            currency.SetAttribute("code", _currency.Iso4217);
            amount.AppendChild(currency);
            decimal lineAmount = line.Amount;
            // Credit amounts are exported as negative values, e.g. a credit of 121.00 becomes
            // "-121.00", while debit amounts keep their sign.
            if (!line.IsDebet)
            {
                lineAmount *= -1;
            }
            amount.AppendTextChild("Value", FormatAmount(lineAmount));

            if (!line.IsDebet)
            {
                XmlElement vat = doc.CreateElement("VAT");
                vat.SetAttribute("code", GetVatCode(invoice, line));
                vat.AppendTextChild("Description", GetVatDescription(invoice, line));
                amount.AppendChild(vat);

                // For a VAT-book line the base is the negated VatBaseAmount; for other credit
                // lines it is the already negated line amount itself.
                amount.AppendTextChild("VATBaseAmount", AccountingBookTools.IsVatBook(line.Book) ? FormatAmount(-1 * line.VatBaseAmount) : FormatAmount(lineAmount));
            }
            invoiceline.AppendChild(amount);

            if (line.IsDebet)
            {
                XmlElement foreignAmount = doc.CreateElement("ForeignAmount");
                XmlElement foreignCurrency = doc.CreateElement("Currency");
                foreignCurrency.SetAttribute("code", _currency.Iso4217);
                foreignAmount.AppendChild(foreignCurrency);
                foreignAmount.AppendTextChild("Value", FormatAmount(lineAmount));
                foreignAmount.AppendTextChild("Rate", "1");
                invoiceline.AppendChild(foreignAmount);
            }

            return invoiceline;
        }

        /// <summary>
        /// Order matters: a VAT-book line is "A" regardless of side; otherwise a credit line with a
        /// non-zero percentage is "V"; all other lines, including every debit line, are "S".
        /// </summary>
        private string GetVatType(AccountingLine line)
        {
            if (AccountingBookTools.IsVatBook(line.Book))
            {
                return "A";
            }

            if (!line.IsDebet && line.VatPercentage != 0)
            {
                return "V";
            }

            return "S";
        }

        /// <summary>
        /// Reverse-charge (NoVat inside the EU) takes precedence over the line's percentage;
        /// otherwise a zero percentage gives "Geen btw", and any other gives the printable
        /// percentage in the text.
        /// </summary>
        private string GetVatDescription(FinalInvoice invoice, AccountingLine line)
        {
            if (invoice.NoVat && !invoice.OutsideEU)
            {
                return "Btw verlegd";
            }

            if (line.VatPercentage == 0)
            {
                return "Geen btw";
            }

            return string.Format("Btw {0} exclusief", NorlaniaToStringConverter.PercentageToPrintableString(line.VatPercentage));
        }

        /// <summary>
        /// VAT-book lines are checked first, so a credit line in a VAT book gets "24", not "110".
        /// </summary>
        private string GetGLAccountType(AccountingLine line)
        {
            if (AccountingBookTools.IsVatBook(line.Book))
            {
                return "24";
            }

            if (!line.IsDebet)
            {
                return "110"; // 110 = Sales revenues
            }

            return "20"; // Debtors
        }

        /// <summary>
        /// Takes the number and returns a string with 2 decimal places.
        /// Always uses a point as decimal separator
        /// </summary>
        private string FormatAmount(decimal amount)
        {
            // The number of decimals is max 2 (we always round to 2 decimals)
            amount = decimal.Round(amount, 2, System.MidpointRounding.AwayFromZero);
            // The format has no group separator and at least one integer digit, e.g. 1234.5
            // becomes "1234.50" and 0.005 is rounded to 0.01, giving "0.01". The replace covers
            // cultures that use a comma as decimal separator.
            var s = amount.ToString("#############0.00");
            // Make sure period is the decimal separator
            return s.Replace(',', '.');
        }

        private string FormatDate(DateTime date)
        {
            // The hyphens are escaped as literals so the culture's date separator is not used,
            // always giving "yyyy-MM-dd".
            return date.ToString(@"yyyy\-MM\-dd");
        }
    }
}
