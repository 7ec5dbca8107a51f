/*
 * Writes the client list to an Excel workbook. Row 0 holds 51 column headers (columns 0 to 50),
 * and each client from GetClientList fills one row from row 1 on. Most cells are fixed defaults,
 * such as address type "invoice", 30 payment days, credit limit 0, "false" flags and send method
 * "ToFileManager". clientsNumbers links CreateLines and CreateLine: only the first row for a
 * client number is marked as the default address.
 */
using System;
using System.Collections.Generic;
using SolneTec.BusinessLayer.Entities;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Export.XLSXExport;
using SolneTec.BusinessLayer.Export.Invoices;
using SolneTec.Modules.Twinfield;

namespace SolneTec.BusinessLayer.Export.Debtors
{
  public class ExportDebtorsToTwinfieldXls : ExportDebtorsToAccountingSystem
  {
    /// <summary>
    /// Client numbers already written in this export. CreateLines adds each one after its row, so
    /// CreateLine only sees earlier rows.
    /// </summary>
    private List<string> clientsNumbers = new List<string>();

    public override void CreateExportFile()
    {
      // Twinfeld can't import UTF-8 CSV-files. To be available to import into Twinfield we need an XML.
      // http://twinfieldonlinehelp.net/Content/en-GB/398.htm
      // So the easiest solution is to create an Excel-file which is compatible with Twinfield.
      var excelDoc = new ExcelWorkbook(); // If you use ExcelDocument only strings can be written, the rest will be added as 0
      SetExporterFields(excelDoc);
      CreateLines(excelDoc);
      // _fileName is passed by ref, so Save can change the stored file name.
      excelDoc.Save(ref _fileName, true);
    }

    protected void SetExporterFields(IExcelDocument document)
    {
      // Column positions here must match the column indexes written in CreateLine.
      document.WriteCell(0, 0, "Code");
      document.WriteCell(0, 1, "Naam");
      document.WriteCell(0, 2, "Website");
      document.WriteCell(0, 3, "Standaard adres");
      document.WriteCell(0, 4, "Adres type");
      document.WriteCell(0, 5, "Bedrijfsnaam");
      document.WriteCell(0, 6, "T.a.v.");
      document.WriteCell(0, 7, "Adres 1");
      document.WriteCell(0, 8, "Adres 2");
      document.WriteCell(0, 9, "Postcode");
      document.WriteCell(0, 10, "Plaats");
      document.WriteCell(0, 11, "Land");
      document.WriteCell(0, 12, "Telefoon");
      document.WriteCell(0, 13, "Fax");
      document.WriteCell(0, 14, "Btw-nummer");
      document.WriteCell(0, 15, "KvK");
      document.WriteCell(0, 16, "E-mail adres");
      document.WriteCell(0, 17, "Incasso");
      document.WriteCell(0, 18, "Incassocode");
      document.WriteCell(0, 19, "Machtiging");
      document.WriteCell(0, 20, "Eerste incasso");
      document.WriteCell(0, 21, "Ondertekeningsdatum");
      document.WriteCell(0, 22, "Standaardbank");
      document.WriteCell(0, 23, "Tenaamstelling");
      document.WriteCell(0, 24, "Rekeningnummer");
      document.WriteCell(0, 25, "IBAN");
      document.WriteCell(0, 26, "BIC");
      document.WriteCell(0, 27, "Nationale bank id");
      document.WriteCell(0, 28, "Bank naam");
      document.WriteCell(0, 29, "Bank adres");
      document.WriteCell(0, 30, "Bank huisnr");
      document.WriteCell(0, 31, "Bank postcode");
      document.WriteCell(0, 32, "Bank plaats");
      document.WriteCell(0, 33, "Bank state");
      document.WriteCell(0, 34, "Referentie");
      document.WriteCell(0, 35, "Bank land");
      document.WriteCell(0, 36, "Vervaldagen");
      document.WriteCell(0, 37, "E-facturatie");
      document.WriteCell(0, 38, "E-mailadres e-factuur");
      document.WriteCell(0, 39, "Grootboekrekening");
      document.WriteCell(0, 40, "Kredietlimiet");
      document.WriteCell(0, 41, "Kredietbeheerder");
      document.WriteCell(0, 42, "Geblokkeerd");
      document.WriteCell(0, 43, "Gebruiksrecht");
      document.WriteCell(0, 44, "Segmentcode");
      document.WriteCell(0, 45, "Aanmanen");
      document.WriteCell(0, 46, "E-mailadres aanmanen");
      document.WriteCell(0, 47, "Commentaar");
      document.WriteCell(0, 48, "Kortingsartikel");
      document.WriteCell(0, 49, "Verstuurmethode");
      document.WriteCell(0, 50, "E-mailadres verstuurmethode");
    }

    protected void CreateLines(IExcelDocument document)
    {
      int lineNumber = 1;
      IList<Client> clientList = GetClientList();
      foreach (Client client in clientList)
      {
        CreateLine(lineNumber, client, document);
        // Recording the number after CreateLine keeps the current client out of its own duplicate
        // check. Swapping the two lines would mark every row "false".
        clientsNumbers.Add(client.Number);
        lineNumber++;
      }
    }
    
    private void CreateLine(int lineNumber, Client client, IExcelDocument document)
    {
      document.WriteCell(lineNumber, 0, client.Number);
      document.WriteCell(lineNumber, 1, client.IsCompany ? client.CompanyFullName : client.FormalName);
      document.WriteCell(lineNumber, 2, string.Empty);
      // For two rows with number "D100", the first gets "true" as the default address and the
      // second "false".
      document.WriteCell(lineNumber, 3, clientsNumbers.Contains(client.Number) ? "false" : "true");
      document.WriteCell(lineNumber, 4, "invoice");
      // Companies get their full name under Bedrijfsnaam and the formal name under T.a.v. Private
      // clients leave both empty, because their formal name is already in column 1.
      document.WriteCell(lineNumber, 5, client.IsCompany ? client.CompanyFullName : string.Empty);
      document.WriteCell(lineNumber, 6, client.IsCompany ? client.FormalName : string.Empty);
      document.WriteCell(lineNumber, 7, StringTools.JoinSkipEmpty(" ", client.StreetName, client.HouseNumber));
      document.WriteCell(lineNumber, 8, string.Empty);
      document.WriteCell(lineNumber, 9, client.PostalCode);
      document.WriteCell(lineNumber, 10, client.City);
      document.WriteCell(lineNumber, 11, client.CountryClass.Code);
      // Phone, fax and e-mail pass through TwinfieldTools before being written.
      document.WriteCell(lineNumber, 12, TwinfieldTools.GetTwinfieldApprovedPhoneNumber(client.GetFirstPhoneNumber()));
      document.WriteCell(lineNumber, 13, TwinfieldTools.GetTwinfieldApprovedPhoneNumber(client.GetFirstFaxNumber()));
      document.WriteCell(lineNumber, 14, client.VatNumber);
      document.WriteCell(lineNumber, 15, client.TradeRegisterNumber);
      document.WriteCell(lineNumber, 16, TwinfieldTools.GetTwinfieldApprovedEmailAddress(client.GetFirstEmailAddress()));
      document.WriteCell(lineNumber, 17, "false");
      document.WriteCell(lineNumber, 18, string.Empty);
      document.WriteCell(lineNumber, 19, string.Empty);
      document.WriteCell(lineNumber, 20, string.Empty);
      document.WriteCell(lineNumber, 21, string.Empty);
      document.WriteCell(lineNumber, 22, string.Empty);
      document.WriteCell(lineNumber, 23, string.Empty);
      document.WriteCell(lineNumber, 24, string.Empty);
      document.WriteCell(lineNumber, 25, string.Empty);
      document.WriteCell(lineNumber, 26, string.Empty);
      document.WriteCell(lineNumber, 27, string.Empty);
      document.WriteCell(lineNumber, 28, string.Empty);
      document.WriteCell(lineNumber, 29, string.Empty);
      document.WriteCell(lineNumber, 30, string.Empty);
      document.WriteCell(lineNumber, 31, string.Empty);
      document.WriteCell(lineNumber, 32, string.Empty);
      document.WriteCell(lineNumber, 33, string.Empty);
      document.WriteCell(lineNumber, 34, string.Empty);
      document.WriteCell(lineNumber, 35, string.Empty);
      // Payment days and, in column 40, the credit limit are written as numbers, not strings,
      // which is why the workbook class is used.
      document.WriteCell(lineNumber, 36, 30);
      document.WriteCell(lineNumber, 37, "false");
      document.WriteCell(lineNumber, 38, string.Empty);
      // The ledger account is the debtors book number looked up with two empty Guids, then written
      // as text.
      document.WriteCell(lineNumber, 39, AccountingBookTools.Instance.GetBookNumberAsInteger(AccountingBook.Debtors, Guid.Empty, Guid.Empty).ToString());
      document.WriteCell(lineNumber, 40, 0);
      document.WriteCell(lineNumber, 41, string.Empty);
      document.WriteCell(lineNumber, 42, "false");
      document.WriteCell(lineNumber, 43, string.Empty);
      document.WriteCell(lineNumber, 44, string.Empty);
      document.WriteCell(lineNumber, 45, "false");
      document.WriteCell(lineNumber, 46, string.Empty);
      document.WriteCell(lineNumber, 47, string.Empty);
      document.WriteCell(lineNumber, 48, string.Empty);
      document.WriteCell(lineNumber, 49, "ToFileManager");
      document.WriteCell(lineNumber, 50, string.Empty);
    }
  }
}
