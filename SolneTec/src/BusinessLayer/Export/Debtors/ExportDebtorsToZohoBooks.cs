/*
 * Writes the client list as a quoted, comma-separated CSV file in Windows-1252 with a header row
 * of eleven column names. CreateExportFile configures the exporter, declares the columns and adds
 * one line per client. CreateCsvLine fills the values in header order, capping most text fields at
 * a maximum length.
 */
using Norlania.Library.DataTypes;
using System.Collections.Generic;
using System.Text;

namespace SolneTec.BusinessLayer.Export.Debtors
{
	public class ExportDebtorsToZohoBooks : ExportDebtorsToAccountingSystem
	{
		public override void CreateExportFile()
		{
			CSVExporter csvExporter = new(_fileName);
			csvExporter.Delimiter = ",";
			csvExporter.ShowColumnNames = true;
			csvExporter.WrapValuesAndHeadersWithQuotes = true;
			csvExporter.CharacterEncoding = Encoding.GetEncoding(1252);

			SetExporterFields(csvExporter);
			CreateLines(csvExporter);

			csvExporter.SaveCSVFile();
		}

		protected void SetExporterFields(CSVExporter csvExporter)
		{
			csvExporter.AddCSVField("Display Name");
			csvExporter.AddCSVField("Company Name");
			csvExporter.AddCSVField("First Name");
			csvExporter.AddCSVField("Last Name");
			csvExporter.AddCSVField("EmailID");
			csvExporter.AddCSVField("Phone");
			csvExporter.AddCSVField("MobilePhone");
			csvExporter.AddCSVField("Billing Address");
			csvExporter.AddCSVField("Billing City");
			csvExporter.AddCSVField("Billing Country");
			csvExporter.AddCSVField("Billing Code");
		}

		protected void CreateLines(CSVExporter csvExporter)
		{
			foreach (Entities.Client client in GetClientList())
				csvExporter.AddCSVLine(CreateCsvLine(client));
		}

		private List<string> CreateCsvLine(Entities.Client client)
		{
			var line = new List<string>
			{
				client.CompanyOrPersonFullName.CutStringOnMaxLength(100),
				client.CompanyFullName.CutStringOnMaxLength(100),
				client.CallName.CutStringOnMaxLength(100),
				client.LastName.CutStringOnMaxLength(100),
				client.GetFirstEmailAddress().CutStringOnMaxLength(250)
			};

			// The first phone number, stripped to digits only, fills both the Phone and
			// MobilePhone columns. For example, "+31 (0)20-123" becomes "31020123".
			string phoneNumber = client.GetFirstPhoneNumber().StripAllNonDigits();
			line.Add(phoneNumber);
			line.Add(phoneNumber);
			line.Add((client.StreetName + " " + client.HouseNumber).CutStringOnMaxLength(500));
			line.Add(client.City.CutStringOnMaxLength(50));
			// The country column uses the client's Country value rather than a country code, and
			// the postal code is the one value added without a length cap.
			line.Add(client.Country.CutStringOnMaxLength(50));
			line.Add(client.PostalCode);
			return line;
		}
	}
}
