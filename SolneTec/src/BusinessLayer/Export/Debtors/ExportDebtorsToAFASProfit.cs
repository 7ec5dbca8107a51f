/*
 * Writes the client list as a tab-separated file with no header row, one line per client in a
 * fixed 21-column layout. CreateExportFile sets up the CSVExporter, declares 21 fields, adds a
 * line per client from GetClientList through CreateLines, and then saves. CreateCsvLine fills each
 * position and caps most text values with CutStringOnMaxLength at that column's maximum length.
 */
using Norlania.Library.DataTypes;
using System.Collections.Generic;

namespace SolneTec.BusinessLayer.Export.Debtors
{
    public class ExportDebtorsToAFASProfit : ExportDebtorsToAccountingSystem
    {
        public override void CreateExportFile()
        {
            CSVExporter csvExporter = new(_fileName);
            csvExporter.Delimiter = "\t";
            csvExporter.ShowColumnNames = false;

            // The field count must equal the number of values CreateCsvLine returns, which is 21,
            // so adding or removing a column means changing both places.
            csvExporter.SetExporterFields(21);

            CreateLines(csvExporter);

            csvExporter.SaveCSVFile();
        }

        protected void CreateLines(CSVExporter csvExporter)
        {
            foreach (Entities.Client client in GetClientList())
                csvExporter.AddCSVLine(CreateCsvLine(client));
        }

        private List<string> CreateCsvLine(Entities.Client client)
        {
            // Columns are identified by position only, so the order of this list is the file
            // layout and the empty strings hold the unused columns in place.
            return new List<string>()
            {
                client.Number.CutStringOnMaxLength(16),
                string.Empty,
                client.VatNumber.CutStringOnMaxLength(21),
                string.Empty,
                string.Empty,
                client.NoVat && !client.OutsideEU && !string.IsNullOrWhiteSpace(client.VatNumber) ? "J" : "N",
                (client.IsCompany ? client.CompanyName : client.Surname).CutStringOnMaxLength(10),
                client.FullName.CutStringOnMaxLength(255),
                client.TradeRegisterNumber.CutStringOnMaxLength(30),
                string.Empty,
                client.GetFirstPhoneOrMobileNumber().CutStringOnMaxLength(255),
                client.GetFirstEmailAddress().CutStringOnMaxLength(255),
                string.Empty,
                client.StreetName.CutStringOnMaxLength(60),
                client.HouseNumberWithoutSuffix.CutStringOnMaxLength(5),
                client.HouseNumberSuffix.CutStringOnMaxLength(30),
                client.PostalCode.CutStringOnMaxLength(15),
                client.City.CutStringOnMaxLength(50),
                client.CountryClass.Code,
                string.Empty,
                string.Empty
            };
        }
    }
}
