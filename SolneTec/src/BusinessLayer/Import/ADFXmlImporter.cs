/*
 * Reads payments from an XML audit file. Every sbline transaction line with amount type "c" and
 * movement type "p" becomes a PaymentRow with date, description, amount and invoice reference.
 * GetAllTransactionLines streams the lines. When the document root has a namespace, it first
 * replaces _namespace with that namespace, so later element lookups use it. Any failure shows its
 * message in a message box and leaves Rows empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace SolneTec.BusinessLayer.Import
{
    internal class ADFXmlImporter
    {
        private List<PaymentRow> _rows;
        private XNamespace _namespace = "http://www.auditfiles.nl/XAF/3.2";
        public ADFXmlImporter(string path)
        {
            try
            {
                _rows = new List<PaymentRow>();

                foreach (XElement lineElement in GetAllTransactionLines(path))
                {
                    var amountType = (string)lineElement.Element(_namespace + "amntTp");
                    var movementType = (string)lineElement.Element(_namespace + "mutTp");

                    // If a line has no amntTp or mutTp element, the cast gives null and Equals
                    // throws, which drops the whole import through the catch below.
                    if (amountType.Equals("c", StringComparison.InvariantCultureIgnoreCase)
                        && movementType.Equals("p", StringComparison.InvariantCultureIgnoreCase))
                    {
                        var item = new PaymentRow();
                        // invDt must be exactly in yyyy-MM-dd form; any other form aborts the
                        // import.
                        item.PaymentDate = DateTime.ParseExact((string)lineElement.Element(_namespace + "invDt"),
                            "yyyy-MM-dd",
                            CultureInfo.InvariantCulture);
                        item.PaymentMemo = (string)lineElement.Element(_namespace + "desc");
                        // The explicit XElement-to-decimal conversion reads amnt in XML number
                        // format, with a dot as decimal separator, whatever the current culture.
                        item.PaymentAmount = (decimal)lineElement.Element(_namespace + "amnt");
                        item.PaymentInvoiceNumber = (string)lineElement.Element(_namespace + "invRef");
                        _rows.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                _rows.Clear();
            }
        }

        public ReadOnlyCollection<PaymentRow> Rows => _rows.AsReadOnly();

        private IEnumerable<XElement> GetAllTransactionLines(string path)
        {
            using (XmlReader reader = XmlReader.Create(path))
            {
                reader.MoveToContent();

                // The namespace is taken from the root element once MoveToContent has positioned
                // the reader on it.
                _namespace = string.IsNullOrEmpty(reader.NamespaceURI) ? _namespace : reader.NamespaceURI;

                reader.Read();
                while (!reader.EOF)
                {
                    // The qualified name is compared in lower case, so "sbLine" or "SBLINE" also
                    // match, but a prefixed name does not.
                    if (reader.NodeType == XmlNodeType.Element &&
                        reader.Name.ToLowerInvariant() == "sbline")
                    {
                        // ReadFrom already moves the reader past the element, so no Read follows
                        // it; two adjacent sbline elements are both returned.
                        var el = XNode.ReadFrom(reader) as XElement;
                        if (el != null)
                            yield return el;
                    }
                    else
                    {
                        // Every node that is not an sbline element is stepped over one Read at a
                        // time until the end of the file.
                        reader.Read();
                    }
                }
            }
        }
    }
}
