/*
 * Builds the body of a printed invoice on a PrintableTable. GetBody picks a layout subclass from
 * configuration, and setting Invoice registers the template variable sources that the text markers
 * resolve against. SetLineEnumerators sorts the invoice's non-zero lines into fee, taxable,
 * non-taxable and retainer groups for subclasses to step through. The other helpers append
 * retainer, VAT-note, outstanding-invoice, payment and balance rows. Invoice must be set before
 * any helper that reads it, and RemoveRetainerStillLeft relies on the row count that
 * SetRetainerStillLeft records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using SolneTec.DatabaseLayer.Enumerations;
using InvoiceLine = SolneTec.BusinessLayer.Entities.FinalInvoice.InvoiceLine;
using Internationalization;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.VariableDefinitions;

namespace SolneTec.Printing
{
    public abstract class InvoiceBody : InvoiceOrReminderBody
    {
        /// <summary>
        /// The four enumerators stay null until SetLineEnumerators runs, and each call replaces
        /// them with fresh ones positioned before the first line.
        /// </summary>
        protected IEnumerator<InvoiceLine> _feeEnumerator;
        protected IEnumerator<InvoiceLine> _taxableDisbursementsEnumerator;
        protected IEnumerator<InvoiceLine> _nonTaxableDisbursmentsEnumerator;
        protected IEnumerator<InvoiceLine> _retainerEnumerator;
        protected FinalInvoice _invoice;
        /// <summary>
        /// Read once when each instance is constructed, with true passed to the lookup as the
        /// fallback; it decides whether VAT lines show their base amount and whether "over" text
        /// survives in descriptions.
        /// </summary>
        protected bool _showSubtotal = Configuration.Instance.GetSettingAsBoolean("InvoiceShowSubtotal", true);
        /// <summary>
        /// Table row count recorded just before the retainer block was added; zero means there is
        /// nothing to strip.
        /// </summary>
        private int _rowCountBeforeRetainerSettlement;
        /// <summary>
        /// True when any retainer line carries a VAT percentage above zero, so the deposit amounts
        /// are printed with an "incl. VAT" note.
        /// </summary>
        private bool _retainerVat;

        public InvoiceBody()
        {
        }

        public FinalInvoice Invoice
        {
            get
            {
                return _invoice;
            }
            set
            {
                // Each non-null assignment calls AddVariableDefinition for every source again;
                // assigning null only clears the field.
                _invoice = value;
                if (_invoice != null)
                {
                    AddVariableDefinition(new InvoiceVariables(_invoice));
                    AddVariableDefinition(new DeclaratieVariables(_invoice));
                    AddVariableDefinition(new LetterVariables(_invoice));
                    AddVariableDefinition(new BriefVariables(_invoice));
                    AddVariableDefinition(new ClientVariables(_invoice.Client, _invoice.ContactPerson));
                    AddVariableDefinition(TemplateTextVariables.GetInstance(_invoice.Language));
                    AddVariableDefinition(new OfficeVariables());
                    AddVariableDefinition(new KantoorVariables());
                    AddVariableDefinition(new CaseVariables(_invoice));
                    AddVariableDefinition(new DossierVariables(_invoice));
                    AddVariableDefinition(new AdvocaatVariables(_invoice));
                    AddVariableDefinition(new LawyerVariables(_invoice));
                    AddVariableDefinition(new UserVariables(_invoice.Language));
                    AddVariableDefinition(new GebruikerVariables(_invoice.Language));
                }
            }
        }

        public override Guid SourceId
        {
            get
            {
                // An unset invoice yields Guid.Empty rather than throwing.
                return Invoice == null ? Guid.Empty : Invoice.Id;
            }
        }

        public static InvoiceBody GetBody()
        {
            // Falls back to the one-column layout when the "InvoiceStyle" setting is absent; an
            // enum value not listed below throws with a localized message.
            switch (Configuration.Instance.GetSettingAsEnum<InvoiceLayoutEnumeration>("InvoiceStyle", InvoiceLayoutEnumeration.OneColumnLayout))
            {
                case InvoiceLayoutEnumeration.TableLayout:
                    return new InvoiceBodyAsTable();
                case InvoiceLayoutEnumeration.OneColumnLayout:
                    return new InvoiceBodyAsColumn();
                case InvoiceLayoutEnumeration.GroupLayout:
                    return new InvoiceBodyAsGroup();
                default:
                    throw new IxmemexException("No or unknown InvoiceBody defined.", I.T("Er is geen of een onbekend factuurindeling gekozen. Controleer uw configuratieinstellingen."));
            }
        }

        /// <summary>
        /// Needs Invoice to be set. Lines are grouped by type, and types not listed explicitly are
        /// grouped by sign.
        /// </summary>
        protected void SetLineEnumerators()
        {
            List<InvoiceLine> feeLines = new List<InvoiceLine>();
            List<InvoiceLine> taxableDisbursementLines = new List<InvoiceLine>();
            List<InvoiceLine> nonTaxableDisbursementLines = new List<InvoiceLine>();
            List<InvoiceLine> retainerLines = new List<InvoiceLine>();

            // Zero-amount lines are dropped here, so they never reach any group.
            foreach (InvoiceLine line in Invoice.GetAllLines().Where(line => line.Amount != 0))
            {
                switch (line.Type)
                {
                    case LineType.Fee:
                    case LineType.ClientContribution:
                    case LineType.SalaryTrialLawyer:
                    case LineType.RvRTotaalVergoeding:
                        feeLines.Add(line);
                        break;
                    case LineType.DisbursementsTaxable:
                        taxableDisbursementLines.Add(line);
                        break;
                    case LineType.DisbursementsNoTax:
                    case LineType.DisbursementsOutsideEU:
                        nonTaxableDisbursementLines.Add(line);
                        break;
                    // A line whose sign matches the invoice direction counts as a fee: positive on
                    // a debit invoice, negative on a credit one. An opposite-signed OfficeCosts
                    // line is a fee only until the first retainer line has been collected, so line
                    // order matters. On a debit invoice, an OfficeCosts line of -20 seen first is
                    // a fee, but if it comes after a -500 retainer line it becomes a retainer
                    // line.
                    default:
                        if ((line.Amount > 0 && Invoice.IsDebet) || (line.Amount < 0 && !Invoice.IsDebet))
                            feeLines.Add(line);
                        else if (LineType.OfficeCosts == line.Type && !retainerLines.Any())
                            feeLines.Add(line);
                        else
                            retainerLines.Add(line);
                        break;
                }
            }
            // List enumerators start before the first element, so consumers must call MoveNext
            // before reading Current.
            _feeEnumerator = feeLines.GetEnumerator();
            _taxableDisbursementsEnumerator = taxableDisbursementLines.GetEnumerator();
            _nonTaxableDisbursmentsEnumerator = nonTaxableDisbursementLines.GetEnumerator();
            _retainerEnumerator = retainerLines.GetEnumerator();
            _retainerVat = retainerLines.Any(line => line.VatPercentage > 0);
        }

        /// <summary>
        /// Prints the old deposit, this invoice's settlement and the new deposit. For example,
        /// settled 300 with 700 still left prints 1000, 300 and 700; with nothing settled only the
        /// 1000 line appears. It calls SetLineEnumerators to obtain _retainerVat, which also
        /// rewinds all four line enumerators.
        /// </summary>
        protected void SetRetainerStillLeft(PrintableTable table)
        {
            if (!_invoice.ShowRetainerSettlement) return;
            // Skips the block when both the settled and the remaining retainer amounts add up to
            // zero.
            if (_invoice.AmountRetainerSettled + _invoice.RetainerStillLeft == 0) return;

            // Recorded before the empty row is added, so RemoveRetainerStillLeft strips the spacer
            // as well as the text lines.
            _rowCountBeforeRetainerSettlement = table.RowCount;
            table.AddEmptyRow();
            SetLineEnumerators();
            table.AddFullSpannedLine("[%t.+olddepositamount%] " + GlobalMethods.MoneyToPrintableStringWithCurrencySymbol(_invoice.AmountRetainerSettled + _invoice.RetainerStillLeft, _invoice.Language) + (_retainerVat ? " (incl. [%t.vat%])" : string.Empty));
            if (_invoice.AmountRetainerSettled == 0) return;
            table.AddFullSpannedLine("[%t.+settlementthisinvoice%] " + GlobalMethods.MoneyToPrintableStringWithCurrencySymbol(_invoice.AmountRetainerSettled, _invoice.Language));
            table.AddFullSpannedLine("[%t.+newdepostiamount%] " + GlobalMethods.MoneyToPrintableStringWithCurrencySymbol(_invoice.RetainerStillLeft, _invoice.Language) + (_retainerVat ? " (incl. [%t.vat%])" : string.Empty));
        }

        /// <summary>
        /// Removes rows from the end until the table is back to the recorded size, then clears the
        /// mark so a second call does nothing. A recorded count of zero, which includes a table
        /// that was empty when the block was added, removes nothing.
        /// </summary>
        protected void RemoveRetainerStillLeft(PrintableTable table)
        {
            if (_rowCountBeforeRetainerSettlement > 0)
            {
                while (table.RowCount > _rowCountBeforeRetainerSettlement)
                {
                    table.RemoveRow();
                }
                _rowCountBeforeRetainerSettlement = 0;
            }
        }

        /// <summary>
        /// The two notes are mutually exclusive on OutsideEU. The second one reads
        /// Client.CountryClass only for outside-EU invoices, and its text is a literal, not a
        /// template marker.
        /// </summary>
        protected void AddLineForInvoiceWithoutVAT(PrintableTable table)
        {
            if (_invoice == null)
                return;
            if (_invoice.NoVat && !_invoice.OutsideEU)
            {
                table.AddEmptyRow();
                table.AddFullSpannedLine("[%t.+vatshifted%]");
            }
            if(_invoice.NoVat && _invoice.OutsideEU && _invoice.Client.CountryClass.Code == "GB")
            {
                table.AddEmptyRow();
                table.AddFullSpannedLine("VAT out of scope");
            }
        }

        /// <summary>
        /// Adds one row per visible payment of the given type. Before each row, the callback may
        /// replace the table through ref when the row would not fit. The printed amount is negated
        /// while the sum keeps the original sign: a payment of 200 prints as -200 and adds 200 to
        /// Amount.
        /// </summary>
        private OkAmountResult SetPayments(ref PrintableTable table, PaymentType paymentType, MethodOneByRefArgument<PrintableTable> createNewPageMethod)
        {
            OkAmountResult result = new OkAmountResult();

            foreach (Payment payment in InvoiceLogic.GetVisibleOnInvoicePayments(_invoice.Id, paymentType))
            {
                // Columns 0 to 2 are always written, so the table needs at least three columns.
                string[] cells = new string[table.ColCount];
                cells[0] = GetPaymentDescription(payment);
                cells[1] = Configuration.Instance.CurrencySymbol;
                cells[2] = Norlania.Library.Converters.NorlaniaToStringConverter.MoneyToPrintableString(-1 * payment.Amount, _invoice.Language);

                if ((createNewPageMethod != null) && (!TableWithRowFitsOnPage(table, cells)))
                {
                    createNewPageMethod(ref table);
                }
                table.AddRow(cells);
                result.Ok = true;
                result.Amount += payment.Amount;
            }
            return result;
        }

        /// <summary>
        /// Lists the other invoices returned by GetAllRemindInvoices, ordered by date and then by
        /// number, with the outstanding amount (Item2) summed into Amount. The spacer and heading
        /// rows are added only before the first invoice and skip the fit check.
        /// </summary>
        private OkAmountResult SetOpenInvoices(ref PrintableTable table, MethodOneByRefArgument<PrintableTable> createNewPageMethod)
        {
            OkAmountResult result = new OkAmountResult();

            foreach (var otherInvoice in _invoice.GetAllRemindInvoices().OrderBy(invoice => invoice.Item1.Date).ThenBy(invoice => invoice.Item1.Number))
            {
                string[] cells = new string[table.ColCount];
                if (!result.Ok)
                {
                    table.AddEmptyRow();
                    cells[0] = "[%t.+outstandinginvoices%]";
                    cells[1] = string.Empty;
                    cells[2] = string.Empty;
                    table.AddRow(cells, TABLE_HEAD_STYLE);
                }
                cells[0] = otherInvoice.Item1.Number;
                // An invoice without a number is identified by its short date in that invoice's
                // own language.
                if(string.IsNullOrWhiteSpace(cells[0]))
                {
                    cells[0] = otherInvoice.Item1.Date.ToShortDate(otherInvoice.Item1.Language);
                }
                cells[1] = Configuration.Instance.CurrencySymbol;
                cells[2] = Norlania.Library.Converters.NorlaniaToStringConverter.MoneyToPrintableString(otherInvoice.Item2, _invoice.Language);

                if ((createNewPageMethod != null) && (!TableWithRowFitsOnPage(table, cells)))
                {
                    createNewPageMethod(ref table);
                }
                table.AddRow(cells);
                result.Ok = true;
                result.Amount += otherInvoice.Item2;
            }

            return result;
        }

        /// <summary>
        /// For third-party account payments the sign picks received-for versus paid-to. For all
        /// other types, zero or positive means already paid and negative means still to be paid.
        /// </summary>
        private string GetPaymentDescription(Payment payment)
        {
            if (payment.Type == PaymentType.ThirdPartyAccount && payment.Amount > 0)
            {
                return "[%t.+receivedonyourbehalf%]";
            }
            else if (payment.Type == PaymentType.ThirdPartyAccount && payment.Amount < 0)
            {
                return "[%t.+paidtoyoufromtrustaccount%]";
            }
            else if (!(payment.Amount < 0))
            {
                return "[%t.+alreadypaidbyyou%]";
            }
            else
            {
                return "[%t.+stilltobepaidbyyou%]";
            }
        }

        /// <summary>
        /// Adds the outstanding invoices, a spacer row and then both payment types, and finally the
        /// balance. Example: a total of 1000 with 250 outstanding and 1500 paid gives -250, which
        /// is printed as 250 payable to you.
        /// </summary>
        protected void SetTotalMinusPaymentsAndOpenInvoiceLines(ref PrintableTable table, MethodOneByRefArgument<PrintableTable> createNewPageMethod)
        {
            OkAmountResult otherInvoices = SetOpenInvoices(ref table, createNewPageMethod);
            OkAmountResult paymentLines = new OkAmountResult();
            
            table.AddEmptyRow();

            paymentLines += SetPayments(ref table, PaymentType.PaymentIndicativeDate, createNewPageMethod);
            paymentLines += SetPayments(ref table, PaymentType.ThirdPartyAccount, createNewPageMethod);

            // With no payment rows added, the last row is still the spacer added above, so
            // removing it leaves no gap.
            if (!paymentLines.Ok)
                table.RemoveRow();//remove emptylines

            // Without payments or outstanding invoices the invoice total already stands alone, so
            // no balance line is needed.
            if (!paymentLines.Ok && !otherInvoices.Ok) return;

            decimal invoiceTotalAmount = _invoice.TotalAmount + otherInvoices.Amount - paymentLines.Amount;
            string message = invoiceTotalAmount >= 0 ? "[%t.+payablebyyou%]" : "[%t.+payabletoyou%]";
            invoiceTotalAmount = Math.Abs(invoiceTotalAmount);

            string[] cells = new string[table.ColCount];
            // Three- or four-column tables get a single balance row. Six-column tables first get
            // the net of outstanding minus paid in the last column and then the balance row. Any
            // other width gets no row.
            if (table.ColCount == 3 || table.ColCount == 4)
            {
                cells[0] = message;
                cells[1] = Configuration.Instance.CurrencySymbol;
                cells[2] = Norlania.Library.Converters.NorlaniaToStringConverter.MoneyToPrintableString(invoiceTotalAmount, _invoice.Language);
                table.AddRow(cells, TOTAL_LINE_STYLE, PrintableTable.Border.Above, 1, 2);
            }
            else if (table.ColCount == 6)
            {
                cells[4] = Configuration.Instance.CurrencySymbol;
                cells[5] = Norlania.Library.Converters.NorlaniaToStringConverter.MoneyToPrintableString(otherInvoices.Amount - paymentLines.Amount, _invoice.Language);
                table.AddRow(cells, null, PrintableTable.Border.Above, 1, 2);
                cells = new string[table.ColCount];
                cells[0] = message;
                cells[4] = Configuration.Instance.CurrencySymbol;
                cells[5] = Norlania.Library.Converters.NorlaniaToStringConverter.MoneyToPrintableString(invoiceTotalAmount, _invoice.Language);
                table.AddRow(cells, TOTAL_LINE_STYLE, PrintableTable.Border.Above, 4, 5);
            }
        }

        /// <summary>
        /// When subtotals are hidden, cuts the text at the "over" marker, so "abc[%t.over%]xyz"
        /// becomes "abc". A marker at position 0 leaves the text whole, and so does a missing
        /// marker.
        /// </summary>
        protected string CheckDescriptionForOver(string description)
        {
            if (!_showSubtotal)
            {
                int i = description.IndexOf("[%t.over%]");
                if (i > 0)
                    return description.Substring(0, i);
            }
            return description;
        }

        /// <summary>
        /// The key is the VAT rate, rounded to three decimals before printing, and the value is the
        /// base amount. UK English puts the rate in brackets after the label and never shows the
        /// base. Other languages print the rate first and add the base only when subtotals are
        /// shown.
        /// </summary>
        protected string VatDescriptionLine(KeyValuePair<decimal, decimal> vatGroup)
        {
            var result = string.Empty;
            if (Invoice.Language == Language.EnglishUnitedKingdom)
            {
                result = "[%t.+vat%] (" + Norlania.Library.Converters.NorlaniaToStringConverter.PercentageToPrintableString(decimal.Round(vatGroup.Key, 3), Invoice.Language) + ")";
            }
            else
            {
                result = Norlania.Library.Converters.NorlaniaToStringConverter.PercentageToPrintableString(decimal.Round(vatGroup.Key, 3), Invoice.Language) + " [%t.vat%]";
                if (_showSubtotal)
                {
                    result += " [%t.over%] " + GlobalMethods.MoneyToPrintableStringWithCurrencySymbol(vatGroup.Value, _invoice.Language);
                }
            }

            return result;
        }

        /// <summary>
        /// Ok tells whether any row was emitted, and Amount carries the summed amounts. The +
        /// operator ORs the flags, adds the amounts and returns a new instance.
        /// </summary>
        private class OkAmountResult
        {
            public bool Ok;
            public decimal Amount;

            public static OkAmountResult operator +(OkAmountResult left, OkAmountResult right)
            {
                return new OkAmountResult {Ok = left.Ok || right.Ok , Amount = left.Amount + right.Amount };
            }
        }
    }
}
