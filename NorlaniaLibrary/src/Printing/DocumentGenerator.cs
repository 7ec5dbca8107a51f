/*
 * Builds a PrintableDocument from a DocumentTemplate and an ITemplateBody. The template supplies
 * layout heights, styles and head and foot objects, and the body produces page contents one page
 * at a time. GenerateDocument first copies the template's layout values into the body. It then
 * lets the body fill pages between BeforePrint and AfterPrint, and finally wraps each page body
 * with the report or page head and foot, substituting the body's variables into every object. Both
 * properties must be set before the call, and the generator keeps no other state between calls.
 */
namespace Norlania.Library.Printing
{
    using System;
    using System.Collections.Generic;

    public class DocumentGenerator
    {
        #region 'Public' Properties

        /// <summary>
        /// Source of page contents and variable values; GenerateDocument writes the template's
        /// layout values into this object, so the instance assigned here is changed by each call.
        /// </summary>
        public ITemplateBody TemplateBody
        {
            get { return this._templateBody; }
            set { this._templateBody = value; }
        }

        public DocumentTemplate Template
        {
            get { return this._template; }
            set { this._template = value; }
        }
        #endregion

        #region 'Protected' and 'Private' Declarations

        private ITemplateBody _templateBody;

        private DocumentTemplate _template;
        #endregion

        /// <summary>
        /// Throws InvalidOperationException when Template or TemplateBody is null. Otherwise it
        /// returns a document with at least one page, because the page loop always keeps the body's
        /// last page. The pdfBackground string is stored on the document as given.
        /// </summary>
        public PrintableDocument GenerateDocument(string pdfBackground)
        {
            // Initialize document
            if (this._template == null)
            {
                throw new InvalidOperationException("Template is null");
            }
            if (this._templateBody == null)
            {
                throw new InvalidOperationException("TemplateBody is null");
            }

            // Must come before CreatePageBodies so that BeforePrint and CreatePageContent see the
            // template's head height, foot top and styles.
            this.SetTemplateBodyProperties();

            // Build the pages
            var pageBodies = this.CreatePageBodies();

            // Put together the document
            var document = this.CreateDocumentFromPageBodies(pageBodies);
            document.SourceId = this._templateBody.SourceId; // e.g. customer id
            // Transparently forward styles from the template to the PrintableDocument object
            document.Styles = this._template.Styles;
            document.PdfBackground = pdfBackground;
            return document;
        }
        
        private void SetTemplateBodyProperties()
        {
            this._templateBody.CmyReportHeadHeight = this._template.CmyReportHeadHeight;
            this._templateBody.CmyReportFootTop = this._template.CmyReportFootTop;
            this._templateBody.CmyPageHeadHeight = this._template.CmyPageHeadHeight;
            this._templateBody.CmyPageFootTop = this._template.CmyPageFootTop;
            this._templateBody.Styles = this._template.Styles;
        }

        /// <summary>
        /// The body hands back each page through its out parameter and says by its return value
        /// whether another page follows. The page returned along with false is still kept as the
        /// last page. Example: returns of true, true, false give three page bodies.
        /// </summary>
        private List<ICollection<PrintableObject>> CreatePageBodies()
        {
            //result variable contains; list(of pages); every page contains document from top to bottom; document object contains line objects, table objects etc.
            var pageBodies = new List<ICollection<PrintableObject>>();
            // One document has multiple pages
            bool morePages = true;
            ICollection<PrintableObject> pageBody;

            // Set up variables, initialize query variables from TemplateBody.BodyProperties
            this._templateBody.BeforePrint(this._template.BodyProperties);
            while (morePages)
            {
                morePages = this._templateBody.CreatePageContent(out pageBody);
                pageBodies.Add(pageBody);
            }
            // Tear down variables
            this._templateBody.AfterPrint();
            return pageBodies;
        }

        /// <summary>
        /// With three bodies, page 1 gets the report head, its body and the page foot; page 2 gets
        /// the page head, its body and the page foot; page 3 gets the page head, its body and the
        /// report foot. A single body gets both the report head and the report foot.
        /// </summary>
        private PrintableDocument CreateDocumentFromPageBodies(List<ICollection<PrintableObject>> pageBodies)
        {
            var document = new PrintableDocument();
            for (var i = 0; i < pageBodies.Count; i++)
            {
                var printableObjectList = new List<PrintableObject>();

                //List of objects for the first page; the report header
                if (i == 0)
                {
                    // Head and foot objects are substituted here, after every page body exists and
                    // AfterPrint has run, so they read the body's values as they stand at that
                    // point. Each page gets a fresh list built from the same template objects.
                    printableObjectList.AddRange(this.ParsePrintableObjects(this._template.ReportHeadObjects));
                }
                else
                {
                    //List of objects for all the other pages; the page headers
                    printableObjectList.AddRange(this.ParsePrintableObjects(this._template.PageHeadObjects));
                }

                printableObjectList.AddRange(this.ParsePrintableObjects(pageBodies[i]));

                // Document footer
                // Last page; report footer
                if (i == pageBodies.Count - 1)
                {
                    printableObjectList.AddRange(this.ParsePrintableObjects(this._template.ReportFootObjects));
                }
                else
                {
                    //All other pages; page footer
                    printableObjectList.AddRange(this.ParsePrintableObjects(this._template.PageFootObjects));
                }

                // AddPage numbers pages in the order added, so the body at index i becomes page i
                // + 1.
                document.AddPage(printableObjectList);
            }
            return document;
        }

        /// <summary>
        /// Returns an empty list for null input, so a missing head or foot collection adds nothing.
        /// Each object substitutes its variables against the body, and objects that return false
        /// are left out; images and lines do this when their conditions fail.
        /// </summary>
        private ICollection<PrintableObject> ParsePrintableObjects(IEnumerable<PrintableObject> printableObjects)
        {
            if (printableObjects == null)
            {
                return new List<PrintableObject>();
            }

            var result = new List<PrintableObject>();
            foreach (var printableObject in printableObjects)
            {
                PrintableObject substitutedPrintableObject;
                if (printableObject.SubstituteVariables(this._templateBody, out substitutedPrintableObject))
                {
                    result.Add(substitutedPrintableObject);
                }
            }
            return result;
        }
    }
}
