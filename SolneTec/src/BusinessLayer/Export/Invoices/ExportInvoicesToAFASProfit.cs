/*
 * Writes the selected final invoices to a tab-separated file with no header row, one row per
 * accounting line. CreateExportFile sets up the exporter. CreateLines walks each invoice from
 * GetInvoiceList through its accounting lines, and CreateCsvLine maps each line to a fixed list of
 * 19 values.
 */
using System;
using System.Collections.Generic;
using SolneTec.BusinessLayer.Entities;
using Norlania.Library.DataTypes;

namespace SolneTec.BusinessLayer.Export.Invoices
{
	public class ExportInvoicesToAFASProfit : ExportInvoicesToAccountingSystem
	{
		public override void CreateExportFile()
		{
			CSVExporter csvExporter = new CSVExporter(_fileName);

			csvExporter.Delimiter = "\t";
			csvExporter.ShowColumnNames = false;

			// The count of 19 equals the number of values CreateCsvLine builds for each row.
			csvExporter.SetExporterFields(19);

			CreateLines(csvExporter);

			csvExporter.SaveCSVFile();
		}

		protected void CreateLines(CSVExporter csvExporter)
		{
			foreach (FinalInvoice finalInvoice in GetInvoiceList())
			{
				List<AccountingLine> lines = finalInvoice.CreateAccountingLines(false, true, AnonimizeData);

				if (lines.Count != 0)
				{
					foreach (AccountingLine line in lines)
					{
						csvExporter.AddCSVLine(CreateCsvLine(finalInvoice, line));
					}
				}
			}
		}

		/// <summary>
		/// Debit lines carry the debtor code and an empty VAT code. Credit lines carry their own
		/// book number and the VAT code, and their amount is negated so credits show as negative
		/// values.
		/// </summary>
		private List<string> CreateCsvLine(FinalInvoice invoice, AccountingLine line)
		{           
			return new List<string>()
			{
				GetJournalCode(invoice), //056
				(line.IsDebet) ? GetDebtorCode(invoice) : line.BookNumber.ToString(), // 1201  
				invoice.Date.ToString("dd-MM-yyyy"), // 140730
				invoice.Date.ToString("dd-MM-yyyy"), // 140730
				string.Empty,
				StringTools.CutStringOnMaxLength(invoice.Number, 12),// 900846
				(line.IsDebet) ? "D" : "G",
				GetDebtorCode(invoice), // 1201 
				StringTools.CutStringOnMaxLength(line.Description, 120),
                FormatAmount(line.IsDebet ? line.Amount : -line.Amount), // 248,10 
                (line.IsDebet) ? string.Empty : GetVatCode(invoice, line), // "HG_25"
                "0", // 0
                "1", // 1
                "FA",
				string.Empty,
				"N",//Niet relevant voor REST
				"N", // "J" als je klanten volledig wilt administreren in de klant maar credit limiet niet wilt controleren "N" als maandafsluiting moet komen liggen als conceptfactuur
                invoice.Date.Year.ToString(),
                invoice.Date.Month.ToString()
				};  
		}

		private string FormatAmount(decimal amount)
		{
			// Rounds half away from zero before formatting, so 248.105 becomes 248.11. The replace
			// forces a dot separator when the current culture uses a decimal comma.
			amount = decimal.Round(amount, 2, MidpointRounding.AwayFromZero);
			return amount.ToString("########0.00").Replace(',', '.');
		}
	}
}
