/*
 * Builds the printed specification part of an invoice as two tables: one line per case with the
 * time and fee billed on its activities, then the disbursements grouped under case headings,
 * including travel costs that are derived from activities and added as extra disbursements.
 * BeforePrint must run first, because it resets the running totals, gathers the case lines and the
 * disbursement list, and leaves an enumerator over each. CreateListPrintableObjects then walks
 * both enumerators and splits the tables over pages whenever CheckTableHeight reports true. Each
 * full page ends with a subtotal, and the next page opens with a carried-over subtotal. The
 * running totals are shared state: each added line adds to them and each removed line subtracts
 * from them, so every subtotal matches the lines already printed.
 */
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using System;
using System.Collections.Generic;
using System.Linq;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataFilters;

namespace SolneTec.Printing
{
    public class InsideCaseSpecificationBody : InvoiceBody
    {
        /// <summary>
        /// Tracks which table CreateListPrintableObjects is building; BeforePrint sets it to
        /// CaseSection, and it moves to DisbursementSection once the case table is done.
        /// </summary>
        enum SpecificationSection { CaseSection, DisbursementSection}

        /// <summary>
        /// One printed row of the case table, holding the per-case sums that BeforePrint computes
        /// from the invoiced activities.
        /// </summary>
        private class CaseSpecificationLine
        {
            public string CaseNumber { get; set; }

            public string PolisnummerVerzekeraar { get; set; }

            public string NaamVerzekeraar { get; set; }

            public string CompanyNameEmployer { get; set; }

            public string FullNameEmployee { get; set; }

            public int DurationInMinutes { get; set; }

            /// <summary>
            /// The cast to decimal comes before the division, so 90 minutes gives 1.5 rather than
            /// the integer result 1.
            /// </summary>
            public decimal DurationInHours { get { return (decimal)DurationInMinutes / 60; } }

            public decimal Amount { get; set; }
        }

        /// <summary>
        /// Enumerators filled by BeforePrint and consumed by CreateListPrintableObjects; a line
        /// that overflows a page stays as Current and is re-added on the next page.
        /// </summary>
        private IEnumerator<CaseSpecificationLine> _casesTotals;
        private IEnumerator<InvoicedDisbursement> _disbursements;
        private SpecificationSection _currentSection;
        private List<string> _listEmployeeFullNames;
        /// <summary>
        /// Running totals for the case and disbursement tables, raised by the Add…Line methods and
        /// lowered by the Remove…Line methods, so subtotal lines show what has been printed so far.
        /// </summary>
        protected int _totalDuration;
        protected decimal _totalFeeAmount;
        protected decimal _totalDisbursementAmount;

        /// <summary>
        /// Column positions returned by AddCaseColumns; they are -1 until the first case table is
        /// built, and they index the text arrays of every case row.
        /// </summary>
        protected int _caseNumber = -1;
        protected int _casePolisnummer = -1;
        protected int _caseVerzekeraar = -1;
        protected int _caseWerkgever = -1;
        protected int _caseWerknemer = -1;
        protected int _caseTimeInMinutes = -1;
        protected int _caseTimeInHours = -1;
        protected int _caseAmount = -1;

        /// <summary>
        /// Column positions returned by AddDisbursementColumns; the VAT index is set only when the
        /// invoice has VAT.
        /// </summary>
        protected int _disbDateIndex = -1;
        protected int _disbDescriptionIndex = -1;
        protected int _disbAmountIndex = -1;
        protected int _disbVatIndex = -1;

        public InsideCaseSpecificationBody() : base()
        {
        }

        /// <summary>
        /// True only when case extra fields exist and fields named or coded datum_volmacht,
        /// polisnummer and claimnummer are all present; the nested checks stop at the first missing
        /// one.
        /// </summary>
        public static bool ConditionsOk()
        {
            if (CaseLogic.ExtraFieldsExist)
            {
                if (CaseLogic.ExtraFields.Any(field => field.NameOrCodeEquals("datum_volmacht")))
                {
                    if (CaseLogic.ExtraFields.Any(field => field.NameOrCodeEquals("polisnummer")))
                    {
                        return CaseLogic.ExtraFields.Any(field => field.NameOrCodeEquals("claimnummer"));
                    }
                }
            }
            return false;
        }

        public override void BeforePrint(Dictionary<string, string> bodyProperties)
        {
            base.BeforePrint(bodyProperties);

            // State is reset here so that printing the same body again starts from the case table
            // with zero totals.
            _currentSection = SpecificationSection.CaseSection;

            _totalDuration = 0;
            _totalFeeAmount = 0;
            _totalDisbursementAmount = 0;

            var invoicedActivites = this._invoice.InvoicedActivities;
            var caseLines = new List<CaseSpecificationLine>();
            // Loads each case billed on the invoice once, because Distinct removes repeated case
            // ids coming from several activities.
            var filter = new CaseFilter()
            {
                CaseIds = invoicedActivites
                    .Select(act => act.CaseId)
                    .Distinct()
            };
            var caselist = new CaseList();
            caselist.ReadList(filter);
            foreach (var oCase in caselist.OrderBy(c => c.Number))
            {
                // All activities of this case; their durations and amounts are summed into one
                // line, so three activities of 30, 45 and 15 minutes give a single line of 90
                // minutes.
                var activitesCase = invoicedActivites.Where(act => act.CaseId == oCase.Id);

                var caseSpecificationLine = new CaseSpecificationLine()
                {
                    CaseNumber = oCase.Number,
                    PolisnummerVerzekeraar = oCase.GetExtraFieldValueAsString("polisnummer"),
                    NaamVerzekeraar = oCase.GetClientRelationshipByRoleNameOrCode("verzekeraar")?.Client?.CompanyFullName ?? string.Empty,
                    CompanyNameEmployer = oCase.GetClientRelationshipByRoleNameOrCode("werkgever")?.Client?.CompanyFullName ?? string.Empty,
                    FullNameEmployee = oCase.GetClientRelationshipByRoleNameOrCode("werknemer")?.Client?.FullName ?? string.Empty,
                    DurationInMinutes = activitesCase.Sum(act => act.Duration),
                    Amount = activitesCase.Sum(act => act.Amount)
                };
                caseLines.Add(caseSpecificationLine);
            }
            this._casesTotals = caseLines.GetEnumerator();
            // Leaves the enumerator before the first line, so the first MoveNext in
            // CreateListPrintableObjects yields the first case.
            this._casesTotals.Reset();

            var disbs = this._invoice.InvoicedDisbursementsSorted;
            // Activities with a non-zero rate per km and a positive distance become extra
            // disbursement lines, appended after the sorted invoiced disbursements.
            foreach (var act in invoicedActivites.Where(act => act.TravelingCostPerKm != 0 && act.Distance > 0))
            {
                var disbFromActivity = new DummyInvoicedDisbursement();
                disbFromActivity.InvoiceId = act.InvoiceId;
                disbFromActivity.CaseId = act.CaseId;
                disbFromActivity.Date = act.Date;
                // Amount and AmountInvoiced get the same calculated travel cost; the table shows
                // and totals AmountInvoiced.
                disbFromActivity.Amount = disbFromActivity.AmountInvoiced = DisbursementLogic.CalculateTravelExpenses(act);
                // The bracketed tokens stay in the text in the same variable form that is passed
                // to PrintableObject.SubstituteVariables elsewhere in this class.
                disbFromActivity.Description = string.Format("[%t.+travelexpenses%] {0} [%t.kmat%] {1}, {2}",
                    act.Distance.ToString(),
                    GlobalMethods.MoneyToPrintableStringWithCurrencySymbol(act.TravelingCostPerKm, this._invoice.Language),
                    act.Destination);
                // A client factor below 1 means only part is charged, so that part is appended as
                // a percentage.
                if (act.ClientFactor < 1)
                {
                    disbFromActivity.Description += string.Format(" ([%t.+yourpart%]: {0})", Norlania.Library.Converters.NorlaniaToStringConverter.PercentageToPrintableString(act.ClientFactor));
                }
                // The VAT rate is taken from the default for the activity date.
                disbFromActivity.VatPercentage = Vat.GetDefaultRate(act.Date);

                disbs.Add(disbFromActivity);
            }
            this._disbursements = disbs.GetEnumerator();
            this._disbursements.Reset();
        }

        protected override void CreateListPrintableObjects()
        {
            this._pageBodies = new List<ICollection<PrintableObject>>();
            // Vertical position where the next table starts, beginning just below the report head.
            var cmyBody = this._cmyReportHeadHeight;
            var printableObjectsOfPageBody = new System.Collections.ObjectModel.Collection<PrintableObject>();

            PrintableTable table;
            // Caseberekening
            if (this._currentSection == SpecificationSection.CaseSection)
            {
                // The first case line is added without a height check, so each table always holds
                // at least one data row.
                if (this._casesTotals.MoveNext())
                { 
                    table = new PrintableTable();
                    printableObjectsOfPageBody.Add(table);
                    this.AddCaseColumns(table, cmyBody);
                    this.AddCaseLine(table, this._casesTotals.Current);

                    while (this._casesTotals.MoveNext())
                    {
                        this.AddCaseLine(table, this._casesTotals.Current);

                        // When the line just added makes the table report too tall, that line is
                        // taken back, the page is closed with a subtotal, and the same line opens
                        // the next page after the carried-over subtotal.
                        if (this.CheckTableHeight(table))
                        {
                            // The removal also subtracts the line from the totals, so the subtotal
                            // excludes it and it is not counted twice when re-added.
                            this.RemoveCaseLine(table, this._casesTotals.Current);
                            this.AddActivitiesSubtotalLine(table);
                            this._pageBodies.Add(printableObjectsOfPageBody);
                            this.PrepareNextPage(ref cmyBody, ref printableObjectsOfPageBody, ref table);

                            this.AddCaseColumns(table, cmyBody);
                            this.AddCasesTransportSubtotalLine(table);
                            this.AddCaseLine(table, this._casesTotals.Current);
                        }
                    }

                    this.AddActivitiesTotalLine(table);
                    // The disbursement table is placed below the finished case table on the same
                    // page, one unit lower.
                    cmyBody += table.CmyCalculateHeight(this._styles, this);
                    cmyBody++;
                }
                // Reached even when there are no cases, so the disbursement table is then the
                // first table on the page.
                this._currentSection = SpecificationSection.DisbursementSection;
            }
            
            // Onkostenplaat
            Guid previousCaseId = Guid.Empty;
            // previousCaseId starts as Guid.Empty, so the first disbursement that belongs to a
            // case gets a case heading.
            if (this._currentSection == SpecificationSection.DisbursementSection &&
                this._disbursements.MoveNext())
            {
                table = new PrintableTable();
                printableObjectsOfPageBody.Add(table);
                this.AddDisbursementColumns(table, cmyBody);
                if (this._disbursements.Current != null &&
                    this._disbursements.Current.CaseId != previousCaseId)
                {
                    previousCaseId = this._disbursements.Current.CaseId;
                    this.AddDisbursementsCaseLine(table, this._disbursements.Current.Case.Name );
                }
                this.AddDisbursementLine(table, this._disbursements.Current);

                while(this._disbursements.MoveNext())
                {
                    // A heading is printed whenever CaseId differs from the previous line's, so a
                    // case gets a single heading only while its lines are adjacent in the list.
                    if (this._disbursements.Current.CaseId != previousCaseId)
                    {
                        // The empty row, heading and extra empty row are all added before the
                        // height check, so that a heading is never left at the bottom of a page
                        // without room below it.
                        table.AddEmptyRow();
                        previousCaseId = this._disbursements.Current.CaseId;
                        this.AddDisbursementsCaseLine(table, this._disbursements.Current.Case.Name);
                        table.AddEmptyRow();
                        if (this.CheckTableHeight(table))
                        {
                            // These calls undo, from the end, the three rows just added above; the
                            // heading is then printed again at the top of the new page.
                            table.RemoveRow();      // Die van het vorige dossier
                            table.RemoveRow();      // Het lege regeltje
                            table.RemoveRow();      // De dossierregel

                            this.AddDisbursementsSubtotalLine(table);
                            this._pageBodies.Add(printableObjectsOfPageBody);
                            this.PrepareNextPage(ref cmyBody, ref printableObjectsOfPageBody, ref table);

                            this.AddDisbursementColumns(table, cmyBody);
                            this.AddDisbursementsTransportSubtotalLine(table);
                            
                            table.AddEmptyRow();
                            this.AddDisbursementsCaseLine(table, this._disbursements.Current.Case.Name);
                        }
                        else
                        {
                            // The heading fits, so the trailing empty row, which was only needed
                            // for the height check, is dropped again.
                            table.RemoveRow();  // Het lege regeltje
                        }
                    }
                    this.AddDisbursementLine(table, this._disbursements.Current);
                    // Same overflow handling as for case lines; the moved disbursement continues
                    // on the next page without its case heading being repeated.
                    if (this.CheckTableHeight(table))
                    {
                        this.RemoveDisbursementLine(table, this._disbursements.Current);
                        this.AddDisbursementsSubtotalLine(table);
                        this._pageBodies.Add(printableObjectsOfPageBody);
                        this.PrepareNextPage(ref cmyBody, ref printableObjectsOfPageBody, ref table);

                        this.AddDisbursementColumns(table, cmyBody);
                        this.AddDisbursementsTransportSubtotalLine(table);
                        this.AddDisbursementLine(table, this._disbursements.Current);
                    }
                }
                this.AddDisbursementsTotalLine(table);
            }

            // The last page body is always added, so at least one page body exists even with no
            // cases and no disbursements.
            this._pageBodies.Add(printableObjectsOfPageBody);
            this._enumeratorPageBodies = this._pageBodies.GetEnumerator();
        }

        /// <summary>
        /// The case table uses a fixed left position of 0.5 and eight columns; the header array is
        /// indexed by the returned column numbers, so it assumes a fresh table numbered 0 to 7.
        /// </summary>
        protected void AddCaseColumns(PrintableTable table, float cmyTop)
        {
            table.CmyTop = cmyTop;
            table.CmxLeft = 0.5f;
            var colHeadTexts = new string[8];
            this._caseNumber = table.AddColumn(1.9f);
            colHeadTexts[this._caseNumber] = Internationalization.I.T("Dossiernr");
            this._casePolisnummer = table.AddColumn(2.2f);
            colHeadTexts[this._casePolisnummer] = Internationalization.I.T("Polisnr");
            this._caseVerzekeraar = table.AddColumn(3.5f);
            colHeadTexts[this._caseVerzekeraar] = Internationalization.I.T("Verzekeraar");
            this._caseWerkgever = table.AddColumn(3.5f);
            colHeadTexts[this._caseWerkgever] = Internationalization.I.T("Werkgever");
            this._caseWerknemer = table.AddColumn(3.5f);
            colHeadTexts[this._caseWerknemer] = Internationalization.I.T("Werknemer");
            this._caseTimeInMinutes = table.AddColumn(1.2f, TextAlignment.Right);
            colHeadTexts[this._caseTimeInMinutes] = Internationalization.I.T("Tijd in min.");
            this._caseTimeInHours = table.AddColumn(1.2f, TextAlignment.Right);
            colHeadTexts[this._caseTimeInHours] = Internationalization.I.T("Tijd in uren");
            this._caseAmount = table.AddColumn(1.9f, TextAlignment.Right);
            colHeadTexts[this._caseAmount] = Internationalization.I.T("Bedrag");
            table.AddRow(colHeadTexts, TABLE_HEAD_STYLE, PrintableTable.Border.Below);
        }

        /// <summary>
        /// Fills one row by the stored column indexes and adds the line to the running totals,
        /// which RemoveCaseLine reverses.
        /// </summary>
        private void AddCaseLine(PrintableTable table, CaseSpecificationLine specification)
        {
            string[] texts = new string[table.ColCount];
            StringTools.SetValueIfInBound(texts, this._caseNumber, specification.CaseNumber);
            StringTools.SetValueIfInBound(texts, this._casePolisnummer, specification.PolisnummerVerzekeraar);
            StringTools.SetValueIfInBound(texts, this._caseVerzekeraar, specification.NaamVerzekeraar);
            StringTools.SetValueIfInBound(texts, this._caseWerkgever, specification.CompanyNameEmployer);
            StringTools.SetValueIfInBound(texts, this._caseWerknemer, specification.FullNameEmployee);
            StringTools.SetValueIfInBound(texts, this._caseTimeInMinutes, specification.DurationInMinutes.ToString());
            // Hours are shown with one decimal, for example 95 minutes gives 1.583… and prints as
            // 1.6.
            StringTools.SetValueIfInBound(texts, this._caseTimeInHours, specification.DurationInHours.ToString("0.0"));
            StringTools.SetValueIfInBound(texts, this._caseAmount, Norlania.Library.Converters.NorlaniaToStringConverter.MoneyToPrintableString(specification.Amount));
            this._totalDuration += specification.DurationInMinutes;
            this._totalFeeAmount += specification.Amount;
            table.AddRow(texts);
        }

        /// <summary>
        /// Only valid directly after the matching AddCaseLine, because it removes the table's last
        /// row and subtracts that same line's values.
        /// </summary>
        private void RemoveCaseLine(PrintableTable table, CaseSpecificationLine specification)
        {
            this._totalDuration -= specification.DurationInMinutes;
            this._totalFeeAmount -= specification.Amount;

            table.RemoveRow();
        }

        protected void AddActivitiesTotalLine(PrintableTable table)
        {
            this.AddCasesSubtotalLine(table, PrintableObject.SubstituteVariables("[%t.+total%]", this), TOTAL_LINE_STYLE, true);
        }

        private void AddActivitiesSubtotalLine(PrintableTable table)
        {
            this.AddCasesSubtotalLine(table, PrintableObject.SubstituteVariables("[%t.+subtotal%]", this), TOTAL_LINE_STYLE, true);
        }

        /// <summary>
        /// Opens a continued page with the totals brought forward, followed by a spacer row.
        /// </summary>
        private void AddCasesTransportSubtotalLine(PrintableTable table)
        {
            this.AddCasesSubtotalLine(table, PrintableObject.SubstituteVariables("[%t.+subtotalpreviouspage%]", this), null, false);
            table.AddEmptyRow();
        }

        /// <summary>
        /// Case headings show only the case name in the description column, with the Case style.
        /// </summary>
        private void AddDisbursementsCaseLine(PrintableTable table, string caseName)
        {
            string[] texts = new string[table.ColCount];
            texts[this._disbDescriptionIndex] = caseName;
            table.AddRow(texts, "Case");
        }

        /// <summary>
        /// The label goes in the employee column so that it sits left of the time and amount
        /// totals; hours are computed from the total minutes in the same way as for single lines.
        /// </summary>
        private void AddCasesSubtotalLine(PrintableTable table, string description, string style, bool lineAbove)
        {
            string[] texts = new string[table.ColCount];
            StringTools.SetValueIfInBound(texts, this._caseWerknemer, description);
            StringTools.SetValueIfInBound(texts, this._caseTimeInMinutes, this._totalDuration.ToString());
            StringTools.SetValueIfInBound(texts, this._caseTimeInHours, (this._totalDuration / 60m).ToString("0.0"));
            StringTools.SetValueIfInBound(texts, this._caseAmount, Norlania.Library.Converters.NorlaniaToStringConverter.MoneyToPrintableString(this._totalFeeAmount));

            table.AddRow(texts, style, lineAbove ? PrintableTable.Border.Above : PrintableTable.Border.None);
        }

        protected void AddDisbursementsTotalLine(PrintableTable table)
        {
            this.AddDisbursementsSubtotalLine(table, PrintableObject.SubstituteVariables("[%t.+total%]", this), TOTAL_LINE_STYLE, true);
        }

        private void AddDisbursementsSubtotalLine(PrintableTable table)
        {
            this.AddDisbursementsSubtotalLine(table, PrintableObject.SubstituteVariables("[%t.+subtotal%]", this), TOTAL_LINE_STYLE, true);
        }

        /// <summary>
        /// Skipped when the carried total is zero, so no previous-page line showing 0 is printed
        /// along with its spacer row.
        /// </summary>
        private void AddDisbursementsTransportSubtotalLine(PrintableTable table)
        {
            if (this._totalDisbursementAmount != 0)
            {
                this.AddDisbursementsSubtotalLine(table, PrintableObject.SubstituteVariables("[%t.+subtotalpreviouspage%]", this), null, false);
                table.AddEmptyRow();
            }
        }

        private void AddDisbursementsSubtotalLine(PrintableTable table, string description, string style, bool lineAbove)
        {
            string[] texts = new string[table.ColCount];
            StringTools.SetValueIfInBound(texts, this._disbDescriptionIndex, description);
            StringTools.SetValueIfInBound(texts, this._disbAmountIndex, Norlania.Library.Converters.NorlaniaToStringConverter.MoneyToPrintableString(this._totalDisbursementAmount, this._invoice.Language));

            if (lineAbove)
            {
                table.AddRow(texts, style, PrintableTable.Border.Above);
            }
            else
            {
                table.AddRow(texts, style, PrintableTable.Border.None);
            }
        }

        /// <summary>
        /// Unlike the case table, this table starts at the body's left margin; the column widths
        /// come from configuration, with defaults of 2, 4, 2 and 1.
        /// </summary>
        protected void AddDisbursementColumns(PrintableTable table, float cmyTop)
        {
            table.CmyTop = cmyTop;
            table.CmxLeft = this._cmxLeftMargin;
            var colHeadTexts = new string[4];

            this._disbDateIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationDisbursementDateWidth", 2));
            colHeadTexts[this._disbDateIndex] = PrintableObject.SubstituteVariables("[%t.+date%]", this);
            this._disbDescriptionIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationDisbursementDescriptionWidth", 4));
            colHeadTexts[this._disbDescriptionIndex] = PrintableObject.SubstituteVariables("[%t.+description%]", this);
            this._disbAmountIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationDisbursementAmountWidth", 2), TextAlignment.Right);
            colHeadTexts[this._disbAmountIndex] = PrintableObject.SubstituteVariables("[%t.+amount%]", this);
            if (!this._invoice.NoVat)
            {
                this._disbVatIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationDisbursementVatWidth", 1), TextAlignment.Right);
                colHeadTexts[this._disbVatIndex] = PrintableObject.SubstituteVariables("[%t.+vat%]", this);
            }

            // The header array always has four slots, but the row must match ColCount, which is 3
            // when the VAT column is omitted, so only the existing columns are copied.
            string[] oneLevelArray = new string[table.ColCount];
            for (int col = 0; col < table.ColCount; col++)
            {
                oneLevelArray[col] = colHeadTexts[col];
            }
            table.AddRow(oneLevelArray, TABLE_HEAD_STYLE, PrintableTable.Border.Below);
        }

        /// <summary>
        /// Null entries are ignored; for a real disbursement, AmountInvoiced is both printed and
        /// added to the running disbursement total.
        /// </summary>
        private void AddDisbursementLine(PrintableTable table, InvoicedDisbursement disbursement)
        {
            if (disbursement == null)
                return;
            string[] textForLine = new string[table.ColCount];
            StringTools.SetValueIfInBound(textForLine, this._disbDateIndex, Norlania.Library.Converters.NorlaniaToStringConverter.DateToString(disbursement.Date));
            StringTools.SetValueIfInBound(textForLine, this._disbDescriptionIndex, disbursement.Description);
            StringTools.SetValueIfInBound(textForLine, this._disbAmountIndex, Norlania.Library.Converters.NorlaniaToStringConverter.MoneyToPrintableString(disbursement.AmountInvoiced, this._invoice.Language));
            // A zero VAT percentage leaves the VAT cell empty.
            if (disbursement.VatPercentage > 0)
            {
                StringTools.SetValueIfInBound(textForLine, this._disbVatIndex, Norlania.Library.Converters.NorlaniaToStringConverter.PercentageToPrintableString(disbursement.VatPercentage, this._invoice.Language));
            }
            table.AddRow(textForLine);

            this._totalDisbursementAmount += disbursement.AmountInvoiced;
        }

        /// <summary>
        /// Only valid directly after the matching AddDisbursementLine, because it removes the last
        /// row and subtracts that line's amount.
        /// </summary>
        private void RemoveDisbursementLine(PrintableTable table, InvoicedDisbursement disbursement)
        {
            this._totalDisbursementAmount -= disbursement.AmountInvoiced;
            table.RemoveRow();
        }

        /// <summary>
        /// Rewinds the given enumerator and collects each employee's full name once, in order of
        /// first appearance, storing the list in _listEmployeeFullNames and returning an enumerator
        /// over it.
        /// </summary>
        private List<string>.Enumerator GetEmployeeList(IEnumerator<InvoicedActivity> activities)
        {
            this._listEmployeeFullNames = new List<string>();
            activities.Reset();
            while (activities.MoveNext())
            {
                if (!this._listEmployeeFullNames.Contains(activities.Current.Employee.FullName))
                    this._listEmployeeFullNames.Add(activities.Current.Employee.FullName);
            }

            return this._listEmployeeFullNames.GetEnumerator();
        }
    }
}
