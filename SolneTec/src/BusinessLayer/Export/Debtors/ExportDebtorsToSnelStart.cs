/*
 * Writes a semicolon-separated CSV in code page 1252 with a header row of eight columns, one line
 * per client from GetClientList. For a company, fldNaam holds the company name and
 * fldContactpersoon the person's full name. For a private client, the full name goes in fldNaam
 * and the contact column stays empty. Values are written without truncation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Norlania.DataAccess;
using SolneTec.BusinessLayer.Entities;
using Norlania.Library.DataTypes;

namespace SolneTec.BusinessLayer.Export.Debtors
{
  public class ExportDebtorsToSnelStart : ExportDebtorsToAccountingSystem
  {
    public override void CreateExportFile()
    {
      var csvExporter = new CSVExporter(_fileName);
      csvExporter.Delimiter = ";";
      csvExporter.ShowColumnNames = true;
      csvExporter.RemoveDelimitersFromValue = true;
      csvExporter.CharacterEncoding = Encoding.GetEncoding(1252);
      SetExporterFields(csvExporter);
      CreateLines(csvExporter);
      csvExporter.SaveCSVFile();
    }

    protected void SetExporterFields(CSVExporter csvExporter)
    {
      // The order of these fields must match the order of the values added in CreateCsvLine.
      csvExporter.AddCSVField("fldRelatiecode");
      csvExporter.AddCSVField("fldNaam");
      csvExporter.AddCSVField("fldContactpersoon");
      csvExporter.AddCSVField("fldAdres");
      csvExporter.AddCSVField("fldPostcode");
      csvExporter.AddCSVField("fldPlaats");
      csvExporter.AddCSVField("fldLandCode");
      csvExporter.AddCSVField("fldBtwNummer");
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
      line.Add(client.Number);
      if (client.IsCompany)
      {
        line.Add(client.CompanyFullName);
        line.Add(client.FullName);
      }
      else
      {
        line.Add(client.FullName);
        line.Add(string.Empty);
      }
      // Trim removes the joining space when the house number or street is empty.
      line.Add((client.StreetName + " " + client.HouseNumber).Trim());
      line.Add(client.PostalCode);
      line.Add(client.City);
      line.Add(client.CountryClass.Code);
      line.Add(client.VatNumber);
      return line;
    }
  }
}
