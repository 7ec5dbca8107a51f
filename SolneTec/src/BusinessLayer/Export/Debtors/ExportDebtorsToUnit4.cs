/*
 * Writes debtors as a semicolon-separated file with a header row of thirteen column names, leaving
 * the character encoding at the CSVExporter default. CreateExportFile adds the headers, adds one
 * line per client from GetClientList and then saves. CreateCsvLine must return thirteen values in
 * header order; the last four are the same constants for every client.
 */
using Norlania.Library.DataTypes;
using System.Collections.Generic;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.Export.Debtors
{
    public class ExportDebtorsToUnit4 : ExportDebtorsToAccountingSystem
    {
        public override void CreateExportFile()
        {
            var csvExporter = new CSVExporter(_fileName);
            csvExporter.Delimiter = ";";
            csvExporter.ShowColumnNames = true;

            SetExporterFields(csvExporter);
            CreateLines(csvExporter);
            csvExporter.SaveCSVFile();
        }

        protected void SetExporterFields(CSVExporter csvExporter)
        {
            csvExporter.AddCSVField("Debiteurnummer");
            csvExporter.AddCSVField("Zoeknaam");
            csvExporter.AddCSVField("Naam");
            csvExporter.AddCSVField("Adres");
            csvExporter.AddCSVField("Postcode");
            csvExporter.AddCSVField("Plaats");
            csvExporter.AddCSVField("Land");
            csvExporter.AddCSVField("Btw berekenen");
            csvExporter.AddCSVField("E-mail");
            csvExporter.AddCSVField("Journaal code");
            csvExporter.AddCSVField("Code aanmanen");
            csvExporter.AddCSVField("Kortingspercentage");
            csvExporter.AddCSVField("Kredietbeperking code");
        }

        protected void CreateLines(CSVExporter csvExporter)
        {
            var clientList = GetClientList();
            foreach (var client in clientList)
            {
                csvExporter.AddCSVLine(CreateCsvLine(client));
            }
        }

        private List<string> CreateCsvLine(Client client)
        {
            var csvLine = new List<string>();

            #region Basic data
            //now it is a string!
            csvLine.Add(client.Number.StripAllNonDigits());

            // The search key is the company name, or the last name when there is no company name;
            // it then has non-alphanumeric characters stripped, is upper-cased, and is given to
            // CreateValidString with a limit of 8.
            var searchString = client.CompanyName;

            if (string.IsNullOrEmpty(searchString))
            {
                searchString = client.LastName;
            }

            searchString = searchString.StripAllNonAlphanumericChars().ToUpperInvariant();
            csvLine.Add(CreateValidString(searchString, 8));


            // Formal name for persons; for companies, the company full name, plus ', ' and the
            // last name when one is present, with a limit of 40.
            if (string.IsNullOrEmpty(client.CompanyName))
            {
                csvLine.Add(CreateValidString(client.FormalName, 40));
            }
            else
            {
                if (string.IsNullOrEmpty(client.LastName))
                {
                    csvLine.Add(CreateValidString(client.CompanyFullName, 40));
                }
                else
                {
                    csvLine.Add(CreateValidString(client.CompanyFullName + ", " + client.LastName, 40));
                }
            }

            csvLine.Add(CreateValidString(client.StreetName + " " + client.HouseNumber, 40));
            csvLine.Add(CreateValidString(client.PostalCode.StripAllSpaces().ToUpperInvariant(), 10));
            csvLine.Add(CreateValidString(client.City, 30));
            var country = client.CountryClass.Code;
            csvLine.Add(CreateValidString(country, 3));
            #endregion Basic data

            #region Vat Data
            string vatDirective;
            // The VAT flag is 'N' for a client outside the EU without VAT, 'V' for no VAT
            // otherwise, and 'J' when VAT is charged.
            if (client.OutsideEU && client.NoVat)
            {
                vatDirective = "N";
            }
            else
            if (client.NoVat)
            {
                vatDirective = "V";
            }
            else
            {
                vatDirective = "J";
            }
            csvLine.Add(CreateValidString(vatDirective, 1));
            #endregion Vat Data

            #region Email Data
            // The billing email is used unless it is null or whitespace; otherwise the first
            // general email address is used.
            var email = string.Empty;
            if (!string.IsNullOrWhiteSpace(client.BillingEmailAddress))
            {
                email = client.BillingEmailAddress;
            }
            else
            {
                email = client.GetFirstEmailAddress();
            }

            // An address longer than 60 characters is dropped entirely rather than cut, because a
            // shortened address would be wrong; e.g. 61 characters give an empty column, while
            // exactly 60 are kept.
            if (email.Length > 60)
            {
                //Unit4 is very very very strict about emails
                email = string.Empty;
            }

            csvLine.Add(CreateValidString(email, 60));
            #endregion Email Data

            #region ddrekening
            // Journal code 1, reminder flag 'N', discount 0 and credit limit code 0 are written
            // the same for every client.
            csvLine.Add(1.ToString());
            #endregion ddrekening

            #region aanmanen
            csvLine.Add(CreateValidString( "N" , 1));
            #endregion aanmanen

            #region korting
            csvLine.Add(0.ToString());
            #endregion korting

            #region kredietbeperking
            csvLine.Add(0.ToString());
            #endregion kredietbeperking

            return csvLine;
        }
    }
}
