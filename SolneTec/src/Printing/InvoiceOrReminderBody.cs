/*
 * Base for invoice and reminder page bodies: it holds layout margins, prints the introduction and
 * payment-conditions sentences, and hands out prebuilt pages one per call. BeforePrint resets page
 * state and reads margins and switches from the body properties. A derived
 * CreateListPrintableObjects builds all pages up front into _pageBodies, breaking them with
 * PageStart, the height checks and PrintClosingSentenceWithNewPageChecking. CreatePageContent then
 * returns those pages in order. A closing sentence that does not fit is held in _closingText and
 * placed at the top of the next page.
 */
using Norlania.Library;
using Norlania.Library.Converters;
using Norlania.Library.Printing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.VariableDefinitions;

namespace SolneTec.Printing
{
    public abstract class InvoiceOrReminderBody : DocumentBody
    {
        protected const string GROUP_HEAD_STYLE = "GroupHead";
        protected const string TABLE_HEAD_STYLE = "TableHead";
        protected const string TOTAL_LINE_STYLE = "TotalLine";

        /// <summary>
        /// Set only from the "alignment" or "textalignment" body properties; otherwise it keeps the
        /// enum's default value.
        /// </summary>
        protected Norlania.Library.Printing.TextAlignment _sentencesTextAlignment;

        protected float _cmxLeftMargin = 2.5f;
        protected float _cmxMoneyColumnWidth = 2.5f;
        protected float _cmxRightMargin = 15.5f;
        /// <summary>
        /// -1 means unset; only a positive value counts, and otherwise SetCreateFloatingText falls
        /// back to _cmxRightMargin.
        /// </summary>
        private float _cmxTextRightMargin = -1;
        protected float _cmxEuroWidth = 0.5f;
        protected float _cmxEmptyColumnWidth = 0.5f;

        protected bool _printIntroductionSentence = true;
        protected bool _printClosingSentence = true;
        protected PrintableText _closingText = null;

        protected bool _firstPage = true;

        /// <summary>
        /// Pages built by the derived class. Null means not yet built, and it is set back to null
        /// after the last page so the next print rebuilds.
        /// </summary>
        protected List<ICollection<PrintableObject>> _pageBodies = null;
        protected IEnumerator<ICollection<PrintableObject>> _enumeratorPageBodies = null;
        protected int _currentPage = 0;

        public InvoiceOrReminderBody()
        {
            AddVariableDefinition(new OfficeVariables());
            AddVariableDefinition(new KantoorVariables());
        }

        /// <summary>
        /// Margin fields are not reset here, so a property absent from bodyProperties keeps the
        /// value it already had, including one set by an earlier print.
        /// </summary>
        public override void BeforePrint(System.Collections.Generic.Dictionary<string, string> bodyProperties)
        {
            base.BeforePrint(bodyProperties);
            _firstPage = true;
            _closingText = null;
            _currentPage = 0;

            SetBodyProperties(bodyProperties);
        }

        protected void SetBodyProperties(Dictionary<string, string> bodyProperties)
        {
            string value;
            if (bodyProperties.TryGetValue("left", out value))
                _cmxLeftMargin = NorlaniaTypeConverter.ToFloat(value);
            if (bodyProperties.TryGetValue("right", out value))
                _cmxRightMargin = NorlaniaTypeConverter.ToFloat(value);
            if (bodyProperties.TryGetValue("textright", out value))
                _cmxTextRightMargin = NorlaniaTypeConverter.ToFloat(value);
            // Both keys set the same field; if both are present, "textalignment" wins because it
            // is read last.
            if (bodyProperties.TryGetValue("alignment", out value))
                _sentencesTextAlignment = PrintableObject.ToTextAlignment(value);
            if (bodyProperties.TryGetValue("textalignment", out value))
                _sentencesTextAlignment = PrintableObject.ToTextAlignment(value);
            if (bodyProperties.TryGetValue("closing", out value))
                _printClosingSentence = NorlaniaTypeConverter.ToBool(value);
            if (bodyProperties.TryGetValue("introduction", out value))
                _printIntroductionSentence = NorlaniaTypeConverter.ToBool(value);
        }

        /// <summary>
        /// Returns the y position for whatever follows. It is unchanged, with printableText null,
        /// when the text is empty before or after variable substitution; otherwise it advances by
        /// the text height plus a 0.5 cm gap.
        /// </summary>
        protected float SetCreateFloatingText(out PrintableText printableText, float cmyTop, string text)
        {
            printableText = null;
            if ((text == null) || (text.Length == 0))
                return cmyTop;
            text = PrintableObject.SubstituteVariables(text, this);
            if ((text == null) || (text.Length == 0))
                return cmyTop;
            // With the defaults the text is 15.5 − 2.5 = 13.0 cm wide. A "textright" of 17 widens
            // it to 14.5 cm while tables keep the 15.5 right margin.
            float cmxRightMargin = this._cmxTextRightMargin > 0 ? this._cmxTextRightMargin : this._cmxRightMargin;
            printableText = new PrintableText();
            printableText.CmyTop = cmyTop;
            printableText.CmxLeft = _cmxLeftMargin;
            printableText.CmxWidth = cmxRightMargin - _cmxLeftMargin;
            printableText.Text = text;
            printableText.TextAlignment = this._sentencesTextAlignment;
            cmyTop += printableText.CmyCalculateHeight(_styles, this);
            cmyTop += 0.5f;
            return cmyTop;
        }

        /// <summary>
        /// Returns true only when the closing sentence exists but would end below the report foot.
        /// It is then not added and stays in _closingText for PageStart to place on the next page.
        /// The 1 cm gap is added even when nothing is printed.
        /// </summary>
        protected bool PrintClosingSentence(ref float cmyTop, ICollection<PrintableObject> result)
        {
            if (!_printClosingSentence)
                return false;
            cmyTop += 1.0f;
            cmyTop = SetCreateFloatingText(out _closingText, cmyTop, "[%letter.paymentconditions%]");
            if ((_closingText != null) && (cmyTop > _cmyReportFootTop))
                return true;
            if (_closingText != null)
                result.Add(_closingText);
            return false;
        }

        /// <summary>
        /// On overflow the current page is stored in _pageBodies, which must already be non-null,
        /// and a new page is started that begins with the held closing sentence. The result is cast
        /// to Collection&lt;PrintableObject&gt;, so callers must pass that type.
        /// </summary>
        protected Collection<PrintableObject> PrintClosingSentenceWithNewPageChecking(ref float cmyTop, ICollection<PrintableObject> result)
        {
            if (PrintClosingSentence(ref cmyTop, result))
            {
                _firstPage = false;
                _pageBodies.Add(result);
                result = new Collection<PrintableObject>();
                PageStart(out cmyTop, result);
            }
            return (Collection<PrintableObject>)result;
        }

        /// <summary>
        /// Sets cmyTop to where body content starts. The first page starts below the report head
        /// and gets the introduction sentence; later pages start below the page head. Returns false
        /// only when a held closing sentence was placed, meaning the page already carries the
        /// closing text.
        /// </summary>
        protected bool PageStart(out float cmyTop, ICollection<PrintableObject> result)
        {
            if (_firstPage)
            {
                cmyTop = _cmyReportHeadHeight;
                if (_printIntroductionSentence)
                {
                    PrintableText closingText;
                    cmyTop = SetCreateFloatingText(out closingText, cmyTop, "[%letter.introduction%]");
                    if (closingText != null)
                        result.Add(closingText);
                }
                _firstPage = false;
            }
            else
            {
                cmyTop = _cmyPageHeadHeight;
                if (_closingText != null)
                {
                    _closingText.CmyTop = cmyTop;
                    result.Add(_closingText);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Starts an empty page whose only object is a new table. Because result is replaced, the
        /// caller must add the finished page to _pageBodies before calling this.
        /// </summary>
        protected void PrepareNextPage(ref float cmyTop, ref Collection<PrintableObject> result, ref PrintableTable table)
        {
            cmyTop = _cmyPageHeadHeight;
            result = new Collection<PrintableObject>();
            table = new PrintableTable();
            result.Add(table);
        }

        /// <summary>
        /// True when the table already extends past the page foot, that is, after a row was added.
        /// </summary>
        protected bool CheckTableHeight(PrintableTable table)
        {
            float cmyheight = table.CmyCalculateHeight(_styles, this);
            return ((cmyheight + table.CmyTop) > _cmyPageFootTop);
        }

        /// <summary>
        /// Checks before a row is added. For example, a top of 5, a table of 15 and a row of 0.6
        /// end at 20.6, which fits a foot at 21. Because the comparison is strict, a row ending
        /// exactly at the foot does not fit.
        /// </summary>
        protected bool TableWithRowFitsOnPage(PrintableTable table, string[] row)
        {
            float cmyRowheight = table.CmyCalculateRowHeightWithoutInsert(_styles, this, row);
            float cmyTableheight = table.CmyCalculateHeight(_styles, this);
            return (table.CmyTop + cmyTableheight + cmyRowheight < _cmyPageFootTop);
        }

        /// <summary>
        /// Hook for derived classes. CreatePageContent advances _enumeratorPageBodies right after
        /// calling it, so an override must fill _pageBodies and set that enumerator.
        /// </summary>
        protected virtual void CreateListPrintableObjects()
        {
        }

        /// <summary>
        /// Returns one prebuilt page per call, with true while more remain. With three pages the
        /// calls give true, true, false as _currentPage reaches 1, 2 and 3; an empty list yields an
        /// empty page and false.
        /// </summary>
        public override bool CreatePageContent(out ICollection<PrintableObject> result)
        {
            result = new Collection<PrintableObject>();
            if (_pageBodies == null)
                CreateListPrintableObjects();
            while (_enumeratorPageBodies.MoveNext())
            {
                _currentPage++;
                result = _enumeratorPageBodies.Current;
                if (_currentPage < _pageBodies.Count)
                    return true;
                // Clearing after the last page makes the next call rebuild the pages.
                _pageBodies = null;
                return false;
            }
            _pageBodies = null;
            return false;
        }
    }
}
