/*
 * Holds a document's pages, each an ordered collection of printable objects with a one-based page
 * number, together with the source id, styles and PDF background that the generator sets.
 */
namespace Norlania.Library.Printing
{
    using System;
    using System.Collections.Generic;

    public class PrintableDocument : DocumentOrTemplate
    {
        #region 'Public' Properties

        /// <summary>
        /// A value type, so a copy read from Pages does not change the stored page.
        /// </summary>
        public struct PageStruct
        {
            public int Number;
            public ICollection<PrintableObject> Objects;
        }

        public PrintableDocument()
        {
            this._pages = new List<PageStruct>();
        }

        public Guid SourceId { get; set; }

        public string PdfBackground { get; set; }
        #endregion

        #region 'Protected' and 'Private' Declarations

        protected List<PageStruct> _pages;
        #endregion

        // Add page to document
        public int AddPage(ICollection<PrintableObject> objects)
        {
            // Recreates the list if a subclass has set the protected field to null. The new page's
            // number is the count before adding plus one, so the first page added is page 1.
            if (this._pages == null)
            {
                this._pages = new List<PageStruct>();
            }
            var page = new PageStruct();

            // Page number depends on the amount of elements already in the page list
            page.Number = this._pages.Count + 1;
            page.Objects = objects;

            this._pages.Add(page);

            return page.Number;
        }


        public int PageCount
        {
            get
            {
                if (this._pages == null)
                {
                    return 0;
                }
                return this._pages.Count;
            }
        }

        /// <summary>
        /// Returns the list itself, not a copy; DocumentPrinter enumerates it directly.
        /// </summary>
        internal ICollection<PageStruct> Pages
        {
            get { return this._pages; }
        }
    }
}
