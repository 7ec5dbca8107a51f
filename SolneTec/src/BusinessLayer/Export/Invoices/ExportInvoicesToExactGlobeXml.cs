/*
 * Writes final invoices as Exact Globe eExact XML general-ledger transactions, one GLTransaction
 * per invoice and one GLTransactionLine per accounting line. CreateExportFile gets the invoice
 * list from the base class and splits it into batches of at most 100. CreateBatchFile builds and
 * saves one XML document per batch, and records each saved path in _generatedFiles. The lines of
 * each transaction come from invoice.CreateAccountingLines. Journal, debtor and VAT codes come
 * from base-class helpers, and the VAT code map is set in the constructor. Amounts are written
 * with a dot decimal separator and two decimals, and credit lines are written as negative values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataFilters;

namespace SolneTec.BusinessLayer.Export.Invoices
{
    public class ExportInvoicesToExactGlobeXml : ExportInvoicesToAccountingSystem
    {
        /// <summary>
        /// Upper limit on invoices per XML file. A list of exactly this size still goes into one
        /// file with the unchanged file name.
        /// </summary>
        private const int _maxInvoicesInBatch = 100;

        public ExportInvoicesToExactGlobeXml() : base()
        {
            // Default journal code for this export. The base class helper GetJournalCode(invoice)
            // supplies the code actually written into each Journal element.
            DefaultJournalCode = "70";

            UsesVatCodes = true;
            // Zero, ShiftedInsideEU and NoVatOutsideEU share code "0", so the exported VAT code
            // alone does not tell these three cases apart.
            DefaultVatCodes = new DefaultVatCodes()
            {
                Zero = "0",
                Low = "1",
                High = "2",
                ShiftedInsideEU = "0",
                NoVatOutsideEU = "0"
            };
        }
        public override void CreateExportFile()
        {
            // Reset on every call, so the list only holds the files written by the latest export.
            _generatedFiles = new List<string>();
            var invoiceList = GetInvoiceList();
            // With 100 or fewer invoices, one file is written under _fileName as given. Larger
            // lists get numbered files from CreateBatchFileName.
            if (invoiceList.Count() <= _maxInvoicesInBatch)
            {
                CreateBatchFile(_fileName, invoiceList);
            }
            else
            {
                // Example: 250 invoices give file 01 with 100 invoices, file 02 with 100 and file
                // 03 with 50. The last file is written after the loop by the remainder check.
                var batch = new List<FinalInvoice>(_maxInvoicesInBatch);
                int batchNumber = 0;
                foreach (FinalInvoice invoice in invoiceList)
                {
                    batch.Add(invoice);
                    if (batch.Count == _maxInvoicesInBatch)
                    {
                        batchNumber++;
                        CreateBatchFile(CreateBatchFileName(_fileName, batchNumber), batch);
                        batch.Clear();
                    }
                }
                // Writes the final partial batch. It is skipped when the count is an exact
                // multiple of 100, so no empty trailing file is made.
                if (batch.Count > 0)
                {
                    batchNumber++;
                    CreateBatchFile(CreateBatchFileName(_fileName, batchNumber), batch);
                }
            }
        }
        /// <summary>
        /// Builds one eExact document with a GLTransactions element holding the invoices that
        /// produce accounting lines, saves it to batchFileName and records that path.
        /// </summary>
        private void CreateBatchFile(string batchFileName, IEnumerable<FinalInvoice> batch)
        {
            XmlDocument xmlDocument = CreateEmptyXmlDocumentWithDeclaration();
            XmlElement rootElement = CreateRootElement(xmlDocument);

            var glTransactionsElement = xmlDocument.CreateElement("GLTransactions");
            foreach (FinalInvoice invoice in batch)
            {
                // The flags passed here are fixed for this export, and AnonimizeData from the base
                // class decides whether client data is masked.
                var lines = invoice.CreateAccountingLines(false, true, AnonimizeData);
                // An invoice with no accounting lines is left out entirely. A batch where none of
                // the invoices has lines still produces a file with an empty GLTransactions
                // element.
                if (lines.Count() == 0)
                {
                    continue;
                }
                XmlElement glTransactionElement = CreateGLTransaction(xmlDocument, invoice, lines);
                glTransactionsElement.AppendChild(glTransactionElement);
            }
            rootElement.AppendChild(glTransactionsElement);

            // The root is appended after the XML declaration that
            // CreateEmptyXmlDocumentWithDeclaration inserted, so the declaration stays first in
            // the saved file.
            xmlDocument.AppendChild(rootElement);
            xmlDocument.Save(batchFileName);
            _generatedFiles.Add(batchFileName);
        }
        /// <summary>
        /// Puts the batch number, padded to at least two digits, before a forced .xml extension in
        /// the same directory. Example: "out\export.xml" with batch 3 gives "out\export03.xml", and
        /// batch 100 gives "export100.xml".
        /// </summary>
        private string CreateBatchFileName(string fileName, int batchNumber)
        {
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
            string directory = Path.GetDirectoryName(fileName) ?? string.Empty;
            return Path.Combine(directory, fileNameWithoutExtension + batchNumber.ToString("00") + ".xml");
        }
        /// <summary>
        /// The XmlDocument has no root element yet, so DocumentElement is null and InsertBefore
        /// adds the declaration as the first child.
        /// </summary>
        private XmlDocument CreateEmptyXmlDocumentWithDeclaration()
        {
            var xmlDocument = new XmlDocument();
            var xmlDeclaration = xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);
            xmlDocument.InsertBefore(xmlDeclaration, xmlDocument.DocumentElement);
            var namespaceManager = new XmlNamespaceManager(xmlDocument.NameTable);
            namespaceManager.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            return xmlDocument;
        }
        /// <summary>
        /// Creates the eExact root element with an xsi:noNamespaceSchemaLocation attribute that
        /// points at the eExact-XML.xsd schema. It does not add the element to the document.
        /// </summary>
        private XmlElement CreateRootElement(XmlDocument doc)
        {
            var schemeAttribute = doc.CreateAttribute("xsi", "noNamespaceSchemaLocation", "http://www.w3.org/2001/XMLSchema-instance");
            schemeAttribute.Value = "eExact-XML.xsd";
            XmlElement element = doc.CreateElement("eExact");
            element.SetAttributeNode(schemeAttribute);
            return element;
        }
        /// <summary>
        /// Creates the transaction header (type 20 sales entry, journal, invoice date) and then
        /// adds the accounting lines, numbered from 1 in list order.
        /// </summary>
        private XmlElement CreateGLTransaction(XmlDocument doc, FinalInvoice invoice, List<AccountingLine> accountingLines)
        {
            XmlElement glTransactionElement = doc.CreateElement("GLTransaction");
            // The entry number keeps only the digits of the invoice number. Example: "AB-123"
            // becomes "123".
            glTransactionElement.Attributes.Append(XmlTools.CreateXmlAttribute(doc, "entry", StringTools.StripAllNonDigits(invoice.Number)));

            XmlElement transactionTypeElement = doc.CreateElement("TransactionType");
            transactionTypeElement.Attributes.Append(XmlTools.CreateXmlAttribute(doc, "number", "20"));
            transactionTypeElement.AppendChild(XmlTools.CreateXmlTextElement(doc, "Description", "Sales entry"));

            XmlElement journalElement = doc.CreateElement("Journal");
            journalElement.Attributes.Append(XmlTools.CreateXmlAttribute(doc, "code", GetJournalCode(invoice)));
            journalElement.AppendChild(XmlTools.CreateXmlTextElement(doc, "Description", "Verkoopboek"));

            glTransactionElement.AppendChild(transactionTypeElement);
            glTransactionElement.AppendChild(journalElement);
            // The escaped hyphens keep the date as yyyy-MM-dd in any culture.
            glTransactionElement.AppendChild(XmlTools.CreateXmlTextElement(doc, "Date", invoice.Date.ToString(@"yyyy\-MM\-dd")));

            int transactionLineNumber = 1;
            foreach (AccountingLine line in accountingLines)
            {
                XmlElement lineElement = CreateGLTransactionLine(doc, invoice, line, transactionLineNumber);
                glTransactionElement.AppendChild(lineElement);
                transactionLineNumber++;
            }
            return glTransactionElement;
        }
        /// <summary>
        /// Builds one ledger line. Debit lines get a ForeignAmount block, credit lines get a
        /// negated amount plus a VAT block, and debtors-book lines also get an Account element for
        /// the client.
        /// </summary>
        private XmlElement CreateGLTransactionLine(XmlDocument doc, FinalInvoice invoice, AccountingLine line, int lineNumber)
        {
            XmlElement glTransactionLineElement = doc.CreateElement("GLTransactionLine");
            // Type of GLTransactionLine: 20 = normal; 80 = opening line
            glTransactionLineElement.Attributes.Append(XmlTools.CreateXmlAttribute(doc, "type", "20"));
            // GLTransactionLine type: 0 = normal; 1 = compensation
            glTransactionLineElement.Attributes.Append(XmlTools.CreateXmlAttribute(doc, "linetype", "0"));
            glTransactionLineElement.Attributes.Append(XmlTools.CreateXmlAttribute(doc, "line", lineNumber.ToString()));

            glTransactionLineElement.AppendChild(XmlTools.CreateXmlTextElement(doc, "Date", invoice.Date.ToString(@"yyyy\-MM\-dd")));

            // The line's VAT type, account type and amount handling all depend on the same two
            // facts: whether the line is in a VAT book and whether it is a debit.
            glTransactionLineElement.AppendChild(XmlTools.CreateXmlTextElement(doc, "VATType", GetVatType(line)));
            XmlElement glAccountElement = doc.CreateElement("GLAccount");
            glAccountElement.Attributes.Append(XmlTools.CreateXmlAttribute(doc, "code", line.BookNumber.ToString()));
            glAccountElement.Attributes.Append(XmlTools.CreateXmlAttribute(doc, "type", GetGLAccountType(line)));
            glTransactionLineElement.AppendChild(glAccountElement);
            glTransactionLineElement.AppendChild(XmlTools.CreateXmlTextElement(doc, "Description", line.Description));

            // Books are compared by configuration key, so only lines booked on the debtors ledger
            // get an Account element.
            if (line.Book.ConfigurationKey == AccountingBook.Debtors.ConfigurationKey)
            {
                XmlElement accountElement = doc.CreateElement("Account");
                accountElement.Attributes.Append(XmlTools.CreateXmlAttribute(doc, "code", GetDebtorCode(invoice)));
                // The Name child is only added when the invoice has a client id and a loaded
                // Client. Otherwise the Account element carries just the debtor code.
                if (!Guid.Empty.Equals(invoice.ClientId) && invoice.Client != null)
                {
                    Client client = invoice.Client;
                    if (AnonimizeData)
                    {
                        // Masks the client data when AnonimizeData is set, before the name is
                        // taken from it.
                        client = client.Anonimize();
                    }
                    // Companies are exported by company name, others by formal name.
                    accountElement.AppendChild(XmlTools.CreateXmlTextElement(doc, "Name", client.IsCompany ? client.CompanyName : client.FormalName));
                }
                glTransactionLineElement.AppendChild(accountElement);
            }

            XmlElement amountElement = doc.CreateElement("Amount");
            XmlElement currencyElement = doc.CreateElement("Currency");
            currencyElement.Attributes.Append(XmlTools.CreateXmlAttribute(doc, "code", "EUR"));
            amountElement.AppendChild(currencyElement);
            // Credit lines are written with a negative sign. Example: a credit of 121.00 becomes
            // Value -121.00, while a debit stays positive.
            decimal amount = line.Amount;
            if (!line.IsDebet)
            {
                amount *= -1;
            }
            amountElement.AppendChild(XmlTools.CreateXmlTextElement(doc, "Value", FormatAmount(amount)));
            // Only credit lines carry the VAT block. The VAT base amount is the book's negated
            // VatBaseAmount for VAT-book lines, or the line's own negated amount for other lines
            // with a non-zero VAT percentage.
            if (!line.IsDebet)
            {
                // Deduced VAT
                XmlElement vatElement = doc.CreateElement("VAT");
                vatElement.Attributes.Append(XmlTools.CreateXmlAttribute(doc, "code", GetVatCode(invoice, line)));
                vatElement.AppendChild(XmlTools.CreateXmlTextElement(doc, "Description", GetVatDescription(line)));
                amountElement.AppendChild(vatElement);
                if (AccountingBookTools.IsVatBook(line.Book))
                {
                    amountElement.AppendChild(XmlTools.CreateXmlTextElement(doc, "VATBaseAmount", FormatAmount(-1 * line.VatBaseAmount)));
                }
                else if (line.VatPercentage != 0)
                {
                    amountElement.AppendChild(XmlTools.CreateXmlTextElement(doc, "VATBaseAmount", FormatAmount(amount)));
                }
            }
            glTransactionLineElement.AppendChild(amountElement);

            // Only debit lines repeat the amount as a EUR ForeignAmount with rate 1.
            if (line.IsDebet)
            {
                XmlElement foreignAmountElement = doc.CreateElement("ForeignAmount");
                XmlElement foreignCurrencyElement = doc.CreateElement("Currency");
                foreignCurrencyElement.Attributes.Append(XmlTools.CreateXmlAttribute(doc, "code", "EUR"));
                foreignAmountElement.AppendChild(foreignCurrencyElement);
                foreignAmountElement.AppendChild(XmlTools.CreateXmlTextElement(doc, "Value", FormatAmount(amount)));
                foreignAmountElement.AppendChild(XmlTools.CreateXmlTextElement(doc, "Rate", "1"));
                glTransactionLineElement.AppendChild(foreignAmountElement);
            }
            
            return glTransactionLineElement;
        }
        private string GetVatType(AccountingLine line)
        {
            // A = Auto (All calculated VAT types are used)
            // S = Sales (Auto will be processed into Sales)
            // P = Purchases (Auto will be processed into Purchases)
            // L = Reverse charges (Auto will be processed into Reverse charges)
            // I = VAT specification only. Not used for calculations and only available in combination with the VATNumber element
            // V = Process as VAT entry, incl. VAT-amount
            // E = VAT amounts are excluded

            if (AccountingBookTools.IsVatBook(line.Book))
            {
                // The VAT-book test comes first, so a VAT line is always A, whether it is a debit
                // or a credit.
                return "A";
            }
            // A non-VAT credit line with a VAT percentage is V. Debit lines and zero-VAT credit
            // lines fall through to S.
            if (!line.IsDebet && line.VatPercentage != 0)
            {
                return "V";
            }
            return "S";
        }
        /// <summary>
        /// Gives a Dutch description: "Geen btw" at zero percent, otherwise the printable
        /// percentage followed by "exclusief".
        /// </summary>
        private string GetVatDescription(AccountingLine line)
        {
            if (line.VatPercentage == 0)
            {
                return "Geen btw";
            }
            return "Btw " + NorlaniaToStringConverter.PercentageToPrintableString(line.VatPercentage) + " exclusief";
        }
        /// <summary>
        /// Same order as GetVatType: the VAT book decides first, then debit versus credit, so a
        /// VAT-book debit line gets 24 and not 20.
        /// </summary>
        private string GetGLAccountType(AccountingLine line)
        {
            if (AccountingBookTools.IsVatBook(line.Book))
            {
                // Exact Globe account type 24 = VAT type
                return "24";
            }
            if (line.IsDebet)
            {
                // Exact Globe account type 20 = Debtor type
                return "20";
            }
            // Exact Globe account type 110 = Finance_Sales type
            return "110";
        }
        /// <summary>
        /// Example: 12.345 becomes "12.35" and -0.005 becomes "-0.01". The pattern has no grouping
        /// separators and keeps at least one integer digit, so 0.5 becomes "0.50".
        /// </summary>
        private string FormatAmount(decimal amount)
        {
            amount = decimal.Round(amount, 2, MidpointRounding.AwayFromZero);
            // The pattern is formatted in the current culture, so a decimal comma is swapped for a
            // dot.
            return amount.ToString("#############0.00").Replace(',', '.');
        }
    }
}
