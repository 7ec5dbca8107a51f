/*
 * Writes a header-less CSV in code page 1252 with 53 columns, one line per client from
 * GetClientList. SetExporterFields registers the columns in a fixed order, and CreateCsvLine must
 * add exactly one value per column in that same order. Only a few columns are filled: number,
 * name, address, postal code, city, country, search code, currency, contact person, gender,
 * initials, VAT number and the export date. All other columns are left empty. Text values go
 * through CreateValidString, each with its own maximum length.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Norlania.DataAccess;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.Export.Debtors
{
  public class ExportDebtorsToExactGlobeCsv : ExportDebtorsToAccountingSystem
  {
    public override void CreateExportFile()
    {
      // Column names are registered but hidden, so the file starts directly with client data.
      var csvExporter = new CSVExporter(_fileName) {ShowColumnNames = false, CharacterEncoding = Encoding.GetEncoding(1252)};
      SetExporterFields(csvExporter);
      CreateLines(csvExporter);
      csvExporter.SaveCSVFile();
    }

    /// <summary>
    /// The order and count here must match the values added in CreateCsvLine. Adding, removing or
    /// moving a field means making the same change there, or values shift into the wrong columns.
    /// </summary>
    protected void SetExporterFields(CSVExporter csvExporter)
    {
      csvExporter.AddCSVField("debnr");
      csvExporter.AddCSVField("naam");
      csvExporter.AddCSVField("adres1");
      csvExporter.AddCSVField("adres2");
      csvExporter.AddCSVField("postcode");
      csvExporter.AddCSVField("woonpl");
      csvExporter.AddCSVField("landcode");
      csvExporter.AddCSVField("debzk");
      csvExporter.AddCSVField("valcode");
      csvExporter.AddCSVField("telnr");
      csvExporter.AddCSVField("faxnr");
      csvExporter.AddCSVField("cntpers1");
      csvExporter.AddCSVField("mv1");
      csvExporter.AddCSVField("prdcode1");
      csvExporter.AddCSVField("vrlttrs1");
      csvExporter.AddCSVField("functie1");
      csvExporter.AddCSVField("telnrcp1");
      csvExporter.AddCSVField("banknr1");
      csvExporter.AddCSVField("banknaam");
      csvExporter.AddCSVField("empty");
      csvExporter.AddCSVField("postbanknrd");
      csvExporter.AddCSVField("betwijze");
      csvExporter.AddCSVField("tegreknr");
      csvExporter.AddCSVField("dagbknr");
      csvExporter.AddCSVField("aandacht");
      csvExporter.AddCSVField("categorie");
      csvExporter.AddCSVField("fakdebnr");
      csvExporter.AddCSVField("kredlimiet");
      csvExporter.AddCSVField("bether");
      csvExporter.AddCSVField("betcond");
      csvExporter.AddCSVField("blokkeer");
      csvExporter.AddCSVField("verteg");
      csvExporter.AddCSVField("prijslist");
      csvExporter.AddCSVField("ex_artcode");
      csvExporter.AddCSVField("levwijze");
      csvExporter.AddCSVField("korting");
      csvExporter.AddCSVField("datlaanm");
      csvExporter.AddCSVField("layoutcode");
      csvExporter.AddCSVField("taalcode");
      csvExporter.AddCSVField("debsaldolj");
      csvExporter.AddCSVField("crdsaldolj");
      csvExporter.AddCSVField("debsaldosj");
      csvExporter.AddCSVField("credsaldosj");
      csvExporter.AddCSVField("saldontvwd");
      csvExporter.AddCSVField("saldontwvc");
      csvExporter.AddCSVField("omz_ex_lj");
      csvExporter.AddCSVField("omz_in_lj");
      csvExporter.AddCSVField("omz_ex_vj");
      csvExporter.AddCSVField("omz-in_vj");
      csvExporter.AddCSVField("bedrorder");
      csvExporter.AddCSVField("faktoring");
      csvExporter.AddCSVField("btw");
      csvExporter.AddCSVField("datectrl");
    }

    protected void CreateLines(CSVExporter csvExporter)
    {
      IList<Client> clientList = GetClientList();
      foreach (Client client in clientList)
        csvExporter.AddCSVLine(CreateCsvLine(client));
    }
    
    /// <summary>
    /// The 53 values follow the column order of SetExporterFields, and the trailing comments name
    /// the column each empty value belongs to.
    /// </summary>
    private List<string> CreateCsvLine(Client client)
    {
      List<string> line = new List<string>();
      line.Add(CreateValidString(client.Number, 20));
      // Companies are named by their full company name and private clients by last name then first
      // name, capped at 50.
      line.Add(CreateValidString(client.IsCompany ? client.CompanyFullName : client.LastNameFirstName, 50));
      // Street and house number share one 30-character field, and adres2 stays empty.
      line.Add(CreateValidString(client.StreetName + " " + client.HouseNumber, 30));
      line.Add(string.Empty); // adres2
      line.Add(CreateValidString(client.PostalCode, 8));
      line.Add(CreateValidString(client.City, 30));
      line.Add(CreateValidString(client.CountryClass.Code, 3));
      // The search code is limited to 6 characters, matching what GetSearchCode already produces.
      line.Add(CreateValidString(GetSearchCode(client), 6));
      // The currency code comes from the _currency field held by the base class, not from the
      // client.
      line.Add(CreateValidString(_currency.Iso4217, 3));
      line.Add(string.Empty); // telnr
      line.Add(string.Empty); // faxnr
      // Only companies get a contact person, taken from the client's last name. Private clients
      // leave this column empty.
      line.Add(CreateValidString(client.IsCompany ? client.LastName : string.Empty, 30));
      // The gender code is written as-is, without CreateValidString or a length cap.
      line.Add(client.Gender.MVO); // mv1
      line.Add(string.Empty); // prdcode1
      line.Add(CreateValidString(client.Initials, 10));
      line.Add(string.Empty); // functie1
      line.Add(string.Empty); // telnrcp1
      line.Add(string.Empty); // banknr1
      line.Add(string.Empty); // banknaam
      line.Add(string.Empty); // empty
      line.Add(string.Empty); // postbanknrd
      line.Add(string.Empty); // betwijze
      line.Add(string.Empty); // tegreknr
      line.Add(string.Empty); // dagbknr
      line.Add(string.Empty); // aandacht
      line.Add(string.Empty); // categorie
      line.Add(string.Empty); // fakdebnr
      line.Add(string.Empty); // kredlimiet
      line.Add(string.Empty); // bether
      line.Add(string.Empty); // betcond
      line.Add(string.Empty); // blokkeer
      line.Add(string.Empty); // verteg
      line.Add(string.Empty); // prijslist
      line.Add(string.Empty); // ex_artcode
      line.Add(string.Empty); // levwijze
      line.Add(string.Empty); // korting
      line.Add(string.Empty); // datlaanm
      line.Add(string.Empty); // layoutcode
      line.Add(string.Empty); // taalcode
      line.Add(string.Empty); // debsaldolj
      line.Add(string.Empty); // crdsaldolj
      line.Add(string.Empty); // debsaldosj
      line.Add(string.Empty); // credsaldosj
      line.Add(string.Empty); // saldontvwd
      line.Add(string.Empty); // saldontwvc
      line.Add(string.Empty); // omz_ex_lj
      line.Add(string.Empty); // omz_in_lj
      line.Add(string.Empty); // omz_ex_vj
      line.Add(string.Empty); // omz-in_vj
      line.Add(string.Empty); // bedrorder
      line.Add(string.Empty); // faktoring
      // The VAT number is written as stored, not stripped or prefixed, and capped at 20.
      line.Add(CreateValidString(client.VatNumber, 20)); // btw
      // Each line is stamped with the export moment, not a client date, as six digits: day, month
      // and two-digit year with no separators.
      line.Add(DateTime.Now.ToString("ddMMyy")); // datectrl

      return line;
    }

    /// <summary>
    /// Companies are searched by company name and private clients by last name. The name is
    /// stripped to letters and digits, cut to 6 and upper-cased, so "De Vries" gives "DEVRIE".
    /// </summary>
    private string GetSearchCode(Client client)
    {
      string searchCode;
      if (client.IsCompany)
        searchCode = client.CompanyName;
      else
        searchCode = client.LastName;
      searchCode = StringTools.CutStringOnMaxLength(StringTools.StripAllNonAlphanumericChars(searchCode), 6);
      return searchCode.ToUpperInvariant();
    }
  }
}
