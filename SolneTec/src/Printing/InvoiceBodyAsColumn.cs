using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Norlania.Library.Converters;
using Norlania.Library.Printing;
using SolneTec.BusinessLayer;

namespace SolneTec.Printing
{
    /// <summary>
    /// Lays the invoice body out as one three-column table (description, currency symbol, amount),
    /// adding a running subtotal after each kind of line and VAT per rate after the taxable lines.
    /// </summary>
    public class InvoiceBodyAsColumn : InvoiceBody
    {
        # region Fields

        protected float _cmxDescriptionColumnWidth;
        private int _colDescription;
        private int _colEuro;
        private int _colAmount;
        private decimal _total;

        /// <summary>
        /// Maps a VAT percentage to the net amount booked at that rate; it is cleared before every
        /// print and replaced before the retainer lines so retainer VAT is summed on its own.
        /// </summary>
        private Dictionary<decimal, decimal> _vatGroupSums = new Dictionary<decimal, decimal>(3);

        # endregion

        # region Constructors

        public InvoiceBodyAsColumn()
        {
        }

        # endregion

        # region Methods

        public override void BeforePrint(Dictionary<string, string> bodyProperties)
        {
            base.BeforePrint(bodyProperties);

            // set only ytje column width depending on the column width of the amount and header and the choosen page width
            _cmxDescriptionColumnWidth = _cmxRightMargin - _cmxLeftMargin - _cmxEuroWidth - _cmxMoneyColumnWidth;
            _vatGroupSums.Clear();
            // The running total must start at zero on every print, because
            // CreateListPrintableObjects only ever adds to it.
            _total = Decimal.Zero;

            SetLineEnumerators();
        }

        protected override void CreateListPrintableObjects()
        {
            _pageBodies = new List<ICollection<PrintableObject>>();
            float cmyTop = _cmyReportHeadHeight;

            // create a collection with all the printable objects..
            Collection<PrintableObject> result = new Collection<PrintableObject>();

            // the invoice body needs to start with information anout the pagenumber and so on
            PageStart(out cmyTop, result);

            // all the other lines are displayed on one large table
            PrintableTable table = new PrintableTable();
            result.Add(table);

            // create the three columns needed
            AddTableColumns(table, cmyTop);

            //
            // Display all the turnover lines
            //
            bool showTurnover = false;

            // first with a VAT not equal to 0
            int turnoverLineCount = 0;
            
            // Fee lines come first; the enumerators are read once, so the order of these loops is
            // the order of the sections on paper.
            while (_feeEnumerator.MoveNext())
            {
                turnoverLineCount++;
                _total += AddTurnoverToTable(table, _feeEnumerator.Current);

                CheckTableHeightAndPrepareNextPage(ref table, ref cmyTop, ref result, _feeEnumerator.Current);
            }

            // A subtotal after a single fee line would only repeat its amount, so it is shown only
            // for two or more lines with a non-zero running total.
            showTurnover = (turnoverLineCount > 1) && (_total != Decimal.Zero);
            if (showTurnover)
            {
                AddSubtotal(table, _total);
            }
            
            // Disbursements can have multiple VAT percentages. They will not be added by category in this invoice body
            int disbursementsLineCount = 0;

            while (_taxableDisbursementsEnumerator.MoveNext())
            {
                disbursementsLineCount++;
                _total += AddTurnoverToTable(table, _taxableDisbursementsEnumerator.Current);

                CheckTableHeightAndPrepareNextPage(ref table, ref cmyTop, ref result, _taxableDisbursementsEnumerator.Current);
            }

            // This subtotal counts fee lines as well, so one fee plus one disbursement still gets
            // a subtotal, but fees alone do not get a second one here.
            showTurnover = (disbursementsLineCount != 0) && (disbursementsLineCount + turnoverLineCount > 1) && (_total != Decimal.Zero);
            if (showTurnover)
            {
                AddSubtotal(table, _total);
            }

            //
            // Now that we have the turnover with a VAT <> 0 the VAT can be totalled
            //
            showTurnover = false;
            // Each rate's VAT is printed as rate times net sum; with a rate of 0.21 and a net sum
            // of 100.00 the line shows 21.00.
            foreach (KeyValuePair<decimal, decimal> kvp in _vatGroupSums)
            {
                // A zero rate or a zero net sum would print an empty VAT line, so both are
                // skipped.
                if (kvp.Key != Decimal.Zero && kvp.Value != Decimal.Zero)
                {
                    decimal vatAmount = kvp.Key * kvp.Value;

                    AddLine(table, VatDescriptionLine(kvp), vatAmount);

                    // The total takes the VAT rounded half away from zero to two decimals, the
                    // same rounding used for the turnover lines, so the printed sum matches the
                    // printed lines.
                    _total += decimal.Round(vatAmount, 2, MidpointRounding.AwayFromZero);
                    showTurnover = true;

                    // check if a new page is needed
                    if (CheckTableHeight(table))
                    {
                        // The VAT row that overflowed is taken off this page and its amount taken
                        // out of the total, then both are added again on the new page so the row
                        // is counted only once.
                        table.RemoveRow();
                        _total -= decimal.Round(vatAmount, 2, MidpointRounding.AwayFromZero);
                        _pageBodies.Add(result);
                        PrepareNextPage(ref cmyTop, ref result, ref table);
                        AddTableColumns(table, cmyTop);
                        AddLine(table, VatDescriptionLine(kvp), vatAmount);

                        _total += decimal.Round(vatAmount, 2, MidpointRounding.AwayFromZero);
                    }
                }
            }

            if (showTurnover)
            {
                AddSubtotal(table, _total);
            }

            // Only if there are non-taxable disbursments will the line totalling them be added and there is nothing in the line but the subtotal
            showTurnover = false;
            // Non-taxable disbursements come after the VAT lines, so they add to the total but
            // never to the VAT sums shown above.
            while (_nonTaxableDisbursmentsEnumerator.MoveNext())
            {
                _total += AddTurnoverToTable(table, _nonTaxableDisbursmentsEnumerator.Current);
                showTurnover = true;

                CheckTableHeightAndPrepareNextPage(ref table, ref cmyTop, ref result, _nonTaxableDisbursmentsEnumerator.Current);
            }

            if (showTurnover)
            {
                AddSubtotal(table, _total);
            }
            showTurnover = false;

            //
            // Retainer printing uses a vat sum collection as well, so the last lines on the invoice do not include subtotals of the racvievable vat
            _vatGroupSums = new Dictionary<decimal, decimal>(1);

            //
            // The retainer is printed as if it is a regular turnover line
            //
            while (_retainerEnumerator.MoveNext())
            {
                _total += AddTurnoverToTable(table, _retainerEnumerator.Current);
                showTurnover = true;

                CheckTableHeightAndPrepareNextPage(ref table, ref cmyTop, ref result, _retainerEnumerator.Current);
            }

            // Add a line with the properly formatted VAT percentage
            foreach (KeyValuePair<decimal, decimal> kvp in _vatGroupSums)
            {
                if (kvp.Key != Decimal.Zero)
                {
                    // The percentage is rounded to three decimals before formatting, so a rate
                    // stored with more digits still prints briefly.
                    string description = NorlaniaToStringConverter.PercentageToPrintableString(decimal.Round(kvp.Key, 3), _invoice.Language) + " [%t.vat%]";
                    if (_showSubtotal)
                    {
                        // When subtotals are shown, the base amount the VAT was taken over is
                        // added to the description.
                        description += " [%t.over%] " + GlobalMethods.MoneyToPrintableStringWithCurrencySymbol(kvp.Value, _invoice.Language);
                    }

                    decimal vatAmount = kvp.Key * kvp.Value;
                    
                    AddLine(table, description, vatAmount);


                    _total += decimal.Round(vatAmount, 2, MidpointRounding.AwayFromZero);
                    showTurnover = true;

                    if (CheckTableHeight(table))
                    {
                        table.RemoveRow();
                        _total -= decimal.Round(vatAmount, 2, MidpointRounding.AwayFromZero);
                        _pageBodies.Add(result);
                        PrepareNextPage(ref cmyTop, ref result, ref table);
                        AddTableColumns(table, cmyTop);
                        AddLine(table, description, vatAmount);

                        _total += decimal.Round(vatAmount, 2, MidpointRounding.AwayFromZero);
                    }
                }
            }

            // Add a subtotal if needed. The rule is that the last line cannot be a subtotal
            if (showTurnover)
            {
                // The enumerator is reset only to test whether any retainer line exists; if one
                // does, no subtotal follows, so the invoice never ends on a subtotal right above
                // the total.
                _retainerEnumerator.Reset();
                if (!_retainerEnumerator.MoveNext())
                {
                    AddSubtotal(table, _total);
                }
            }
            else if (table.RowCount > 0 && string.IsNullOrEmpty(table.GetRow(table.RowCount - 1)[_colDescription].Text))
            {
                table.RemoveRow();
            }

            //
            // Add the total to the invoice
            //
            string[] totalLine = new string[table.ColCount];
            // A negative total is labelled as a credit total; zero counts as due.
            totalLine[_colDescription] = (_total >= 0) ? "[%t.+totaldue%]" : "[%t.+credittotal%]";
            totalLine[_colEuro] = Configuration.Instance.CurrencySymbol;
            totalLine[_colAmount] = NorlaniaToStringConverter.MoneyToPrintableString(_total, _invoice.Language);
            // The total row is framed above and below across the currency and amount columns only.
            table.AddRow(totalLine, TOTAL_LINE_STYLE, PrintableTable.Border.Above | PrintableTable.Border.Below, _colEuro, _colAmount);
            if (CheckTableHeight(table))
            {
                table.RemoveRow();
                _pageBodies.Add(result);
                PrepareNextPage(ref cmyTop, ref result, ref table);
                AddTableColumns(table, cmyTop);
                table.AddRow(totalLine, TOTAL_LINE_STYLE, PrintableTable.Border.Above | PrintableTable.Border.Below, _colEuro, _colAmount);
            }

            //
            // in case of invoices outside the EU, the tax shift needs to be included
            //

            AddLineForInvoiceWithoutVAT(table);
            if (CheckTableHeight(table))
            {
                // The note's two rows (an empty row and the note) move to the next page together.
                table.RemoveRows(2);
                _pageBodies.Add(result);
                PrepareNextPage(ref cmyTop, ref result, ref table);
                AddTableColumns(table, cmyTop);
                AddLineForInvoiceWithoutVAT(table);
            }

            // we must remember the current top and result arrays incase we need to put the payments due line on the next page
            SetTotalMinusPaymentsAndOpenInvoiceLines(ref table, delegate(ref PrintableTable t) { _pageBodies.Add(result); t = new PrintableTable(); PrepareNextPage(ref cmyTop, ref result, ref table); AddTableColumns(table, cmyTop); t = table; });

            // The remaining-retainer lines are added last, and the height check after them moves
            // them whole to a new page instead of splitting them.
            SetRetainerStillLeft(table);

            // make sure we have enough room on the page. In the unlikely event that the invoice doesn't fit on the page it will flow on to the next page
            if (CheckTableHeight(table))
            {
                RemoveRetainerStillLeft(table);
                _pageBodies.Add(result);
                PrepareNextPage(ref cmyTop, ref result, ref table);
                AddTableColumns(table, cmyTop);
                SetRetainerStillLeft(table);
            }

            // The table closes above the closing text
            cmyTop += table.CmyCalculateHeight(_styles, this);
            result = PrintClosingSentenceWithNewPageChecking(ref cmyTop, result);

            _pageBodies.Add(result);
            // The page enumerator is made only after the last page body is added, so it covers
            // every page.
            _enumeratorPageBodies = _pageBodies.GetEnumerator();
        }

        /// <summary>
        /// Adds the info to the table (description and money)
        /// </summary>
        /// <param name="table"></param>
        /// <param name="line"></param>
        /// <returns>The value of the line (rounded off to 2 decimals)</returns>
        decimal AddTurnoverToTable(PrintableTable table, BusinessLayer.Entities.FinalInvoice.InvoiceLine line)
        {
            // first add it to the table
            AddLine(table, line.Description, line.Amount);

            // Only turnover which is taxable into a EU member state is thuys added to the vat collection
            if (!Invoice.OutsideEU)
            {
                if (_vatGroupSums.ContainsKey(line.VatPercentage))
                {
                    _vatGroupSums[line.VatPercentage] += line.Amount;
                }
                else
                {
                    _vatGroupSums.Add(line.VatPercentage, line.Amount);
                }
            }

            // equal to the inlinefee-printing class. They use the same rounding
            return decimal.Round(line.Amount, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Undoes AddTurnoverToTable for the last line so it can move to a new page, and returns
        /// its rounded amount for the caller to subtract.
        /// </summary>
        decimal RemoveTurnoverFromTable(PrintableTable table, BusinessLayer.Entities.FinalInvoice.InvoiceLine line)
        {
            // AddLine adds no row for a zero amount, so no row is removed here either; removing
            // one would delete the row before it.
            if (line.Amount == Decimal.Zero)
                return Decimal.Zero;

            table.RemoveRow();

            // Only turnover which is taxable into a EU member state is thuys added to the vat collection
            if (_vatGroupSums.ContainsKey(line.VatPercentage))
            {
                // Decrements without the EU check; a line left out of the sums has a matching key
                // only if another line used the same rate.
                _vatGroupSums[line.VatPercentage] -= line.Amount;
            }

            // equal to the inlinefee-printing class. They use the same rounding
            return decimal.Round(line.Amount, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// A subtotal row has no description; this empty description is what the code before the
        /// total uses to recognise a trailing subtotal.
        /// </summary>
        void AddSubtotal(PrintableTable table, decimal subtotal)
        {
            string[] line = new string[table.ColCount];
            line[_colEuro] = Configuration.Instance.CurrencySymbol;
            line[_colAmount] = NorlaniaToStringConverter.MoneyToPrintableString(subtotal, _invoice.Language);
            table.AddRow(line, null, PrintableTable.Border.Above | PrintableTable.Border.Below, _colEuro, _colAmount);
        }

        void AddLine(PrintableTable table, string description, decimal amount)
        {
            // Zero-amount lines are never printed, in the line list or as VAT.
            if (amount == Decimal.Zero)
                return;

            description = CheckDescriptionForOver(description);

            string[] turnoverLine = new string[table.ColCount];
            turnoverLine[_colDescription] = description;
            turnoverLine[_colEuro] = Configuration.Instance.CurrencySymbol;
            turnoverLine[_colAmount] = NorlaniaToStringConverter.MoneyToPrintableString(amount, _invoice.Language);
            table.AddRow(turnoverLine, "", PrintableTable.Border.None);
        }

        void AddTableColumns(PrintableTable table, float cmyTop)
        {
            // set the location of the table
            table.CmyTop = cmyTop;
            table.CmxLeft = _cmxLeftMargin;

            // add the columnns for the description
            _colDescription = table.AddColumn(_cmxDescriptionColumnWidth);

            // add the euro symbol column
            _colEuro = table.AddColumn(_cmxEuroWidth);

            // add the column for the amount
            _colAmount = table.AddColumn(_cmxMoneyColumnWidth, TextAlignment.Right);
        }

        /// <summary>
        /// When the last added row makes the table too tall, that row is moved to a fresh page and
        /// table, and its amount is taken out of the total and added back so it counts once.
        /// </summary>
        void CheckTableHeightAndPrepareNextPage(ref PrintableTable table, ref float cmyTop, ref Collection<PrintableObject> result, BusinessLayer.Entities.FinalInvoice.InvoiceLine line)
        {
            // check the height we have so far and go to the next page if necessary
            if (CheckTableHeight(table))
            {
                // From here on the page is no longer the first one, which can change the page
                // layout used after it.
                _firstPage = false;

                _total -= RemoveTurnoverFromTable(table, line);   // remove the last added turnover line from the table height-calculation
                _pageBodies.Add(result);
                PrepareNextPage(ref cmyTop, ref result, ref table);
                // Every new table needs its columns again; the column indexes are set once more
                // from the new table.
                AddTableColumns(table, cmyTop);

                _total += AddTurnoverToTable(table, line);
            }
        }

        # endregion
    }
}
