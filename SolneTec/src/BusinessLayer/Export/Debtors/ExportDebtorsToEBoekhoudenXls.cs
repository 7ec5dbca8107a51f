/*
 * Exports the client list as an Excel workbook: a header row of seven Dutch column titles, then
 * one row per client starting at row 1. CreateExportFile writes the header, fills the rows and
 * saves the workbook.
 */
using SolneTec.BusinessLayer.Export.XLSXExport;

namespace SolneTec.BusinessLayer.Export.Debtors
{
    public class ExportDebtorsToEBoekhoudenXls : ExportDebtorsToAccountingSystem
    {
        public override void CreateExportFile()
        {
            var document = new ExcelWorkbook();

            SetExporterFields(document);
            CreateLines(document);

            // _fileName is passed by ref, so Save can replace the stored file name.
            document.Save(ref _fileName, true);
        }

        protected void SetExporterFields(IExcelDocument document)
        {
            document.WriteCell(0, 0, "Lidnummer");
            document.WriteCell(0, 1, "Naam");
            document.WriteCell(0, 2, "Geslacht");
            document.WriteCell(0, 3, "Aanhef");
            document.WriteCell(0, 4, "Adres");
            document.WriteCell(0, 5, "Postcode");
            document.WriteCell(0, 6, "Plaats");
        }

        protected void CreateLines(IExcelDocument document)
        {
            // Starts at 1 because row 0 holds the header written by SetExporterFields.
            int lineNumber = 1;

            foreach (var client in GetClientList())
            {
                CreateLine(lineNumber, client, document);
                lineNumber++;
            }
        }

        private void CreateLine(int lineNumber, Entities.Client client, IExcelDocument document)
        {
            document.WriteCell(lineNumber, 0, client.Number);
            document.WriteCell(lineNumber, 1, client.IsCompany ? client.CompanyFullName : client.LastNameFirstName);
            // The gender cell is empty for an unknown gender, "v" for female and "m" for any other
            // known gender.
            document.WriteCell(lineNumber, 2, client.UnknownGender ? string.Empty : client.IsFemale ? "v" : "m");
            document.WriteCell(lineNumber, 3, string.Empty);
            // A client without a house number gets a trailing space after the street name.
            document.WriteCell(lineNumber, 4, client.StreetName + " " + client.HouseNumber);
            document.WriteCell(lineNumber, 5, client.PostalCode);
            document.WriteCell(lineNumber, 6, client.City);
        }
    }
}
