using Norlania.Library.DataTypes;
using System;
using System.Collections.Generic;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.Export.Invoices;

/// <summary>
/// Class to export invoices to CashWin compatible csv files
/// </summary>
public class ExportInvoicesToCashWin : ExportInvoicesToAccountingSystem
{

   #region Constructor(s)

   public ExportInvoicesToCashWin()
   {
      DefaultJournalCode = "VERKF";
   }

   #endregion

   #region Methods

   /// <summary>
   /// Method to create a the invoice exports in CashWin format.
   /// </summary>
   public override void CreateExportFile()
   {
      var csvExporter = new CSVExporter(_fileName);
      // Code page 1252 is used for the output encoding.
      csvExporter.CharacterEncoding = System.Text.Encoding.GetEncoding(1252);
      csvExporter.Delimiter = "|";
      csvExporter.ShowColumnNames = false;
      // Some lines have fewer than 20 columns, so the column count check is turned off.
      csvExporter.CheckColumnCount = false;        // <-- Not all lines have 20 columns
      csvExporter.RemoveDelimitersFromValue = true;

      CreateLines(csvExporter);

      csvExporter.SaveCSVFile();
   }


   protected void CreateLines(CSVExporter csvExporter)
   {
      // If no previous number is stored, numbering starts at last month's number times 10000, e.g.
      // 70000 in August.
      var uniqueCashInvoiceNumber = Configuration.Instance.GetSettingAsInteger("AccountingLastCashNumber", DateTime.Today.AddMonths(-1).Month * 10000);

      var allInvoices = GetInvoiceList();
      foreach (var invoice in allInvoices)
      {
         var accountingLines = invoice.CreateAccountingLines(false, true, AnonimizeData);
         // An invoice without accounting lines uses no booking number.
         if (accountingLines.Count == 0)
         {
            continue;
         }

         foreach (var line in accountingLines)
         {
            csvExporter.AddCSVLine(CreateCsvLine(uniqueCashInvoiceNumber, invoice, line));
         }

         // Elke factuur moet ook een uniek nummer hebben.
         uniqueCashInvoiceNumber++;
      }
      // Het laatste gebruikte unieke nummer wegschrijven in de Configuration. Als dan de nieuwe export uitgevoerd wordt kan er op verder gegaan worden met een uniek nummer.
      Configuration.Instance.SetOfficeSetting("AccountingLastCashNumber", uniqueCashInvoiceNumber);
   }


   private List<string> CreateCsvLine(int uniqueCashInvoiceNumber, FinalInvoice invoice, AccountingLine line)
   {
      var amount = line.Amount;
      if (!line.IsDebet)
      {
         // Credit lines are written as negative amounts.
         amount *= decimal.MinusOne;
      }

      var csvLine = new List<string>
      {
         "301", // Invoice code
         "302=" + invoice.Date.ToString("yyMMdd"), // Invoice date
         $"901={GetJournalCode(invoice)}", // journaal
         "303=" + uniqueCashInvoiceNumber.ToString("000000"),  // Invoice number
         "309=" + Create309value(invoice), // Invoice number
         "201=" + line.BookNumber,   // Account code of the cash book
         "307=" + FormatAmount(amount), //BE
         "345=" + StringTools.CutStringOnMaxLength(line.Description, 100),  // Invoice description
         "101=" + GetDebtorCode(invoice), // debtor code
         "306=" + Create306value(invoice)
      };

      return csvLine;
   }


   private string Create309value(Invoice invoice)
   {
      // Only the last six digits of the invoice number are used.
      return StringTools.GetLastXDigits(invoice.Number, 6);
   }


   private string Create306value(Invoice invoice)
   {
      var txtCD = invoice.CaseNumbers;
      if (!AnonimizeData)
      {
         var client = invoice.Client;
         if (string.IsNullOrEmpty(client.CompanyName))
         {
            txtCD += " " + client.LastName;
         }
         else
         {
            txtCD += " " + client.CompanyName;
         }
      }

      return StringTools.CutStringOnMaxLength(txtCD, 25);    // Maximaal mogelijke velden bekijken bij de opties van Cashwin 10 tm 29 karakters
   }


   private string FormatAmount(decimal amount)
   {
      amount = decimal.Round(amount, 2, MidpointRounding.AwayFromZero);
      // The amount is written in cents without a separator, e.g. -12.345 becomes -1235.
      return ((int)(amount * 100)).ToString();
   }


   #endregion

   #region Assertion Methods

   #endregion

   #region Fields

   #endregion
}
