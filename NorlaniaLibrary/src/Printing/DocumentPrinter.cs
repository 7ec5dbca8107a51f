/*
 * Prints or previews a sequence of PrintableDocument objects as one continuous run of pages,
 * either through a System.Drawing PrintDocument or into A4 bitmaps. Both paths share one cursor
 * made of a document enumerator and a page enumerator. BeginPrint sets the cursor on the first
 * page, each page request draws the current page and advances it into the next document that has
 * pages, and EndPrint disposes it. The mode field selects printer or plain graphics drawing
 * functions. Print() can split a job over two printer settings, with FromPage and ToPage enforced
 * in the page handler.
 */
namespace Norlania.Library.Printing
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Windows.Forms;

    public class DocumentPrinter : IProgressMessenger
    {
        #region 'Public' Properties

        public IEnumerable<PrintableDocument> Documents
        {
            get { return this._documents; }
            set { this._documents = value; }
        }

        /// <summary>
        /// Orientation applied to every print document created here and to the printer settings
        /// passed in.
        /// </summary>
        public bool Landscape
        {
            get { return this._landscape; }
            set { this._landscape = value; }
        }

        public string JobTitle
        {
            get;
            set;
        }

        /// <summary>
        /// Settings for the first pass of Print(); a new default PrinterSettings is created and
        /// kept here when the field is null.
        /// </summary>
        public PrinterSettings PrinterSettingsFirstPage
        {
            get { return this._printerSettingsFirstPage; }
            set { _printerSettingsFirstPage = value; }
        }

        /// <summary>
        /// When set and not equal to the first-page settings, Print() sends the pages after the
        /// first sheet to these settings.
        /// </summary>
        public PrinterSettings PrinterSettingExtraPages
        {
            get { return _printerSettingExtraPages; }
            set { _printerSettingExtraPages = value; }
        }
        #endregion

        #region 'Protected' and 'Private' Declarations

        protected const float CM_PER_INCH = 2.54f;
        /// <summary>
        /// Default preview resolution in dots per inch; 100 matches the hundredth-of-an-inch unit
        /// used when printing.
        /// </summary>
        protected const float dpi_PRINTER_SCALE = 100.0f;

        /// <summary>
        /// A4 paper size in inches: 210 mm and 297 mm divided by 25.4.
        /// </summary>
        protected const float inch_A4_WIDTH = 8.267716f;
        protected const float inch_A4_HEIGHT = 11.692914f;

        private enum ModeEnumeration { PrintingMode, PreviewMode }
        /// <summary>
        /// Starts as preview; CreatePrintDocument and CreatePrintPreview each set it, and it keeps
        /// the last value between calls.
        /// </summary>
        private ModeEnumeration _mode = ModeEnumeration.PreviewMode;

        private IEnumerable<PrintableDocument> _documents;
        /// <summary>
        /// Shared page cursor: while _nothingToPrint is false, both enumerators stand on a valid
        /// current document and page.
        /// </summary>
        private IEnumerator<PrintableDocument> _documentsEnumerator;
        private IEnumerator<PrintableDocument.PageStruct> _pagesEnumerator;

        /// <summary>
        /// Stays true until PrintDocumentBeginPrint finds a first document with at least one page;
        /// while it is true, page requests draw nothing.
        /// </summary>
        private bool _nothingToPrint = true;

        private bool _landscape;

        private PrinterSettings _printerSettingsFirstPage;
        private PrinterSettings _printerSettingExtraPages;

        /// <summary>
        /// One-based count of pages reached in the current PrintDocument job, skipped pages
        /// included; reset in BeginPrint and compared against FromPage and ToPage.
        /// </summary>
        private int _printingPageNum;

        protected string _progressMessage = string.Empty;
        #endregion

        #region Print and preview methods

        /// <summary>
        /// Prints the whole run once with the given settings, or with new default settings when
        /// null. On an invalid printer, a message box names the printer and the job is retried with
        /// a fresh PrintDocument that keeps its own default printer settings; errors from that
        /// retry are not reported.
        /// </summary>
        public void Print(PrinterSettings printerSettings)
        {
            try
            {
                if (printerSettings == null)
                {
                    printerSettings = new PrinterSettings();
                }
                // Where the settings keep one page settings object, this changes the caller's, which
                // stays landscape or portrait after the call.
                printerSettings.DefaultPageSettings.Landscape = this.Landscape;
                using (var document = this.CreatePrintDocument())
                {
                    document.PrinterSettings = printerSettings;
                    // Assigning PrinterSettings takes that printer's page settings in place of the
                    // document's own, so the orientation is set again after it.
                    document.DefaultPageSettings.Landscape = this.Landscape;
                    document.Print();
               }
            }
            catch (InvalidPrinterException)
            {
                var printerName = this._printerSettingsFirstPage == null ? string.Empty : this._printerSettingsFirstPage.PrinterName;
                MessageBox.Show("Kan printer " + printerName + " niet vinden." +
                                Environment.NewLine + "Het document wordt op de standaard printer afgedrukt.");
                try
                {
                    using (var document = this.CreatePrintDocument())
                    {
                        document.Print();
                    }
                }
                catch
                {
                    
                }
            }
        }

        /// <summary>
        /// Prints with PrinterSettingsFirstPage, and in two passes on the same PrintDocument when
        /// PrinterSettingExtraPages is set and differs. Each Print call raises BeginPrint again, so
        /// the second pass restarts the cursor and the page handler skips up to FromPage. Example
        /// with duplex: the first pass prints pages 1 to 2, and the second prints from page 3 with
        /// the extra settings.
        /// </summary>
        public void Print()
        {
            try
            {
                using (var document = this.CreatePrintDocument())
                {
                    if (this._printerSettingsFirstPage == null)
                        _printerSettingsFirstPage = new PrinterSettings();
                    
                    document.PrinterSettings = this._printerSettingsFirstPage;
                    // Assigning PrinterSettings takes that printer's page settings in place of the
                    // document's own, so the orientation is set again after each assignment.
                    document.DefaultPageSettings.Landscape = this.Landscape;

                    // Evaluate settings, so that if they are equal, only use the printer settings for the first print.
                    if (this._printerSettingExtraPages != null)
                        if (SharedPrinterTools.PrintersSettingsAreEqual(this._printerSettingsFirstPage, this._printerSettingExtraPages))
                            this._printerSettingExtraPages = null;
                    
                    // Any Duplex value other than Simplex counts, provided the printer can duplex;
                    // the first sheet then holds pages 1 and 2.
                    var doDuplex = this._printerSettingsFirstPage.CanDuplex && !(this._printerSettingsFirstPage.Duplex == Duplex.Simplex);
                    
                    // Clearing the extra settings above lasts beyond this call, so later calls on
                    // this instance print in a single pass.
                    if (this._printerSettingExtraPages != null)
                    {
                        document.PrinterSettings.FromPage = 1;
                        if (!doDuplex)
                            document.PrinterSettings.ToPage = 1;
                        else
                            document.PrinterSettings.ToPage = 2;
                    }

                    document.Print();

                    if (this._printerSettingExtraPages != null)
                    {
                        // Read before the settings are switched, because the new settings object
                        // carries its own page range. The second pass starts on the page after the
                        // first pass's last.
                        var firstToPrintNumber = document.PrinterSettings.ToPage;
                        document.PrinterSettings = this._printerSettingExtraPages;                        
                        document.DefaultPageSettings.Landscape = this.Landscape;
                        document.PrinterSettings.FromPage = firstToPrintNumber + 1;

                        document.Print();
                    }
                    
                }
            }
            catch (InvalidPrinterException)
            {
                var printerName = this._printerSettingsFirstPage == null ? string.Empty : this._printerSettingsFirstPage.PrinterName;
                MessageBox.Show("Kan printer " + printerName + " niet vinden." +
                                Environment.NewLine + "Het document wordt op de standaard printer afgedrukt.");
                try
                {
                    using (var document = this.CreatePrintDocument())
                    {
                        document.Print();
                    }
                }
                catch
                {
                    
                }
            }
        }

        /// <summary>
        /// Switches to printing mode and wires the three print events to this instance, so every
        /// print of the returned document drives the shared cursor. An empty or null JobTitle gives
        /// a fixed default name; otherwise the title goes through PathTools.SanitizePrintJobName.
        /// </summary>
        private PrintDocument CreatePrintDocument()
        {
            this._mode = ModeEnumeration.PrintingMode;            
            
            var printDocument = new PrintDocument 
                { 
                    DocumentName = string.IsNullOrEmpty(this.JobTitle) ? "Ixmemex" : PathTools.SanitizePrintJobName(this.JobTitle), 
                    DefaultPageSettings = { Landscape = this._landscape } 
                };
            printDocument.BeginPrint += this.OnPrintDocumentBeginPrint;
            printDocument.EndPrint += this.OnPrintDocumentEndPrint;
            printDocument.PrintPage += this.OnPrintDocumentPrintPage;

            return printDocument;
        }

        public IList<BitmapInMemory> CreatePrintPreview()
        {
            return CreatePrintPreview(dpi_PRINTER_SCALE);
        }

        ///<summary>Create a print preview and return a list of bitmap and associated source file ids</summary>
        public IList<BitmapInMemory> CreatePrintPreview(float dpiResolution)
        {
            // Renders every page into one reused A4 bitmap and adds a BitmapInMemory per page,
            // carrying the source id of that page's document. At 100 dpi the bitmap is 826 by 1169
            // pixels, the int casts dropping the fractions of 826.77 and 1169.29.
            this._mode = ModeEnumeration.PreviewMode;
            var morePages = true;
            var result = new List<BitmapInMemory>();
            this.PrintDocumentBeginPrint();
            // Gotta make sure this bitmap gets disposed in big batch processing!
            var preview = new Bitmap((int)(inch_A4_WIDTH * dpiResolution), (int)(inch_A4_HEIGHT * dpiResolution));
            preview.SetResolution(dpiResolution, dpiResolution);
            try
            {
                this.RaiseProcessStartedEvent();
                var pageNum = 0;
                // The loop runs at least once, so with nothing to print the result holds one blank
                // white page with an empty id.
                while (morePages)
                {
                    pageNum++;
                    this.ProgressMessage = "Bezig met genereren van afdrukvoorbeeld." + Environment.NewLine + "Pagina " + pageNum + ".";
                    var g = Graphics.FromImage(preview);
                    // Needed because the same bitmap still holds the previous page's drawing.
                    g.FillRectangle(Brushes.White, g.ClipBounds);
                    Guid sourceId;
                    morePages = this.PrintDocumentPrintPage(g, out sourceId);
                    result.Add(new BitmapInMemory(preview) { Id = sourceId });
                }
            }
            finally
            {
                // Runs even when a page throws, so ProcessFinished is raised and both the cursor
                // and the bitmap are released.
                this.RaiseProcessFinishedEvent();
                this.PrintDocumentEndPrint();
                preview.Dispose();
            }

            return result;
        }
        #endregion

        #region Printing methods

        /// <summary>
        /// Draws the page's objects in their stored order, each one receiving the mode-chosen
        /// drawing functions and the document's styles.
        /// </summary>
        private void PrintPage(Graphics g, PrintableDocument document, PrintableDocument.PageStruct page)
        {
            // Make 'printing functions' available to the printable objects by means of an interface.
            var printingFunctions = this.GetPrintingFunctions(g);
            foreach (var printableObject in page.Objects)
            {
                // document.Styles are the styles defined in the report template
                printableObject.Print(printingFunctions, document.Styles);
            }
        }

        /// <summary>Set up a printing functions interface by checking the mode in use</summary>
        private IPrintingFunctions GetPrintingFunctions(Graphics g)
        {
            IPrintingFunctions printingFunctions;
            // Any mode other than PrintingMode gets the plain graphics functions.
            switch (this._mode)
            {
                case ModeEnumeration.PrintingMode:
                    printingFunctions = new PrinterPrintingFunctions(g);
                    break;
                default:
                    printingFunctions = new GraphicsPrintingFunctions(g);
                    break;
            }
            return printingFunctions;
        }

        /// <summary>
        /// Runs at the start of each PrintDocument.Print call; cancelling when there is nothing to
        /// print ends the job before any page request.
        /// </summary>
        private void OnPrintDocumentBeginPrint(object sender, PrintEventArgs e)
        {
            this._printingPageNum = 0;
            this.PrintDocumentBeginPrint();
            if (this._nothingToPrint)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Places the cursor on the first page of the first document and records in _nothingToPrint
        /// whether that succeeded; both printing and preview use it.
        /// </summary>
        private void PrintDocumentBeginPrint()
        {
            // No documents to print
            if (this._documents == null)
            {
                this._nothingToPrint = true;
                return;
            }
            // A fresh enumerator already stands before the first document; it is not Reset, as
            // iterator blocks and query results throw NotSupportedException from Reset.
            this._documentsEnumerator = this._documents.GetEnumerator();
            // No more documents to print
            if (!this._documentsEnumerator.MoveNext())
            {
                this._nothingToPrint = true;
                return;
            }
            this._pagesEnumerator = this._documentsEnumerator.Current.Pages.GetEnumerator();
            // No pages in first document
            if (!this._pagesEnumerator.MoveNext())
            {
                this._nothingToPrint = true;
                return;
            }
            this._nothingToPrint = false;
        }

        /// <summary>
        /// Handles one printer page request. The counter rises before the range checks, so it names
        /// the page about to be drawn. Example with FromPage 3: on the first request the counter is
        /// 1, two skips move cursor and counter to 3, and page 3 is drawn. If the skips run out of
        /// pages, the job is cancelled.
        /// </summary>
        private void OnPrintDocumentPrintPage(object sender, PrintPageEventArgs e)
        {
            this._printingPageNum++;

            // A hundredth of an inch as 0.72 pt: the default unit of a printer page, which Mono's PostScript output
            // (libgdiplus) applies to lines but not to text. Mono reuses the page's Graphics, so it starts afresh.
            e.Graphics.ResetTransform();
            e.Graphics.PageUnit = GraphicsUnit.Point;
            e.Graphics.ScaleTransform(0.72f, 0.72f);

            // Offset printer hard margins
            e.Graphics.TranslateTransform(-e.PageSettings.HardMarginX, -e.PageSettings.HardMarginY);

            // return properly when the page is past the end of range
            if (e.PageSettings.PrinterSettings.ToPage > 0 && this._printingPageNum > e.PageSettings.PrinterSettings.ToPage)
            {
                // A ToPage of zero or less sets no upper limit, here or in the check after
                // drawing.
                e.HasMorePages = false;
                return;
            }

            // Skip the pages before the start of the range
            while (this._printingPageNum < e.PageSettings.PrinterSettings.FromPage)
            {
                e.HasMorePages = this.SkipDocumentPrintPage();
                if (!e.HasMorePages)
                {
                    e.Cancel = true;
                    return;
                }
                this._printingPageNum++;
            }
            
            Guid sourceId;
            e.HasMorePages = this.PrintDocumentPrintPage(e.Graphics, out sourceId);

            // Extra failsafe!
            if (e.HasMorePages && this._printingPageNum >= e.PageSettings.PrinterSettings.ToPage
                && e.PageSettings.PrinterSettings.ToPage > 0)
            {
                // Stops after the page equal to ToPage even when the cursor has more, so one pass
                // never prints past its range.
                e.HasMorePages = false;
            }
        }

        /// <summary>
        /// Draws the current page, returns its document's source id and advances the cursor past
        /// documents with no pages. It returns false once the last page has been drawn, and returns
        /// false with an empty id when nothing is ready.
        /// </summary>
        private bool PrintDocumentPrintPage(Graphics g, out Guid sourceId)
        {
            sourceId = Guid.Empty;
            if (this._nothingToPrint)
            {
                return false;
            }
            this.PrintPage(g, this._documentsEnumerator.Current, this._pagesEnumerator.Current);
            sourceId = this._documentsEnumerator.Current.SourceId;
            
            var result = this._pagesEnumerator.MoveNext();
            if (result)
            {
                return true;
            }

            // Current document has no more pages, need to move to the next document that has pages
            while (this._documentsEnumerator.MoveNext())
            {
                this._pagesEnumerator.Dispose();
                this._pagesEnumerator = this._documentsEnumerator.Current.Pages.GetEnumerator();
                this._pagesEnumerator.Reset();
                // A following document with no pages is skipped.
                if (this._pagesEnumerator.MoveNext()) // Returns false if the collection is empty! Also acts as the first MoveNext here, as we just Reset()-ed.
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Advances the cursor exactly like PrintDocumentPrintPage but draws nothing; used to pass
        /// over pages before FromPage.
        /// </summary>
        private bool SkipDocumentPrintPage()
        {
            if (this._nothingToPrint)
            {
                return false;
            }
            if (this._pagesEnumerator.MoveNext())
            {
                return true;
            }

            // Current document has no more pages, need to move to the next document that has pages
            while (this._documentsEnumerator.MoveNext())
            {
                this._pagesEnumerator.Dispose();
                this._pagesEnumerator = this._documentsEnumerator.Current.Pages.GetEnumerator();
                this._pagesEnumerator.Reset();
                if (this._pagesEnumerator.MoveNext())
                {
                    return true;
                }
            }
            return false;
        }

        private void OnPrintDocumentEndPrint(object sender, PrintEventArgs e)
        {
            this.PrintDocumentEndPrint();
        }

        /// <summary>
        /// Disposes and clears both enumerators; the null checks let it run after a BeginPrint that
        /// stopped early, or a second time.
        /// </summary>
        private void PrintDocumentEndPrint()
        {
            if (this._documentsEnumerator != null)
            {
                this._documentsEnumerator.Dispose();
                this._documentsEnumerator = null;
            }
            if (this._pagesEnumerator != null)
            {
                this._pagesEnumerator.Dispose();
                this._pagesEnumerator = null;
            }
        }
        #endregion

        #region Progress Messenger

        public event EventHandler ProgressMessageChanged;

        public event EventHandler ProcessStarted;

        public event EventHandler ProcessFinished;

        /// <summary>
        /// Each assignment raises ProgressMessageChanged; the preview sets a new message once per
        /// page.
        /// </summary>
        public string ProgressMessage
        {
            get { return this._progressMessage; }
            protected set
            {
                this._progressMessage = value;
                if (this.ProgressMessageChanged != null)
                    this.ProgressMessageChanged(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// Events are raised only when a handler is attached; the preview raises ProcessStarted
        /// before its first page.
        /// </summary>
        protected void RaiseProcessStartedEvent()
        {
            if (this.ProcessStarted != null)
                this.ProcessStarted(this, new System.EventArgs());
        }

        protected void RaiseProcessFinishedEvent()
        {
            if (this.ProcessFinished != null)
                this.ProcessFinished(this, new System.EventArgs());
        }
        #endregion
    }
}
