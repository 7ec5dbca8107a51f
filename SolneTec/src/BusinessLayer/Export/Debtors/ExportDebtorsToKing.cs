/*
 * Writes debtors as a comma-separated file in code page 1252 with a header row of nine column
 * names. CreateExportFile registers the headers, adds one line per client from GetClientList and
 * then saves. Each line holds nine values in header order. Debtor codes come from the invoice
 * export, so both exports refer to a client by the same code.
 */
using Norlania.Library.DataTypes;
using System;
using System.Collections.Generic;
using System.Text;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Export.Invoices;

namespace SolneTec.BusinessLayer.Export.Debtors
{
    public class ExportDebtorsToKing : ExportDebtorsToAccountingSystem
    {
        public override void CreateExportFile()
        {
            var csvExporter = new CSVExporter(_fileName);
            csvExporter.CharacterEncoding = System.Text.Encoding.GetEncoding(1252);
            csvExporter.Delimiter = ",";
            csvExporter.ShowColumnNames = true;

            SetExporterFields(csvExporter);
            CreateLines(csvExporter);
            csvExporter.SaveCSVFile();
        }

        protected void SetExporterFields(CSVExporter csvExporter)
        {
            csvExporter.AddCSVField("NAW-nummer");
            csvExporter.AddCSVField("Zoekcode");
            csvExporter.AddCSVField("Vestigingsadres naam 1");
            csvExporter.AddCSVField("Vestigingsadres naam 2");
            csvExporter.AddCSVField("Vestigingsadres straat");
            csvExporter.AddCSVField("Vestigingsadres huisnummer");
            csvExporter.AddCSVField("Vestigingsadres postcode");
            csvExporter.AddCSVField("Vestigingsadres woonplaats");
            csvExporter.AddCSVField("Vestigingsadres landnaam");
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
            //Client naam 1 max 10
            var searchName = client.CompanyName;
            // The search name falls back to the last name when there is no company name, is
            // upper-cased, and is then handed to CreateValidString with 10, e.g. company 'Acme BV'
            // gives 'ACME BV'.
            if (string.IsNullOrEmpty(searchName))
            {
                searchName = client.LastName;
            }
            searchName = searchName.ToUpperInvariant();

            List<string> csvLine = new List<string>();
            csvLine.Add(GetKingDebtorCode(client));
            csvLine.Add(CreateValidString(searchName, 10) );
            // For a private person, name 1 is the formal name and name 2 is a literal pair of
            // double quotes; for a company, name 1 is the company full name and name 2 is the
            // formal name.
            if (string.IsNullOrEmpty(client.CompanyName))
            {
                csvLine.Add( CreateValidString( client.FormalName, 40 ) );
                csvLine.Add("\"\""); //naam 2
            }
            else
            {
                csvLine.Add(CreateValidString(client.CompanyFullName, 40));
                csvLine.Add( CreateValidString( client.FormalName, 40 ) );
            }
            // Street and house number go into separate columns here, whereas the other debtor
            // exports join them with a space.
            csvLine.Add(CreateValidString(client.StreetName, 40));
            csvLine.Add(CreateValidString(client.HouseNumber, 10 ));
            csvLine.Add( CreateValidString(client.PostalCode.StripAllSpaces().ToUpperInvariant(), 40));
            csvLine.Add(CreateValidString(client.City, 40));
            csvLine.Add(CreateValidString( client.Country , 40));

            return csvLine;
        }

        private string GetKingDebtorCode(Client client)
        {
            return ExportInvoicesToKing.GetKingDebtorCode(client.Number);
        }
    }
}
