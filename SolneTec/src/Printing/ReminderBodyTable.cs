/*
 * Builds the body of a payment reminder as a table: optional columns switched on by configuration,
 * then a fixed currency-symbol column and amount column. AddTableColumns stores each column's
 * index in the _act...Index fields, with -1 meaning the column was not added, and writes the
 * header row; every line method afterwards fills only columns whose index is non-negative.
 * Invoice, payment, interest and cost lines all change the running _subtotal, which AddTotalLine
 * prints. BeforePrint resets _subtotal and restarts the invoice and payment enumerators, so it has
 * to run before any line is added.
 */
namespace SolneTec.Printing
{
   using System;
   using System.Collections.Generic;

   using Norlania.Library;
   using Norlania.Library.Printing;
   using Norlania.Library.Converters;

   using SolneTec.BusinessLayer;
   using SolneTec.BusinessLayer.Entities;
   using SolneTec.DatabaseLayer.Enumerations;

   /// <summary>
   /// Fills the table layout from ReminderBody with invoice, payment, interest and cost rows,
   /// keeping _subtotal in step with every row added or removed.
   /// </summary>
   public class ReminderBodyTable: ReminderBody
   {
      /// <summary>
      /// Default widths, used only when the matching ...Width setting gives no value.
      /// </summary>
      private const float cmx_DEFAULT_COLUMN_SPACE = 1.00F;
      private const float cmx_DEFAULT_DATE_WIDTH = 2.50F;
      private const float cmx_DEFAULT_DAYS_WIDTH = 1.50F;
      private const float cmx_DEFAULT_INVOICE_NUMBER_WIDTH = 2.50F;
      private const float cmx_DEFAULT_CONCERNING_WIDTH = 2.50F;
      private const float cmx_DEFAULT_CASE_WIDTH = 2.50F;
      private const float cmx_DEFAULT_YOUR_REFERENCE_WIDTH = 2.50F;

      /// <summary>
      /// Column positions in the table, set by AddTableColumns; -1 means the column is hidden and
      /// its cells are skipped when rows are built.
      /// </summary>
      protected int _actDateIndex = -1;
      protected int _actInvoiceIndex = -1;
      protected int _actDaysIndex = -1;
      protected int _actConcerningIndex = -1;
      protected int _actCaseIndex = -1;
      protected int _actYourReferenceIndex = -1;
      protected int _actEuroIndex = -1;
      protected int _actMoneyIndex = -1;

      /// <summary>
      /// Calls the base first, then zeroes _subtotal so amounts from an earlier print do not carry
      /// over into this one.
      /// </summary>
      public override void BeforePrint(Dictionary<string, string> bodyProperties)
      {
         base.BeforePrint(bodyProperties);

         _subtotal = 0;
         InitializeInvoiceEnumerator();
         InitializePaymentEnumerator();
      }

      protected override void AddTableColumns(PrintableTable table, float cmyTop)
      {
         // Header texts are stored at the column index that AddColumn returns; up to eight columns
         // are added here, six optional and two fixed.
         string[] lines = new string[10];

         // Places the table at the given vertical position and at the body's left margin.
         table.CmyTop = cmyTop;
         table.CmxLeft = _cmxLeftMargin;

         // Maak datum kolom aan
         if (Configuration.Instance.GetSettingAsBoolean("ReminderDateVisible", true))
         {
            // The order of these blocks sets the order in which the columns are added, and so the
            // index each column gets.
            _actDateIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("ReminderDateWidth", cmx_DEFAULT_DATE_WIDTH));
            lines[_actDateIndex] = PrintableObject.SubstituteVariables("[%t.+date%]", this);
         }

         // Maak factuurnummer kolom aan
         if (Configuration.Instance.GetSettingAsBoolean("ReminderInvoiceVisible", true))
         {
            _actInvoiceIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("ReminderInvoiceWidth", cmx_DEFAULT_INVOICE_NUMBER_WIDTH));
            lines[_actInvoiceIndex] = PrintableObject.SubstituteVariables("[%t.+invoice%]", this);
         }

         // Maak Aantal dagen kolom aan
         if (Configuration.Instance.GetSettingAsBoolean("ReminderDaysVisible", true))
         {
            // The day count is centred, unlike the other optional columns.
            _actDaysIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("ReminderDaysWidth", cmx_DEFAULT_DAYS_WIDTH), TextAlignment.Center);
            lines[_actDaysIndex] = PrintableObject.SubstituteVariables("[%t.+days%]", this);
         }

         // Maak Betreft kolom aan
         if (Configuration.Instance.GetSettingAsBoolean("ReminderConcerningVisible", true))
         {
            _actConcerningIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("ReminderConcerningWidth", cmx_DEFAULT_CONCERNING_WIDTH));
            lines[_actConcerningIndex] = PrintableObject.SubstituteVariables("[%t.+concerning%]", this);
         }

         // Maak Case kolom aan
         if (Configuration.Instance.GetSettingAsBoolean("ReminderCaseVisible", true))
         {
            _actCaseIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("ReminderCaseWidth", cmx_DEFAULT_CASE_WIDTH));
            lines[_actCaseIndex] = PrintableObject.SubstituteVariables("[%t.+case%]", this);
         }

         // Maak Your reference kolom aan
         if (Configuration.Instance.GetSettingAsBoolean("ReminderYourReferenceVisible", false))
         {
            // This column is the only optional one whose visibility setting defaults to false, so
            // it stays hidden unless the setting is present and true.
            _actYourReferenceIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("ReminderYourReferenceWidth", cmx_DEFAULT_YOUR_REFERENCE_WIDTH));
            lines[_actYourReferenceIndex] = PrintableObject.SubstituteVariables("[%t.+yourreference%]", this);
         }

         // The currency and amount columns are added unconditionally, so their indexes are always
         // valid after this method and the line methods write them without a check; the currency
         // column has an empty header.
         _actEuroIndex = table.AddColumn(_cmxEuroWidth, TextAlignment.Center);
         lines[_actEuroIndex] = string.Empty;
         _actMoneyIndex = table.AddColumn(_cmxMoneyColumnWidth, TextAlignment.Center);
         lines[_actMoneyIndex] = PrintableObject.SubstituteVariables("[%t.+amount%]", this);

         // AddRow takes one cell per column, so the header texts are copied into an array exactly
         // ColCount long.
         string[] tuple = new string[table.ColCount];
         for (int col = 0; col < table.ColCount; ++col)
            tuple[col] = lines[col];
         table.AddRow(tuple, TABLE_HEAD_STYLE, PrintableTable.Border.Below);

      }


      /// <summary>
      /// Writes one invoice row and adds its total to _subtotal; cells of hidden columns stay null.
      /// </summary>
      protected override void AddInvoiceLine(PrintableTable table, FinalInvoice invoice)
      {
         string[] tuple = new string[table.ColCount];

         if (_actDateIndex >= 0)
            tuple[_actDateIndex] = NorlaniaToStringConverter.DateToString(invoice.Date);
         if (_actInvoiceIndex >= 0)
            tuple[_actInvoiceIndex] = invoice.Number;
         // The day count is the whole days from the invoice date to the reminder date: an invoice
         // of 1 March on a reminder of 31 March shows 30, and an invoice dated after the reminder
         // gives a negative number.
         if (_actDaysIndex >= 0)
            tuple[_actDaysIndex] = _reminder.Date.Subtract(invoice.Date).Days.ToString();
         if (_actConcerningIndex >= 0)
            tuple[_actConcerningIndex] = invoice.Concerning;
         if (_actCaseIndex >= 0)
            tuple[_actCaseIndex] = invoice.CaseNumbers; 
         if (_actYourReferenceIndex >= 0)
            tuple[_actYourReferenceIndex] = invoice.YourReference; 

         tuple[_actEuroIndex] = Configuration.Instance.CurrencySymbol;
         tuple[_actMoneyIndex] = NorlaniaToStringConverter.MoneyToPrintableString(invoice.TotalAmount, _reminder.Language);

         // The start date is taken from any invoice added while the running subtotal is exactly
         // zero: after BeforePrint this is the first invoice, and it happens again when earlier
         // rows net to zero, e.g. an invoice of 100 followed by a payment of 100.
         if (_subtotal == 0)
            _startDate = invoice.Date;

         _subtotal += invoice.TotalAmount;

         table.AddRow(tuple, "");

      }

      /// <summary>
      /// Undoes an invoice row by subtracting its amount, calling table.RemoveRow and appending a
      /// total line that shows the reduced subtotal.
      /// </summary>
      protected override void RemoveInvoiceLine(PrintableTable table, FinalInvoice invoice)
      {
         _subtotal -= invoice.TotalAmount;

         table.RemoveRow();
         this.AddTotalLine(table);
      }

      /// <summary>
      /// Writes a payment row as a negative amount and subtracts it from _subtotal, e.g. a payment
      /// of 250 on a subtotal of 1000 leaves 750. The invoice and description cells depend on the
      /// payment type: credits with or without a linked credit invoice, third-party account
      /// payments, and all other types.
      /// </summary>
      protected override void AddPaymentLine(PrintableTable table, Payment payment)
      {
         string[] tuple = new string[table.ColCount];

         if (_actDateIndex >= 0)
            tuple[_actDateIndex] = NorlaniaToStringConverter.DateToString(payment.Date);

         if (payment.Type == PaymentType.Credited)
         {
            // A credit with no linked credit invoice gets a generic translated label and empty
            // description cells.
            if (payment.CreditInvoiceId == Guid.Empty)
            {
               if (_actInvoiceIndex >= 0)
                  tuple[_actInvoiceIndex] = PrintableObject.SubstituteVariables("[%t.creditinvoice%]", this);
               if (_actConcerningIndex >= 0)
                  tuple[_actConcerningIndex] = string.Empty;
               if (_actCaseIndex >= 0)
                  tuple[_actCaseIndex] = string.Empty;
               if (_actYourReferenceIndex >= 0)
                  tuple[_actYourReferenceIndex] = string.Empty;
            }
            else
            {
               // With a linked credit invoice, the row shows that invoice's number, subject, case
               // numbers and reference instead of those of the paid invoice.
               FinalInvoice inv = new FinalInvoice(payment.CreditInvoiceId);

               if (_actInvoiceIndex >= 0)
                  tuple[_actInvoiceIndex] = inv.Number;
               if (_actConcerningIndex >= 0)
                  tuple[_actConcerningIndex] = inv.Concerning;
               if (_actCaseIndex >= 0)
                  tuple[_actCaseIndex] = inv.CaseNumbers;
               if (_actYourReferenceIndex >= 0)
                  tuple[_actYourReferenceIndex] = inv.YourReference;
            }
         }
         else if (payment.Type == PaymentType.ThirdPartyAccount)
         {
            // Third-party account payments show the paid invoice's number with a fixed translated
            // description in place of its subject.
            FinalInvoice inv = new FinalInvoice(payment.InvoiceId);
            if (_actInvoiceIndex >= 0)
               tuple[_actInvoiceIndex] = inv.Number;
            if (_actConcerningIndex >= 0)
               tuple[_actConcerningIndex] = PrintableObject.SubstituteVariables("[%t.settledescrowfund%]", this);
            if (_actCaseIndex >= 0)
               tuple[_actCaseIndex] = string.Empty;
            if (_actYourReferenceIndex >= 0)
               tuple[_actYourReferenceIndex] = string.Empty;
         }
         else
         {
            // Every other payment type shows the paid invoice's number with a generic payment
            // description.
            FinalInvoice inv = new FinalInvoice(payment.InvoiceId);
            if (_actInvoiceIndex >= 0)
               tuple[_actInvoiceIndex] = inv.Number;
            if (_actConcerningIndex >= 0)
               tuple[_actConcerningIndex] = PrintableObject.SubstituteVariables("[%t.payment%]", this);
            if (_actCaseIndex >= 0)
               tuple[_actCaseIndex] = string.Empty;
            if (_actYourReferenceIndex >= 0)
               tuple[_actYourReferenceIndex] = string.Empty;
         }

         // Counted the same way as for invoices, from the payment date to the reminder date.
         if (_actDaysIndex >= 0)
            tuple[_actDaysIndex] = _reminder.Date.Subtract(payment.Date).Days.ToString();

         tuple[_actEuroIndex] = Configuration.Instance.CurrencySymbol;
         // The amount is printed as the minus symbol, a space, then the formatted amount, while
         // _subtotal is reduced by the unsigned amount.
         tuple[_actMoneyIndex] = Configuration.Instance.MinusSymbol + " " + NorlaniaToStringConverter.MoneyToPrintableString(payment.Amount, _reminder.Language);

         _subtotal -= payment.Amount;

         table.AddRow(tuple, "");
      }

      /// <summary>
      /// Reverses AddPaymentLine by adding the amount back, removing a row and appending a total
      /// line with the restored subtotal.
      /// </summary>
      protected override void RemovePaymentLine(PrintableTable table, Payment payment)
      {
         _subtotal += payment.Amount;

         table.RemoveRow();
         this.AddTotalLine(table);
      }

      /// <summary>
      /// Prints the current _subtotal with a border above; subtotal picks the subtotal or total
      /// label. The label is written into the date column, so when that column is hidden the row
      /// has no label.
      /// </summary>
      protected override void AddTotalLine(PrintableTable table, bool subtotal = true)
      {
         string[] tuple = new string[table.ColCount];

         if (_actDateIndex >= 0)
            tuple[_actDateIndex] = subtotal ? PrintableObject.SubstituteVariables("[%t.+subtotal%]", this) : PrintableObject.SubstituteVariables("[%t.+total%]", this);
         if (_actInvoiceIndex >= 0)
            tuple[_actInvoiceIndex] = string.Empty;
         if (_actDaysIndex >= 0)
            tuple[_actDaysIndex] = string.Empty;
         if (_actConcerningIndex >= 0)
            tuple[_actConcerningIndex] = string.Empty;
         if (_actCaseIndex >= 0)
            tuple[_actCaseIndex] = string.Empty;
         if (_actYourReferenceIndex >= 0)
            tuple[_actYourReferenceIndex] = string.Empty;

         tuple[_actEuroIndex] = Configuration.Instance.CurrencySymbol;
         tuple[_actMoneyIndex] = NorlaniaToStringConverter.MoneyToPrintableString(_subtotal, _reminder.Language);

         table.AddRow(tuple, TOTAL_LINE_STYLE, PrintableTable.Border.Above);
      }

      /// <summary>
      /// Adds an interest row only when the reminder's interest costs are above zero, dated on the
      /// reminder date, and adds them to _subtotal.
      /// </summary>
      protected override void AddLegalInterestLine(PrintableTable table)
      {
         if (_reminder.InterestCosts > 0)
         {
            string[] tuple = new string[table.ColCount];

            if (_actDateIndex >= 0)
               tuple[_actDateIndex] = NorlaniaToStringConverter.DateToString(_reminder.Date);

            // The two contract methods get the contract interest label; every other method,
            // including the default StatutoryEffectiveCompound, gets the legal interest label.
            InterestMethod method = Configuration.Instance.GetSettingAsEnum<InterestMethod>("ReminderLegalInterestMethod", InterestMethod.StatutoryEffectiveCompound);

            if (_actInvoiceIndex >= 0)
               if (method == InterestMethod.ContractEffectiveCompound || method == InterestMethod.ContractSimpleInterestPerFullMonth)
                  tuple[_actInvoiceIndex] = PrintableObject.SubstituteVariables("[%t.+contractinterest%]", this);
               else
                  tuple[_actInvoiceIndex] = PrintableObject.SubstituteVariables("[%t.+legalinterest%]", this);
            if (_actDaysIndex >= 0)
               tuple[_actDaysIndex] = string.Empty;
            if (_actConcerningIndex >= 0)
               tuple[_actConcerningIndex] = string.Empty;
            if (_actCaseIndex >= 0)
               tuple[_actCaseIndex] = string.Empty;
            if (_actYourReferenceIndex >= 0)
               tuple[_actYourReferenceIndex] = string.Empty;

            tuple[_actEuroIndex] = Configuration.Instance.CurrencySymbol;
            tuple[_actMoneyIndex] = NorlaniaToStringConverter.MoneyToPrintableString(_reminder.InterestCosts, _reminder.Language);

            _subtotal += _reminder.InterestCosts;

            table.AddRow(tuple, "", PrintableTable.Border.None, 0, int.MaxValue, true);
         }
      }

      /// <summary>
      /// Adds up to two rows, administration costs and then collection costs; each is written and
      /// added to _subtotal only when its amount is above zero, and both are dated on the reminder
      /// date.
      /// </summary>
      protected override void AddAdministrationCostsLine(PrintableTable table)
      {
         if (_reminder.AdministrationCosts > 0)
         {
            string[] tuple = new string[table.ColCount];

            if (_actDateIndex >= 0)
               tuple[_actDateIndex] = NorlaniaToStringConverter.DateToString(_reminder.Date);
            if (_actInvoiceIndex >= 0)
               tuple[_actInvoiceIndex] = PrintableObject.SubstituteVariables("[%t.+administrationcosts%]", this);
            if (_actDaysIndex >= 0)
               tuple[_actDaysIndex] = string.Empty;
            if (_actConcerningIndex >= 0)
               tuple[_actConcerningIndex] = string.Empty;
            if (_actCaseIndex >= 0)
               tuple[_actCaseIndex] = string.Empty;
            if (_actYourReferenceIndex >= 0)
               tuple[_actYourReferenceIndex] = string.Empty;

            tuple[_actEuroIndex] = Configuration.Instance.CurrencySymbol;
            tuple[_actMoneyIndex] = NorlaniaToStringConverter.MoneyToPrintableString(_reminder.AdministrationCosts, _reminder.Language);

            _subtotal += _reminder.AdministrationCosts;

            table.AddRow(tuple, "", PrintableTable.Border.None, 0, int.MaxValue, true);
         }

         // Checked independently of the administration costs, so either row can appear without the
         // other.
         if (_reminder.CollectionCosts > 0)
         {
            string[] tuple = new string[table.ColCount];

            if (_actDateIndex >= 0)
               tuple[_actDateIndex] = NorlaniaToStringConverter.DateToString(_reminder.Date);
            if (_actInvoiceIndex >= 0)
               tuple[_actInvoiceIndex] = PrintableObject.SubstituteVariables("[%t.+collectioncosts%]", this);
            if (_actDaysIndex >= 0)
               tuple[_actDaysIndex] = string.Empty;
            if (_actConcerningIndex >= 0)
               tuple[_actConcerningIndex] = string.Empty;
            if (_actCaseIndex >= 0)
               tuple[_actCaseIndex] = string.Empty;
            if (_actYourReferenceIndex >= 0)
               tuple[_actYourReferenceIndex] = string.Empty;

            tuple[_actEuroIndex] = Configuration.Instance.CurrencySymbol;
            tuple[_actMoneyIndex] = NorlaniaToStringConverter.MoneyToPrintableString(_reminder.CollectionCosts, _reminder.Language);

            _subtotal += _reminder.CollectionCosts;

            table.AddRow(tuple, "", PrintableTable.Border.None, 0, int.MaxValue, true);
         }
      }
   }
}
