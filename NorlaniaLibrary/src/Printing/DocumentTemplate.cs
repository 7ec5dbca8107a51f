/*
 * Loads a printing template from an XML file. The root element's name becomes the report type, and
 * its styles, reporthead, pagehead, pagefoot, reportfoot and body children fill the fields below.
 * Each head or foot section yields a list of printable objects plus one value in centimetres: a
 * height for heads and a top position for feet. Body children become a lowercase name-to-text
 * dictionary. The parameterless constructor only sets default measurements; the file constructor
 * then calls ReadTemplateFile, after which the getters expose what was read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Norlania.Library.Converters;

namespace Norlania.Library.Printing
{
    public class DocumentTemplate : DocumentOrTemplate
    {

        #region Fields

        private const string NO_VALUE = "NO_VALUE";
        private String _reportType;
        private IEnumerable<PrintableObject> _reportHeadObjects;
        private IEnumerable<PrintableObject> _reportFootObjects;
        private IEnumerable<PrintableObject> _pageHeadObjects;
        private IEnumerable<PrintableObject> _pageFootObjects;
        /// <summary>
        /// Centimetre values: the two head fields are heights and the two foot fields are top
        /// positions.
        /// </summary>
        private float _cmyReportHeadHeight;
        private float _cmyReportFootTop;
        private float _cmyPageHeadHeight;
        private float _cmyPageFootTop;
        /// <summary>
        /// Null until ReadTemplateFile runs, and rebuilt empty on each read.
        /// </summary>
        private Dictionary<string, string> _bodyProperties;

        #endregion

        #region Methods and properties

        /// <summary>
        /// These defaults match the fallback strings ReadTemplateFile passes to ReadAttribute: 5
        /// for head heights and 25 for foot tops.
        /// </summary>
        public DocumentTemplate()
            : base()
        {
            _cmyReportHeadHeight = 5;
            _cmyReportFootTop = 25;
            _cmyPageHeadHeight = 5;
            _cmyPageFootTop = 25;
        }

        /// <summary>
        /// Creates a DocumentTemplate.
        /// </summary>
        /// <param name="file">Full path to the XML file containing the template.</param>
        public DocumentTemplate(string file)
            : this()
        {
            // A missing file surfaces from Load as FileNotFoundException and is rethrown
            // unchanged; other errors, such as malformed XML, also reach the caller.
            try
            {
                ReadTemplateFile(file);
            }
            catch (FileNotFoundException)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads a template file in XML format,
        /// parses its elements
        /// and sets the resulting printable objects.
        /// </summary>
        /// <param name="file">Full path to the XML file.</param>
        public void ReadTemplateFile(string file)
        {
            // Only the body dictionary is reset here; the measurements and object lists are not. A
            // second read of a file lacking a section therefore keeps the earlier or default
            // values.
            _bodyProperties = new Dictionary<string, string>();

            XmlDocument x = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            x.XmlResolver = null;
            x.Load(file);
            // The root name keeps its original case, unlike the section names below.
            _reportType = x.DocumentElement.Name;
            foreach (XmlNode node in x.DocumentElement.ChildNodes)
            {
                // Section names match case-insensitively. Unknown children are ignored, and a
                // repeated section overwrites the earlier one.
                switch (node.Name.ToLower())
                {
                    case "styles":
                        // _styles is inherited; each styles section replaces it with a new
                        // StyleDefinitions.
                        _styles = new StyleDefinitions(XmlDocumentIO.StyleDefinitionsFromXmlNode(node));
                        break;
                    case "reporthead":
                        //Read the head height, and set it to 5cm if it wasn't read.
                        this._cmyReportHeadHeight = NorlaniaTypeConverter.ToFloat(XmlDocumentIO.ReadAttribute(node, "height", "5"));
                        _reportHeadObjects = XmlDocumentIO.PrintableObjectsFromXmlNode(node, file);
                        break;
                    case "pagehead":
                        _cmyPageHeadHeight = NorlaniaTypeConverter.ToFloat(XmlDocumentIO.ReadAttribute(node, "height", "5"));
                        _pageHeadObjects = XmlDocumentIO.PrintableObjectsFromXmlNode(node, file);
                        break;
                    case "pagefoot":
                        // Feet read a top attribute rather than a height. For example, a pagefoot
                        // without top gets the string "25", converted to 25.
                        _cmyPageFootTop = NorlaniaTypeConverter.ToFloat(XmlDocumentIO.ReadAttribute(node, "top", "25"));
                        _pageFootObjects = XmlDocumentIO.PrintableObjectsFromXmlNode(node, file);
                        break;
                    case "reportfoot":
                        _cmyReportFootTop = NorlaniaTypeConverter.ToFloat(XmlDocumentIO.ReadAttribute(node, "top", "25"));
                        _reportFootObjects = XmlDocumentIO.PrintableObjectsFromXmlNode(node, file);
                        break;
                    case "body":
                        ReadBody(node);
                        break;
                }
            }
        }

        /// <summary>
        /// Null when the template had no reporthead section; the same holds for the other three
        /// lists.
        /// </summary>
        internal IEnumerable<PrintableObject> ReportHeadObjects
        {
            get { return _reportHeadObjects; }
        }

        internal IEnumerable<PrintableObject> ReportFootObjects
        {
            get { return _reportFootObjects; }
        }

        internal IEnumerable<PrintableObject> PageHeadObjects
        {
            get { return _pageHeadObjects; }
        }

        internal IEnumerable<PrintableObject> PageFootObjects
        {
            get { return _pageFootObjects; }
        }

        /// <summary>
        /// Page header height, in centimeters.
        /// </summary>
        public float CmyPageHeadHeight
        {
            get { return _cmyPageHeadHeight; }
        }

        /// <summary>
        /// Page footer top position, in centimeters.
        /// </summary>
        public float CmyPageFootTop
        {
            get { return _cmyPageFootTop; }
        }

        /// <summary>
        /// Report header height, in centimeters.
        /// </summary>
        public float CmyReportHeadHeight
        {
            get { return _cmyReportHeadHeight; }
        }

        /// <summary>
        /// Report footer top position, in centimeters.
        /// </summary>
        public float CmyReportFootTop
        {
            get { return _cmyReportFootTop; }
        }

        /// <summary>
        /// Each direct child becomes one entry: its lowercased name maps to its InnerText. XML
        /// comment and text nodes are children too and are keyed by names such as "#comment". Two
        /// children whose names match after lowercasing make Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        private void ReadBody(XmlNode bodyNode)
        {
            foreach (XmlNode childNode in bodyNode.ChildNodes)
            {
                _bodyProperties.Add(childNode.Name.ToLower(), childNode.InnerText);
            }
        }

        /// <summary>
        /// XML body node children as a Name=>InnerText dictionary.
        /// Name is lowercase.
        /// </summary>
        public Dictionary<string, string> BodyProperties
        {
            get { return _bodyProperties; }
        }

        /// <summary>
        /// Document type
        /// </summary>
        public string ReportType
        {
            get { return _reportType; }
        }

        #endregion
    }
}
