/*
 * Writes the client list as a semicolon-separated CSV file in Windows-1252 with a header row of 34
 * English column names. CreateExportFile configures the exporter, SetExporterFields declares the
 * columns, and CreateLines adds one line per client from CreateCsvLine. Each line fills the same
 * 34 positions in header order, using placeholders for missing postal codes and cities and an
 * empty string for every unused column. Helper methods format booleans, e-mail lists and the
 * language code.
 */
using Norlania.Library.DataTypes;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SolneTec.BusinessLayer.Export.Debtors
{
    public class ExportDebtorsToVismaEAccounting : ExportDebtorsToAccountingSystem
    {
        public override void CreateExportFile()
        {
            CSVExporter csvExporter = new(_fileName);
            csvExporter.Delimiter = ";";
            csvExporter.ShowColumnNames = true;
            // Delimiters are left inside values as they are.
            csvExporter.RemoveDelimitersFromValue = false;
            csvExporter.CharacterEncoding = Encoding.GetEncoding(1252);

            SetExporterFields(csvExporter);
            CreateLines(csvExporter);

            csvExporter.SaveCSVFile();
        }

        /// <summary>
        /// The order of these fields is the column order, and CreateCsvLine must add its values in
        /// exactly the same order.
        /// </summary>
        protected void SetExporterFields(CSVExporter csvExporter)
        {
            csvExporter.AddCSVField("IsActive");
            csvExporter.AddCSVField("CustomerNumber");
            csvExporter.AddCSVField("Name");
            csvExporter.AddCSVField("IsPrivatePerson");
            csvExporter.AddCSVField("CorporateIdentityNumber");
            csvExporter.AddCSVField("InvoiceAddress1");
            csvExporter.AddCSVField("InvoiceAddress2");
            csvExporter.AddCSVField("InvoicePostalCode");
            csvExporter.AddCSVField("InvoiceCity");
            csvExporter.AddCSVField("InvoiceCountryCode");
            csvExporter.AddCSVField("SalesDocumentLanguage");
            csvExporter.AddCSVField("VatNumber");
            csvExporter.AddCSVField("Telephone");
            csvExporter.AddCSVField("MobilePhone");
            csvExporter.AddCSVField("EmailAddress");
            csvExporter.AddCSVField("CcEmailAddresses");
            csvExporter.AddCSVField("WwwAddress");
            csvExporter.AddCSVField("Note");
            csvExporter.AddCSVField("ContactPersonName");
            csvExporter.AddCSVField("ContactPersonEmail");
            csvExporter.AddCSVField("ContactPersonPhone");
            csvExporter.AddCSVField("ContactPersonMobile");
            csvExporter.AddCSVField("TermOfDeliveryName");
            csvExporter.AddCSVField("DeliveryMethodName");
            csvExporter.AddCSVField("DeliveryCustomerName");
            csvExporter.AddCSVField("DeliveryAddress1");
            csvExporter.AddCSVField("DeliveryAddress2");
            csvExporter.AddCSVField("DeliveryPostalCode");
            csvExporter.AddCSVField("DeliveryCity");
            csvExporter.AddCSVField("DeliveryCountryCode");
            csvExporter.AddCSVField("TermsOfPaymentCode");
            csvExporter.AddCSVField("CurrencyCode");
            csvExporter.AddCSVField("PayToAccount");
            csvExporter.AddCSVField("DiscountPercentage");
        }

        protected void CreateLines(CSVExporter csvExporter)
        {
            foreach (Entities.Client client in GetClientList())
                csvExporter.AddCSVLine(CreateCsvLine(client));
        }

        private List<string> CreateCsvLine(Entities.Client client)
        {
            var line = new List<string>();

            // Every exported client is marked active.
            line.Add(FormatBoolean(true));
            line.Add(client.Number);
            line.Add(client.CompanyOrPersonFullName);
            line.Add(FormatBoolean(!client.IsCompany));
            line.Add(client.TradeRegisterNumber);
            line.Add(StringTools.JoinSkipEmpty(" ", client.StreetName, client.HouseNumber));
            line.Add("");
            // Blank postal codes and cities are replaced by the placeholders "0000 AA" and
            // "[PLAATS]" so these columns are never left empty.
            line.Add(FormatString(client.PostalCode, "0000 AA"));
            line.Add(FormatString(client.City, "[PLAATS]"));
            line.Add(client.CountryClass.Code);
            line.Add(GetShortLanguageCode(client.Language));
            line.Add(client.VatNumber);
            line.Add(client.GetFirstPhoneNumber());
            line.Add(client.GetFirstMobileNumber());
            // The main e-mail column takes at most one billing address and the CC column at most
            // five.
            line.Add(FormatEmailAddress(client.BillingEmailAddress, 1));
            line.Add(FormatEmailAddress(client.BillingCCEmailAddress, 5));
            // These fifteen empty strings fill WwwAddress through TermsOfPaymentCode, putting the
            // currency in the CurrencyCode column.
            line.Add("");
            line.Add("");
            line.Add("");
            line.Add("");
            line.Add("");
            line.Add("");
            line.Add("");
            line.Add("");
            line.Add("");
            line.Add("");
            line.Add("");
            line.Add("");
            line.Add("");
            line.Add("");
            line.Add("");
            // The currency is the same for every line and is read from the inherited _currency
            // field.
            line.Add(_currency.Iso4217);
            line.Add("");
            line.Add("");
            return line;
        }

        private string FormatEmailAddress(string emailAddress, int maxAddresses)
        {
            if (string.IsNullOrWhiteSpace(emailAddress))
                return "";

            return StringTools.JoinSkipEmpty(emailAddress.Split(';', ',').Take(maxAddresses), ";");
        }

        private string FormatBoolean(bool b)
        {
            if (!b)
                return "False";

            return "True";
        }

        private string GetShortLanguageCode(Language language)
        {
            string rfc4646 = LanguageTools.Instance.GetRFC4646(language);
            // Tags starting with "X-" are mapped to "nl". All other tags are reduced to their
            // primary language, so "en-GB" would give "en".
            if (rfc4646.StartsWith("X-"))
                return "nl";

            return LanguageTools.GetPrimaryLanguage(rfc4646);
        }

        private string FormatString(string str, string ifEmpty)
        {
            if (string.IsNullOrWhiteSpace(str))
                return ifEmpty;

            return str;
        }
    }
}
