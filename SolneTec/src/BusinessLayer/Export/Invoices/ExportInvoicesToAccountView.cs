/*
 * Exports final invoices as XML files with a VFPData root holding one dj_sale element per
 * accounting line, saved as Windows-1252. CreateExportFile first adds the suffix to the file name.
 * With more than 100 invoices it then splits them into numbered batch files. CreateBatchFile
 * builds and saves each document and records its path in _generatedFiles. CreateBatchFileName
 * strips the suffix from the already-suffixed name and adds it back, so the suffix must be added
 * before batching starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;
using System.IO;

namespace SolneTec.BusinessLayer.Export.Invoices
{
    public class ExportInvoicesToAccountView : ExportInvoicesToAccountingSystem
    {
        /// <summary>
        /// Added to the base file name; CreateBatchFileName strips it and puts it back after the
        /// batch number.
        /// </summary>
        string _fileSufix = "_dj_sale";

        const int _maxInvoicesInBatch = 100; // beperking van Accoview om max. GDS error te voorkomen, eerst 1000, nu 250, zaterdag 100, 

        public override void CreateExportFile()
        {
            // Reset on every export so it lists only the files written by this call.
            _generatedFiles = new List<string>();

            _fileName = AddSufixToFileName(_fileSufix, _fileName);

            var invoices = GetInvoiceList();

            // Up to 100 invoices go into one file under the suffixed name, with no batch number.
            // For example, 250 invoices give batch files 01 and 02 with 100 each and file 03 with
            // the remaining 50.
            if (invoices.Count() <= _maxInvoicesInBatch)
            {
                CreateBatchFile(_fileName, invoices);
            }
            else
            {
                List<FinalInvoice> batch = new List<FinalInvoice>(_maxInvoicesInBatch);
                int batchNumber = 0;

                foreach (var invoice in invoices)
                {
                    batch.Add(invoice);

                    if (batch.Count == _maxInvoicesInBatch)
                    {
                        batchNumber++;
                        string batchFileName = CreateBatchFileName(_fileName, batchNumber);
                        CreateBatchFile(batchFileName, batch);
                        // The list is reused for the next batch; CreateBatchFile has finished
                        // enumerating it by then.
                        batch.Clear();
                    }
                }

                // Writes the last partial batch; skipped when the count is an exact multiple of
                // 100.
                if (batch.Count > 0)
                {
                    batchNumber++;
                    string batchFileName = CreateBatchFileName(_fileName, batchNumber);
                    CreateBatchFile(batchFileName, batch);
                }
            }
        }

        private void CreateBatchFile(string batchFileName, IEnumerable<FinalInvoice> batch)
        {
            XmlDocument doc = CreateEmptyXmlDocumentWithDeclaration();

            XmlElement root = CreateRootElement(doc);

            foreach (FinalInvoice invoice in batch)
			{
				var invoiceLines = invoice.CreateAccountingLines(false, false, AnonimizeData);

				// Invoices without accounting lines add nothing, yet the file is still written
				// even if every invoice in the batch is empty.
				if (invoiceLines.Count == 0)
					continue;

				// Only the first line of each invoice gets the invoice number in ext_desc; later
				// lines leave it empty.
				bool isFirstLine = true;

				foreach (var line in invoiceLines)
				{
					XmlElement invoiceElement = CreateInvoiceElement(doc, invoice, line, isFirstLine);
					isFirstLine = false;

					root.AppendChild(invoiceElement);
				}
			}

            doc.AppendChild(root);

            XmlTools.SaveAsWindows1252(doc, batchFileName);

            _generatedFiles.Add(batchFileName);
        }

        private XmlDocument CreateEmptyXmlDocumentWithDeclaration()
        {
            XmlDocument doc = new XmlDocument();
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");

            return doc;
        }

        /// <summary>
        /// export_dj_sale.xml with batch 2 gives export02_dj_sale.xml in the same folder, and the
        /// extension is always set to .xml.
        /// </summary>
        private string CreateBatchFileName(string fileName, int batchNumber)
        {
            string result = Path.GetFileNameWithoutExtension(fileName);
            result = StringTools.RemoveEnd(result, _fileSufix);
            result += batchNumber.ToString("00");
            result += _fileSufix;
            result += ".xml";
            result = Path.Combine(Path.GetDirectoryName(fileName), result);

            return result;
        }

        XmlElement CreateRootElement(XmlDocument doc)
        {
            // The xsi prefix and URI produce xsi:noNamespaceSchemaLocation on the root, pointing
            // at the dj_sale schema.
            XmlAttribute ns = doc.CreateAttribute("xsi", "noNamespaceSchemaLocation", "http://www.w3.org/2001/XMLSchema-instance");
            ns.Value = "http://www.accountsoftware.nl/COM-Talk_Dj_sale.xsd";

            XmlElement transaction = doc.CreateElement("VFPData");
            transaction.SetAttributeNode(ns);

            return transaction;
        }

        /// <summary>
        /// Children are appended in a fixed order, so ext_desc is created empty before trn_date and
        /// only filled in afterwards when this is the invoice's first line.
        /// </summary>
        private XmlElement CreateInvoiceElement(XmlDocument doc, FinalInvoice invoice, AccountingLine line, bool isFirstLine)
        {
            XmlElement invoiceElement = doc.CreateElement("dj_sale");

            invoiceElement.AppendTextChild("trnuid", StringTools.CutStringOnMaxLength(line.Id.ToString(), 8)); // hele getal, valt samen met boekstuknr # 914002
            invoiceElement.AppendTextChild("busobj", "DJ2S");
            
            var subnr = GetDebtorCode(invoice);
            invoiceElement.AppendTextChild("sub_nr", StringTools.CutStringOnMaxLength(subnr, 10));//AccountView heeft max. 10. We kunnen debiteurnr in ander geheugen voor gebruikers (alleen code) //271
            
			
            invoiceElement.AppendTextChild("inv_nr", CreateInvNr(invoice));
			

			XmlNode factuurOmschrijving = invoiceElement.AppendChild(doc.CreateElement("ext_desc"));

            var node = invoiceElement.AppendChild(doc.CreateElement("trn_date"));
            node.InnerText = invoice.Date.ToString(@"yyyy\-MM\-dd");

            if (isFirstLine)
            {                                                
                factuurOmschrijving.InnerText = StringTools.CutStringOnMaxLength(invoice.Number, 40);
            }

            invoiceElement.AppendTextChild("gross_flg", "false"); // inclusiefBTW

            invoiceElement.AppendTextChild("comment1", StringTools.CutStringOnMaxLength(invoice.Memo, int.MaxValue));

            string accountnr = line.BookNumber.ToString();

            invoiceElement.AppendTextChild("acct_nr", StringTools.CutStringOnMaxLength(accountnr, 10));

            invoiceElement.AppendTextChild("trn_desc", StringTools.CutStringOnMaxLength(line.Description, 40));

            invoiceElement.AppendTextChild("amount", FormatAmount(line.Amount));

			// The vat_code element is always present but stays empty for debit lines or when no
			// VAT code is found.
			XmlNode btwCode = invoiceElement.AppendChild(doc.CreateElement("vat_code"));

			if (!line.IsDebet && !string.IsNullOrEmpty(GetVatCode(invoice, line)))
			{
				btwCode.InnerText = GetVatCode(invoice, line);
			}

			// Computed as percentage times amount, so 0.21 × 100.00 gives 21.00.
			invoiceElement.AppendTextChild("vat_amt", FormatAmount(line.VatPercentage * line.Amount));
			
            invoiceElement.AppendTextChild("cost_code", "ALG");// algemeen = "ALG", algemeen = "GEN", Dit is een soort van grootboekkostenplaats die zeker aanwezig moet zijn bij het boeken van facturen. DIT MOET DUS ALTIJD MEEGEGEVEN WORDEN ZELFDE PROBLEEM UITKOMST WERKVOORRAAD

            return invoiceElement;
        }

        private string FormatAmount(decimal amount)
        {
            amount = decimal.Round(amount, 2, MidpointRounding.AwayFromZero);
            // Rounds half away from zero to two decimals and forces a dot separator, so 12.345
            // becomes 12.35.
            return amount.ToString("#############0.00").Replace(',', '.');
        }

        /// <summary>
        /// Longer numbers keep their last 10 characters, so 202400012345 becomes 2400012345;
        /// shorter numbers pass unchanged.
        /// </summary>
        private string CreateInvNr(Invoice invoice)
        {
            string invoiceNumber = invoice.Number;

            if (invoiceNumber.Length <= 10)
            {
                return invoiceNumber;
            }
            else
            {
                return invoiceNumber.Substring(invoiceNumber.Length - 10);
            }
        }
    }
}
