using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Norlania.Library.Converters;
using Norlania.Library.Printing;
using SolneTec.BusinessLayer;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.Printing
{
    /// <summary>
    /// Prints the fees grouped together per LineType.
    /// </summary>
    public class InvoiceBodyAsGroup : InvoiceBody
    {
        #region Fields

        protected float _cmxDescriptionColumnWidth;
        private int _colDescription;
        private int _colGroupEuro;
        private int _colGroupAmount;
        private int _colLineEuro;
        private int _colLineAmount;

        private decimal _total;

        #endregion

        #region Constructors

        public InvoiceBodyAsGroup()
        {
        }

        #endregion

        #region Methods

        public override void BeforePrint(Dictionary<string, string> bodyProperties)
        {
            base.BeforePrint(bodyProperties);

            // set only the description column width 
            _cmxDescriptionColumnWidth = _cmxRightMargin - _cmxLeftMargin - (2 * _cmxMoneyColumnWidth) - (2 * _cmxEuroWidth) - _cmxEmptyColumnWidth;
            _total = Decimal.Zero;
            // The closing text is cleared on each print so text from an earlier print is not kept.
            _closingText = null;

            SetLineEnumerators();
        }

        protected override void CreateListPrintableObjects()
        {
            // we need the table outside any one page
            _pageBodies = new List<ICollection<PrintableObject>>();

            // create a collection with all the printable objects..
            Collection<PrintableObject> result = new Collection<PrintableObject>();

            float cmyTop;
            // the invoice body needs to start with information anout the pagenumber and so on
            PageStart(out cmyTop, result);

            // all the other lines are displayed on one large table
            PrintableTable table = new PrintableTable();
            result.Add(table);

            table.CmyTop = cmyTop;
            table.CmxLeft = _cmxLeftMargin;
            SetTableColumns(table);

            bool nextPage;
            
            while (_feeEnumerator.MoveNext())
            {
                // A group starts at the current line and CreateGroupBody reads on until the
                // enumerator runs out or the page is full, so the outer loop starts the next group
                // where that stopped.
                AddGroupHead(table, _feeEnumerator.Current.Type);
                _total += CreateGroupBody(table, _feeEnumerator, out nextPage);

                // start a new page if the body is too long already
                if (nextPage)
                {
                    // The lines that no longer fit get a new group head on the next page, because
                    // the loop reopens the group there.
                    StartNewPage(ref cmyTop, ref result, ref table);
                }
            }

            while (_taxableDisbursementsEnumerator.MoveNext())
            {
                // Taxable disbursements always use this head, whatever type the line has.
                AddGroupHead(table, LineType.DisbursementsTaxable);
                _total += CreateGroupBody(table, _taxableDisbursementsEnumerator, out nextPage);

                // start a new page if the body is too long already
                if (nextPage)
                {
                    StartNewPage(ref cmyTop, ref result, ref table);
                }
            }

            while (_nonTaxableDisbursmentsEnumerator.MoveNext())
            {
                AddGroupHead(table, _nonTaxableDisbursmentsEnumerator.Current.Type);
                _total += CreateGroupBody(table, _nonTaxableDisbursmentsEnumerator, out nextPage);

                // start a new page if the body is too long already
                if (nextPage)
                {
                    StartNewPage(ref cmyTop, ref result, ref table);
                }
            }

            while (_retainerEnumerator.MoveNext())
            {
                AddGroupHead(table, LineType.Retainer);
                _total += CreateGroupBody(table, _retainerEnumerator, out nextPage);

                // start a new page if the body is too long already
                if (nextPage)
                {
                    StartNewPage(ref cmyTop, ref result, ref table);
                }
            }

            // After all the groups print the total
            string[] totalInvoice = new string[table.ColCount];
            // Negative totals are labelled as a credit; zero counts as due.
            totalInvoice[_colDescription] = (_total >= 0) ? "[%t.+totaldue%]" : "[%t.+credittotal%]";
            totalInvoice[_colGroupEuro] = Configuration.Instance.CurrencySymbol;
            totalInvoice[_colGroupAmount] = NorlaniaToStringConverter.MoneyToPrintableString(_total, _invoice.Language);

            table.AddRow(totalInvoice, TOTAL_LINE_STYLE, PrintableTable.Border.Above | PrintableTable.Border.Below, _colGroupEuro, _colGroupAmount);

            // we must remember the current top and result arrays incase we need to put the payments due line on the next page
            AddLineForInvoiceWithoutVAT(table);
            // If the payment lines need a new page, the delegate saves this page, builds a new
            // table with all six columns, and hands it back through t.
            SetTotalMinusPaymentsAndOpenInvoiceLines(ref table, delegate(ref PrintableTable t) { _pageBodies.Add(result); t = new PrintableTable(); PrepareNextPage(ref cmyTop, ref result, ref table); table.CmyTop = cmyTop; table.CmxLeft = _cmxLeftMargin; SetTableColumns(table); t = table; });


            SetRetainerStillLeft(table);

            // make sure we have enough room on the page. In the unlikely event that the invoice doesn't fit on the page it will flow on to the next page
            if (CheckTableHeight(table))
            {
                RemoveRetainerStillLeft(table);

                _pageBodies.Add(result);
                PrepareNextPage(ref cmyTop, ref result, ref table);
                table.CmyTop = cmyTop;
                table.CmxLeft = _cmxLeftMargin;
                SetTableColumns(table);

                SetRetainerStillLeft(table);
            }

            // The table closes above the closing text        
            cmyTop += table.CmyCalculateHeight(_styles, this);
            // A true result means the closing sentence did not fit, so it goes again on a fresh
            // page.
            if (PrintClosingSentence(ref cmyTop, result))
            {
                _pageBodies.Add(result);
                PrepareNextPage(ref cmyTop, ref result, ref table);

                PrintClosingSentence(ref cmyTop, result);
            }

            _pageBodies.Add(result);
            _enumeratorPageBodies = _pageBodies.GetEnumerator();
        }

        private void StartNewPage(ref float cmyTop, ref Collection<PrintableObject> result, ref PrintableTable table)
        {
            _pageBodies.Add(result);
            PrepareNextPage(ref cmyTop, ref result, ref table);
            table.CmyTop = cmyTop;
            table.CmxLeft = _cmxLeftMargin;
            SetTableColumns(table);
        }
        
        private decimal CreateGroupBody(PrintableTable table, IEnumerator<BusinessLayer.Entities.FinalInvoice.InvoiceLine> lineEnumerator, out bool nextPage)
        {
            // VAT per rate for this group only; zero rates are not collected, so a group with no
            // VAT gets only its total row.
            Dictionary<decimal, decimal> vat = new Dictionary<decimal, decimal>(3);
            decimal groupSubtotal;
            groupSubtotal = 0;
            int numberOfLinesInGroup = 0;
            nextPage = false;
            // A do loop because the caller has already moved the enumerator onto the first line of
            // the group.
            do
            {
                BusinessLayer.Entities.FinalInvoice.InvoiceLine line = lineEnumerator.Current;
                AddLine(table, line.Description, line.Amount);

                if (line.VatPercentage != Decimal.Zero)
                {
                    if (vat.ContainsKey(line.VatPercentage))
                    {
                        vat[line.VatPercentage] += line.Amount;
                    }
                    else
                    {
                        vat.Add(line.VatPercentage, line.Amount);
                    }
                }
                numberOfLinesInGroup++;
                groupSubtotal += line.Amount;

                // we need to defer the updating of these vars because we don't know if we needed them yet (no allocation of new pages if the print doesn't fit on the page)

                // To print a next page we check the height
                if (table.CmyCalculateHeight(_styles, this) + table.CmyTop > Math.Min(_cmyPageFootTop, _cmyReportFootTop))
                {
                    _firstPage = false;
                    nextPage = true;
                    // Leaving without MoveNext keeps the enumerator on the last printed line; the
                    // caller's MoveNext then goes on with the next line.
                    break;
                }
            } while (lineEnumerator.MoveNext());

            // The group total returned includes the rounded VAT and is added to the invoice total.
            return AddGroupFoot(table, groupSubtotal, vat, numberOfLinesInGroup);
        }

        /// <summary>
        /// Adds the info to the table (description and money)
        /// </summary>
        /// <param name="table"></param>
        /// <param name="description"></param>
        /// <param name="amount"></param>
        void AddLine(PrintableTable table, string description, decimal amount)
        {
            // Unlike the column layout, zero amounts are printed here.
            description = CheckDescriptionForOver(description);

            string[] singleLine = new string[table.ColCount];
            singleLine[_colDescription] = description;
            singleLine[_colLineEuro] = Configuration.Instance.CurrencySymbol;
            singleLine[_colLineAmount] = NorlaniaToStringConverter.MoneyToPrintableString(amount, _invoice.Language);
            table.AddRow(singleLine, "", PrintableTable.Border.None);
        }

        void SetTableColumns(PrintableTable table)
        {
            // add the columnns for the description
            _colDescription = table.AddColumn(_cmxDescriptionColumnWidth);

            // add the euro symbol column
            _colLineEuro = table.AddColumn(_cmxEuroWidth);

            // add the column for the amount
            _colLineAmount = table.AddColumn(_cmxMoneyColumnWidth, TextAlignment.Right);

            // add the empty column
            table.AddColumn(_cmxEmptyColumnWidth);

            // add the group euro symbol column
            _colGroupEuro = table.AddColumn(_cmxEuroWidth);

            // and at least the group amount column
            _colGroupAmount = table.AddColumn(_cmxMoneyColumnWidth, TextAlignment.Right);
        }

        /// <summary>
        /// Adds a distinctive closing amount for the current group of lineItems. This sum may consists of more lines if there is a dual vat used for this group of lines
        /// </summary>
        /// <param name="table">The table on which the group footer should be added</param>
        /// <param name="groupSubtotal">the subtotal of the above lines</param>
        /// <param name="vat">The collection of all the vat lines</param>
        /// <param name="numberOfLinesInGroup">The number of lines in the group above. If there is just one the closing lines is not required and is not printed</param>
        /// <returns></returns>
        decimal AddGroupFoot(PrintableTable table, decimal groupSubtotal, Dictionary<decimal, decimal> vat, int numberOfLinesInGroup)
        {
            string[] subtotalLine = new string[table.ColCount];

            decimal groupTotal = groupSubtotal;

            // if there are no vatlines there is not need to print the subtotal
            if (vat.Count > 0)
            {

                // if there is more than one line in the group we should add a subtotal
                if (numberOfLinesInGroup > 1)
                {
                    subtotalLine = new string[table.ColCount];
                    subtotalLine[_colLineEuro] = Configuration.Instance.CurrencySymbol;
                    subtotalLine[_colLineAmount] = NorlaniaToStringConverter.MoneyToPrintableString(groupSubtotal, _invoice.Language);

                    table.AddRow(subtotalLine, null, PrintableTable.Border.Above | PrintableTable.Border.Below, _colLineEuro, _colLineAmount);
                }

                // if there is more the one vat added we need to print the vatcomponent as well
                foreach (KeyValuePair<decimal, decimal> kvp in vat)
                {
                    if (kvp.Key != Decimal.Zero && kvp.Value != Decimal.Zero)
                    {
                        subtotalLine = new string[table.ColCount];
                        // Each rate is rounded here before it is added, so the group total matches
                        // the VAT amounts as printed.
                        decimal vatAmount = decimal.Round(kvp.Value * kvp.Key, 2, MidpointRounding.AwayFromZero);
                        subtotalLine[_colDescription] = VatDescriptionLine(kvp);
                        subtotalLine[_colLineEuro] = Configuration.Instance.CurrencySymbol;
                        subtotalLine[_colLineAmount] = NorlaniaToStringConverter.MoneyToPrintableString(vatAmount, _invoice.Language);

                        table.AddRow(subtotalLine, "", PrintableTable.Border.None);

                        // the total needs to add the properly rounded vatamount.
                        groupTotal += vatAmount;
                    }
                }
            }

            // the last line displays is for the total for this group, including all vat components
            subtotalLine = new string[table.ColCount];
            subtotalLine[_colGroupAmount] = NorlaniaToStringConverter.MoneyToPrintableString(groupTotal, _invoice.Language);
            subtotalLine[_colGroupEuro] = Configuration.Instance.CurrencySymbol;

            // The borders are drawn on the line-amount columns, while the total text is in the
            // group columns.
            table.AddRow(subtotalLine, null, PrintableTable.Border.Above | PrintableTable.Border.Below, _colLineEuro, _colLineAmount);
            return groupTotal;
        }

        /// <summary>
        /// Prints the group heading; types with no heading text get no heading row.
        /// </summary>
        void AddGroupHead(PrintableTable table, LineType lineType)
        {
            // check the translate label listbox. If the label is not specified we omit the descriptionfield
            string text = null;
            switch (lineType)
            {
                case LineType.Undefined:
                    text = "Overig";
                    break;
                case LineType.Fee:
                    text = "[%t.+salary%]";
                    break;
                case LineType.ClientContribution:
                    text = "Eigen bijdrage";
                    break;
                case LineType.SalaryTrialLawyer:
                    text = "Honorarium procesadvocaat";
                    break;
                case LineType.Retainer:
                    text = "[%t.+retainer%]";
                    break;
                case LineType.RvRTotaalVergoeding:
                    text = "[%t.+salary%]";
                    break;
                case LineType.DisbursementsNoTax:
                    text = "[%t.+nontaxabledisbursements%]";
                    break;
                case LineType.DisbursementsTaxable:
                    // When the invoice has no VAT, taxable disbursements get the reverse-charge
                    // heading.
                    text = this._invoice.NoVat ? "[%t.+disbursementsvatshifted%]" : "[%t.+taxabledisbursements%]";
                    break;
                case LineType.DisbursementsOutsideEU:
                    text = "[%t.+disbursements%]";
                    break;
            }
            if (text == null) return;

            string[] line = new string[table.ColCount];
            line[_colDescription] = text;

            table.AddRow(line, GROUP_HEAD_STYLE, PrintableTable.Border.None);
        }

        #endregion
    }
}
