/*
 * Writes every client returned by GetClientList to a tab-delimited UTF-8 file with a header row,
 * one line per client. CreateExportFile configures the exporter, adds the eleven column names,
 * adds one data line per client and saves the file, in that order. Each line is built in a private
 * CsvLine whose ToList order has to match the header order, because the exporter receives plain
 * value lists with no column names attached.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Export.Invoices;

namespace SolneTec.BusinessLayer.Export.Debtors
{
    public class ExportDebtorsToBanana : ExportDebtorsToAccountingSystem
    {
        /// <summary>
        /// Headers must be added before any data line and SaveCSVFile called last; a new exporter
        /// is built on each call, so each call writes a complete file to _fileName.
        /// </summary>
        public override void CreateExportFile()
        {
            CSVExporter csvExporter = CreateCsvExporter();
            AddColumnHeaders(csvExporter);
            AddDataLines(csvExporter);
            csvExporter.SaveCSVFile();
        }

        private CSVExporter CreateCsvExporter()
        {
            CSVExporter csvExporter = new CSVExporter(_fileName);
            csvExporter.Delimiter = "\t";
            csvExporter.ShowColumnNames = true;
            csvExporter.RemoveDelimitersFromValue = true;
            csvExporter.CharacterEncoding = Encoding.UTF8;
            return csvExporter;
        }

        /// <summary>
        /// The eleven names added here are positional: CsvLine.ToList must return its values in
        /// this same order, so a column added or moved here needs the same change there.
        /// </summary>
        protected void AddColumnHeaders(CSVExporter csvExporter)
        {
            csvExporter.AddCSVField("Account");
            csvExporter.AddCSVField("Description");
            csvExporter.AddCSVField("BClass");
            csvExporter.AddCSVField("Gr");
            csvExporter.AddCSVField("OrganisationName");
            csvExporter.AddCSVField("FamilyName");
            csvExporter.AddCSVField("Street");
            csvExporter.AddCSVField("PostalCode");
            csvExporter.AddCSVField("Locality");
            csvExporter.AddCSVField("Country");
            csvExporter.AddCSVField("Language");
        }

        private void AddDataLines(CSVExporter csvExporter)
        {
            foreach (Client client in GetClientList())
            {
                AddClient(csvExporter, client);
            }
        }

        private void AddClient(CSVExporter csvExporter, Client client)
        {
            // Looked up from configuration for the debtors book for every client, resolved for
            // this export's employee and company; -1 is passed as the fallback argument of the
            // integer lookup.
            int bookNumber = AccountingBookTools.Instance.GetBookNumberAsInteger(AccountingBook.Debtors, _employeeId, _companyId);
            // Account joins the debtor book number and the client number with a dot; Description
            // uses the company name for companies and the last name otherwise.
            CsvLine csvLine = new CsvLine
            {
                    Account = StringTools.JoinSkipEmpty(".", bookNumber.ToString(), client.Number),
                    Description = "Klant: " + (client.IsCompany ? client.CompanyName : client.LastName), 
                    OrganisationName = client.CompanyFullName,
                    FamilyName = client.LastNameCommaPrefix,
                    Street = StringTools.JoinSkipEmpty(" ", client.StreetName, client.HouseNumber),
                    PostalCode = client.PostalCode,
                    Locality = client.City,
                    Country = client.Country,
                    Language = GetShortLanguageCode(client.Language)
            };
            csvExporter.AddCSVLine(csvLine.ToList());
        }

        private string GetShortLanguageCode(Norlania.Library.DataTypes.Language language)
        {
            // Private-use RFC 4646 tags begin with "X-" and carry no primary language subtag, so
            // they fall back to "nl"; StartsWith here is case-sensitive and matches only the
            // upper-case prefix. Other tags are cut to their primary subtag, such as "en" for
            // "en-GB".
            string rfClanguageCode = LanguageTools.Instance.GetRFC4646(language);
            if (rfClanguageCode.StartsWith("X-"))
            {
                return "nl";
            }

            return LanguageTools.GetPrimaryLanguage(rfClanguageCode);
        }

        /// <summary>
        /// Holds one client's values; BClass and Gr are constants, so every exported client gets
        /// "1" and "10" in those two columns.
        /// </summary>
        private class CsvLine
        {
            public string Account;
            public string Description;
            public const string BClass = "1";
            public const string Gr = "10";
            public string OrganisationName;
            public string FamilyName;
            public string Street;
            public string PostalCode;
            public string Locality;
            public string Country;
            public string Language;

            public List<string> ToList()
            {
                return new List<string>
                {
                        Account,
                        Description,
                        BClass,
                        Gr,
                        OrganisationName,
                        FamilyName,
                        Street,
                        PostalCode,
                        Locality,
                        Country,
                        Language
                };
            }
        }
    }
}
