/*
 * Writes every client from GetClientList to a semicolon-delimited file in the Windows-1252 code
 * page, as a header row of fourteen columns followed by one line per client. The values of each
 * line come from CreateCsvLine in the same order as the names added in SetExporterFields, and the
 * file is saved only after both have run.
 */
using System;
using System.Collections.Generic;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.Export.Debtors
{
    public class ExportDebtorsToReviso : ExportDebtorsToAccountingSystem
    {
        public override void CreateExportFile()
        {
            CSVExporter csvExporter = new CSVExporter(_fileName);
            csvExporter.Delimiter = ";";
            csvExporter.ShowColumnNames = true;
            csvExporter.RemoveDelimitersFromValue = true;
            csvExporter.CharacterEncoding = System.Text.Encoding.GetEncoding(1252);

            SetExporterFields(csvExporter);
            CreateLines(csvExporter);

            csvExporter.SaveCSVFile();
        }
        
        protected void SetExporterFields(CSVExporter csvExporter)
        {
            csvExporter.AddCSVField("CustomerNumber");
            csvExporter.AddCSVField("CustomerGroup");
            csvExporter.AddCSVField("Name");
            csvExporter.AddCSVField("Address1");
            csvExporter.AddCSVField("Postcode");
            csvExporter.AddCSVField("TownCity");
            csvExporter.AddCSVField("Country");
            csvExporter.AddCSVField("Telephone");
            csvExporter.AddCSVField("Email");
            csvExporter.AddCSVField("Access");
            csvExporter.AddCSVField("VAT Zone");
            csvExporter.AddCSVField("Currency");
            csvExporter.AddCSVField("Co. reg. no.");
            csvExporter.AddCSVField("VAT no.");
        }

        protected void CreateLines(CSVExporter csvExporter)
        {
            foreach (Client client in GetClientList())
            {
                csvExporter.AddCSVLine(CreateCsvLine(client));
            }
        }

        /// <summary>
        /// The fourteen values are positional and must stay in the order of SetExporterFields. A
        /// missing Category gives an empty group, while CountryClass is read without a null check.
        /// String concatenation turns a null part into nothing, so street "Main" with no house
        /// number gives "Main " and Trim yields "Main"; both parts missing give "".
        /// </summary>
        private List<string> CreateCsvLine(Client client)
        {
            return new List<string>
            {
                    client.Number,
                    client.Category?.Code ?? string.Empty,
                    client.IsCompany ? client.CompanyFullName : client.FullName,
                    (client.StreetName + " " + client.HouseNumber).Trim(),
                    client.PostalCode,
                    client.City,
                    client.CountryClass.Code,
                    client.GetFirstPhoneOrMobileNumber(),
                    client.GetFirstEmailAddress(),
                    "1",
                    GetVatZone(client).ToString(),
                    _currency.Iso4217,
                    client.TradeRegisterNumber,
                    client.VatNumber
            };
        }

        /// <summary>
        /// OutsideEU is tested first, so a client that is both outside the EU and VAT-free gets
        /// zone 3; only a client with neither flag gets 1.
        /// </summary>
        private int GetVatZone(Client client)
        {
            if (client.OutsideEU)
            {
                return 3;
            }

            if (client.NoVat)
            {
                return 2;
            }

            return 1;
        }
    }
}
