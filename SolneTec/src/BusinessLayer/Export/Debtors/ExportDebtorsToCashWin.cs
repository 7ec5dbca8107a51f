/*
 * Writes one pipe-delimited line per client from GetClientList to _fileName in code page 1252,
 * with no header row. CreateExportFile sets up the exporter, CreateLines fills it through
 * CreateCsvLine, and SaveCSVFile then writes the file. Each line starts with the bare value "101",
 * and every later value carries a numeric tag such as "102=" or "116=". A given client may lack
 * some tags, so lines can differ in their number of fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Norlania.DataAccess;
using SolneTec.BusinessLayer.Entities;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;

namespace SolneTec.BusinessLayer.Export.Debtors
{
  public class ExportDebtorsToCashWin : ExportDebtorsToAccountingSystem
  {
    public override void CreateExportFile()
    {
      var csvExporter = new CSVExporter(_fileName);
      csvExporter.CharacterEncoding = Encoding.GetEncoding(1252);
      csvExporter.Delimiter = "|";
      csvExporter.ShowColumnNames = false;
      // Fields 104, 106, 108 and 116 are added only when there is data for them, so lines differ
      // in length and the column-count check has to stay off.
      csvExporter.CheckColumnCount = false;
      csvExporter.RemoveDelimitersFromValue = true;
      CreateLines(csvExporter);
      csvExporter.SaveCSVFile();
    }
    
    protected void CreateLines(CSVExporter csvExporter)
    {
      IList<Client> clientList = GetClientList();
      foreach (Client client in clientList)
        csvExporter.AddCSVLine(CreateCsvLine(client));
    }

    private List<string> CreateCsvLine(Client client)
    {
      List<string> line = new List<string>();

      line.Add("101");
      // The debtor code comes in upper case, and GetDebtorCode falls back to "16000" when the
      // client has no number.
      line.Add("101=" + GetDebtorCode(client).ToUpperInvariant());

      // Clients without a company name are searched by last name, which is upper-cased and cut to
      // 10, so "Jansen Bouwbedrijf" gives "JANSEN BOU".
      string searchCode = client.CompanyName;
      if (string.IsNullOrEmpty(searchCode))
        searchCode = client.LastName;
      searchCode = searchCode.ToUpperInvariant();

      line.Add("102=" + StringTools.CutStringOnMaxLength(searchCode, 10));

      // A private client gets only field 103, holding the formal name. A company gets its full
      // name in 103 and the formal name in 104.
      if (string.IsNullOrEmpty(client.CompanyName))
      {
        line.Add("103=" + StringTools.CutStringOnMaxLength(client.FormalName, 35));
      }
      else
      {
        line.Add("103=" + StringTools.CutStringOnMaxLength(client.CompanyFullName, 35));
        line.Add("104=" + StringTools.CutStringOnMaxLength(client.FormalName, 35));
      }
      line.Add("105=" + GetStreetNameWithNumber(client, 35));
      
      string faxNumber = client.GetFirstFaxNumber();
      if (!string.IsNullOrWhiteSpace(faxNumber))
      {
        line.Add("106=" + StringTools.CutStringOnMaxLength(faxNumber, 35).ToUpperInvariant());
      }      

      line.Add("107=" + StringTools.CutStringOnMaxLength(GetPostalCodeWithCity(client), 35).ToUpperInvariant());
      
      string phone = client.GetFirstPhoneOrMobileNumber();
      if (!string.IsNullOrWhiteSpace(phone))
      {
        line.Add("108=" + StringTools.CutStringOnMaxLength(phone, 35).ToUpperInvariant());
      }
            
      // The VAT number is stripped to letters and digits and kept only if more than 2 characters
      // remain. If the first two are not both letters, "NL" is put in front, so "123456789B01"
      // becomes "NL123456789B01" (14 chars, within the 16 cap).
      string btwNumber = StringTools.StripAllNonAlphanumericChars(client.VatNumber);

      if (!string.IsNullOrWhiteSpace(btwNumber) && btwNumber.Length > 2)
      {
        // Colon 116 is 16 chars allowed, char 1 + 2 must contain a country code
        // We need NL in front of...
        if (!char.IsLetter(btwNumber[0]) || !char.IsLetter(btwNumber[1]))
          btwNumber = "NL" + btwNumber;

        line.Add("116=" + StringTools.CutStringOnMaxLength(btwNumber, 16).ToUpperInvariant());
      }

      return line;
    }

    /// <summary>
    /// Keeps the right-most 6 characters of the client number, so "12345678" gives "345678", while
    /// "4711" stays "4711".
    /// </summary>
    private string GetDebtorCode(Client client)
    {
      if (!string.IsNullOrEmpty(client.Number))
      {
        // Populate using debtornumber, in Systemate the code is 6 chars.
        // Take the rigth 6 chars of debtornumber
        if (client.Number.Length > 6)
          return client.Number.Substring(client.Number.Length - 6);
        else
          return client.Number;
      }

      return "16000"; // DebtorCodeDefault
    }

    /// <summary>
    /// When street plus number is too long, only the street is shortened so the house number
    /// survives. With maxLength 35 and house number "12a", the street is cut to 31, giving 31 + 1
    /// space + 3 = 35. If the house number itself is 35 or longer, the whole text is simply cut at
    /// the end.
    /// </summary>
    private string GetStreetNameWithNumber(Client client, int maxLength)
    { 
      string streetName = client.StreetName.Trim();
      string houseNumber = client.HouseNumber.Trim();
      string streetNameWithNumber = string.Format("{0} {1}", streetName, houseNumber).Trim();

      // Totaal is een gecombineerd veld in Systemate.
      if (streetNameWithNumber.Length > maxLength && houseNumber.Length < maxLength)
        streetNameWithNumber = string.Format("{0} {1}", StringTools.CutStringOnMaxLength(streetName, maxLength - houseNumber.Length - 1), houseNumber).Trim();  // one space is min street name     

      return StringTools.CutStringOnMaxLength(streetNameWithNumber, maxLength);
    }

    /// <summary>
    /// Trim drops the joining space when postal code or city is empty, so "1234 AB" with no city
    /// gives "1234 AB".
    /// </summary>
    private string GetPostalCodeWithCity(Client client)
    {
      return string.Format("{0} {1}", client.PostalCode, client.City).Trim();
    }
  }
}
