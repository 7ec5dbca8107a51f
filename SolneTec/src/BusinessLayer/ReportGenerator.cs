using Norlania.Library.DataTypes;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using SolneTec.BusinessLayer.Entities;
using SolneTec.Modules.Documents;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.CustomProperties;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.VariantTypes;
using DocumentFormat.OpenXml.Wordprocessing;
using System.IO;
using System.Linq;
using System.Drawing.Imaging;
using System.Drawing;
using Picture = DocumentFormat.OpenXml.Drawing.Pictures.Picture;
using ShapeProperties = DocumentFormat.OpenXml.Drawing.Pictures.ShapeProperties;
using Extents = DocumentFormat.OpenXml.Drawing.Extents;
using Extent = DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent;

namespace SolneTec.BusinessLayer
{
    /// <summary>
    /// Creates Word reports by using an MS OpenXml template
    /// </summary>
    public static class ReportGenerator
    {
        /// <summary>
        /// The instruction must start with MERGEFIELD, case-insensitive and with optional leading
        /// whitespace. It is then followed by the name and optional \* format, \b pre text and \f
        /// post text switches, in that order.
        /// </summary>
        private static readonly Regex _mergefieldRegex = new Regex(
            @"^[\s]*MERGEFIELD[\s]+(?<name>[#\w\+\-]*){1}[\s]*(\\\*[\s]+(?<Format>[\w]*){1})?[\s]*(\\b[\s]+[""]?(?<PreText>[^\\""]*){1}[""]?)?[\s]*(\\f[\s]+[""]?(?<PostText>[^\\""]*){1}[""]?)?",
            RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);

        /// <summary>
        /// Fills the report.
        /// Replaces the <paramref name="values"/> in a report with have the given <paramref name="filename"/>.
        /// </summary>
        public static MemoryStream GetWordReport(string filename, Dictionary<string, string> values)
        {
            try
            {
                // Edits are made on an in-memory copy, so the template file itself is never
                // written.
                MemoryStream ms = new MemoryStream();
                using (Stream s = FolderManagement.ReadFile(filename))
                {
                    s.CopyTo(ms);
                }
                ms.Seek(0, SeekOrigin.Begin);

                using (WordprocessingDocument docx = WordprocessingDocument.Open(ms, true))
                {
                    //This code is for working with version 2.0. It works with simple Mergefields
                    SetCustomProperties(docx, values, GetEponaContentType(filename));

                    //Fill document
                    ConvertFieldCodesToSimpleFields(docx.MainDocumentPart.Document);
                    FillWordFieldsInElement(values, docx.MainDocumentPart.Document);
                    docx.MainDocumentPart.Document.Save();

                    //Fill headers
                    foreach (var headerPart in docx.MainDocumentPart.HeaderParts)
                    {
                        ConvertFieldCodesToSimpleFields(headerPart.Header);
                        FillWordFieldsInElement(values, headerPart.Header);
                        headerPart.Header.Save();
                    }

                    //Fill footers
                    foreach (var headerPart in docx.MainDocumentPart.FooterParts)
                    {
                        ConvertFieldCodesToSimpleFields(headerPart.Footer);
                        FillWordFieldsInElement(values, headerPart.Footer);
                        headerPart.Footer.Save();
                    }

                    // values must contain "mw_id" holding a Guid string. A missing key or bad
                    // format throws, and the exception is not wrapped as a ReportIOException.
                    Guid mw_id = new Guid(values["mw_id"]);
                    AddReplaceEmployeeSignature(docx, mw_id);
                }

                // The stream is rewound for the caller, who owns and must dispose it. Disposing
                // docx has already written the changes into it.
                ms.Seek(0, SeekOrigin.Begin);
                return ms;
            }
            catch (IOException ex)
            {
                // Only IO failures are wrapped. Other exceptions reach the caller as they are.
                throw new ReportIOException(ex.Message, filename, ex);
            }
        }

        private static void AddReplaceEmployeeSignature(WordprocessingDocument docx, Guid employeeId)
        {
            var placeholderPictures = GetPicturesByCode(docx, "mw_handtekening");
            ReplacePictures(docx, placeholderPictures, new Employee(employeeId).Signature);
        }

        private static void ReplacePictures(WordprocessingDocument docx, List<Picture> placeholderPictures, Image image)
        {
            // Without a placeholder no image part is added, so the document gets no unreferenced
            // image.
            if (placeholderPictures == null || placeholderPictures.Count == 0)
            {
                return;
            }

            // A single image part is shared by all placeholders, and the signature is always
            // stored as PNG.
            ImagePart iPart = docx.MainDocumentPart.AddImagePart(ImagePartType.Png);
            using (MemoryStream ms = new MemoryStream())
            { 
                image.Save(ms, ImageFormat.Png);
                ms.Position = 0;
                iPart.FeedData(ms);
            }

            var id = docx.MainDocumentPart.GetIdOfPart(iPart);

            foreach (var placeholderPicture in placeholderPictures)
            {
                placeholderPicture.BlipFill.Blip.Embed = id;
                ResizeDocxPictureKeepHeight(placeholderPicture, image.Size);
            }
        }

        private static void ResizeDocxPictureKeepHeight(Picture picture, Size referenceSize)
        {
            double referenceScale = (double)referenceSize.Width / (double)referenceSize.Height;

            if (GetDocxPictureSize(picture, out long pictureHeight, out long pictureWidth))
            {
                // The width follows the signature's aspect ratio and the placeholder height is
                // kept. Example: a 400x100 px signature gives ratio 4.0, so a 914400 EMU high
                // placeholder becomes 3657600 EMU wide.
                long newWidth = (long)(referenceScale * pictureHeight);
                SetDocxPictureWidth(picture, newWidth);
            }

            // The picture's own extents and the enclosing drawing's extents are both updated, so
            // the layout box and the image size stay the same.
            if(GetDocxDrawingSize(picture, out long drawingHeight, out long drawingWidth))
            {
                long newWidth = (long)(referenceScale * drawingHeight);
                SetDocxDrawingWidth(picture, newWidth);
            }
        }

        private static bool GetDocxPictureSize(Picture picture, out long height, out long width)
        {
            Extents extents = GetDocxPictureExtents(picture);
            height = extents?.Cy ?? 0;
            width = extents?.Cx ?? 0;
            return extents != null;
        }

        private static Extents GetDocxPictureExtents(Picture picture)
        {            
            return picture.Descendants<ShapeProperties>().FirstOrDefault()?.Transform2D?.Extents;
        }

        private static void SetDocxPictureWidth(Picture picture, long width)
        {
            Extents extents = GetDocxPictureExtents(picture);
            if (extents == null) { return; }

            extents.Cx = width;
        }

        private static bool GetDocxDrawingSize(Picture picture, out long height, out long width)
        {
            Extent extents = GetDocxDrawingExtents(picture);
            height = extents?.Cy ?? 0;
            width = extents?.Cx ?? 0;
            return extents != null;
        }

        private static Extent GetDocxDrawingExtents(Picture picture)
        {
            Drawing drawing = picture.Ancestors<Drawing>().FirstOrDefault();
            if (drawing?.Inline?.Extent != null) { return drawing.Inline.Extent; }
            if (drawing?.Anchor?.Extent != null) { return drawing.Anchor.Extent; }
            return null;
        }

        private static void SetDocxDrawingWidth(Picture picture, long width)
        {
            Extent extents = GetDocxDrawingExtents(picture);
            if (extents == null) { return; }

            extents.Cx = width;
        }

        private static List<Picture> GetPicturesByCode(WordprocessingDocument docx, string code)
        {
            // Matching is on the literal attribute text, so the code must match exactly, in the
            // same case. Only the main document body is searched, not headers or footers.
            return docx.MainDocumentPart.Document.Descendants<Picture>().Where(p=> p.InnerXml.Contains($"descr=\"{code}\"") || p.InnerXml.Contains($"name=\"{code}\"")).ToList();
        }

        /// <summary>
        /// May return null
        /// </summary>
        public static string GetEponaContentType(string filename)
        {
            List<string> knownEponaContentTypes = new List<string> { "Brief", "Fax", "Memo", "Pleitnota" };
            // The first entry in list order that the file name contains wins. null is returned if
            // none matches.
            return knownEponaContentTypes.FirstOrDefault(knownType => StringTools.ContainsIgnoreCaseAndDiacritics(filename, knownType));
        }

		/// <summary>
		/// Returns the mergefields used in an element (including children)
		/// 
		/// Requires Word 2010 or newer....
		/// </summary>
		public static List<DocxMergeField> GetAllMergeFields(OpenXmlElement element)
        {
            List<DocxMergeField> result = new List<DocxMergeField>();
            // This converts field codes to simple fields in place, so calling it changes the
            // element passed in.
            ConvertFieldCodesToSimpleFields(element);

            foreach (SimpleField simpleField in element.Descendants<SimpleField>())
            {
                result.Add(GetMergeField(simpleField));
            }

            // Simple fields that are not merge fields give null and are dropped.
            result.RemoveAll((value) => { return value == null; });

            return result;
        }
		#region Make some parts testable

		/// <summary>
		/// Converts the simplefields to Openxml text elements.
		/// </summary>
		/// <param name="element"></param>
		internal static void FillWordFieldsInElement(Dictionary<string, string> values, OpenXmlElement element)
        {
            // Convert fieldcodes (old mergefields) to simplefields for easier processing
            ReportGenerator.ConvertFieldCodesToSimpleFields(element);

            // Replace each Simplefield with the correct text...
            ReportGenerator.ReplaceSimpleFieldsWithTextValues(values, element);
        }

        /// <summary>
        /// Given an xml <paramref name="element"/> to work in.
        /// Updates the simplefields in this element (iow simplefields that are a descendant of this element) with related text.
        /// </summary>
        private static void ReplaceSimpleFieldsWithTextValues(Dictionary<string, string> values, OpenXmlElement element)
        {
            // ToList takes a snapshot, since fields are replaced while iterating.
            foreach (SimpleField simpleField in element.Descendants<SimpleField>().ToList())
            {
                DocxMergeField mergeField = ReportGenerator.GetMergeField(simpleField);
                // Check if there was a value for this mergefield...
                if (mergeField != null && values.ContainsKey(mergeField.FieldName))
                {
                    // A null value fills the field with empty text. Fields whose name is not in
                    // values stay in the document unchanged.
                    string value = values[mergeField.FieldName] ?? string.Empty;
                    // Prepost text
                    if (mergeField.HasPreText())
                    {
                        //Get the parent of the simplefield and insert preText as a paragraph
                        simpleField.Parent.InsertBeforeSelf(GetPreOrPostParagraphToInsert(mergeField.GetFormattedPreText(), simpleField));

                    }
                    if (mergeField.HasPostText())
                    {
                        //Get the parent of the simplefield and insert postText as a paragraph
                        simpleField.Parent.InsertAfterSelf(GetPreOrPostParagraphToInsert(mergeField.GetFormattedPostText(), simpleField));
                    }

                    // Fill in the place holder...
                    // A Field should allways have a parent, 
                    simpleField.Parent.ReplaceChild(ReportGenerator.GetRunElementForText(mergeField.FormatValue(value), simpleField), simpleField);
                }
            }
        }

        /// <summary>
        /// Returns a structure to help working with mergefields
        /// </summary>
        internal static DocxMergeField GetMergeField(SimpleField field)
        {
            return GetMergeField(field.GetAttribute("instr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main").Value);
        }

        internal static DocxMergeField GetMergeField(string mergefieldDefintion)
        {
            if (string.IsNullOrEmpty(mergefieldDefintion))
            {
                return null;
            }

            Match match = _mergefieldRegex.Match(mergefieldDefintion);
            // This is no mergefield so what are we doing here ? 
            if (!match.Success)
            {
                return null;
            }

            DocxMergeField result = new DocxMergeField();
            // Names are lowercased, so keys in the values dictionary must be lowercase to match.
            string name = match.Groups["name"].ToString().Trim().ToLower();
            result.Format = match.Groups["Format"].Value.Trim();
            result.PreText = match.Groups["PreText"].Value.Trim();
            result.PostText = match.Groups["PostText"].Value.Trim();
            int switchesIndex = name.IndexOf('#');
            // A '#' at position 0 is not treated as a separator, so a name like "#abc" keeps its
            // '#' and gets no switches. Example: "Dossier_Nr#a#b" gives name "dossier_nr" and
            // switches ["a", "b"].
            if (switchesIndex > 0)
            {
                // Switches are appended to the name, separated by '#'
                result.Switches = name.Substring(switchesIndex + 1).Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                name = name.Substring(0, switchesIndex);
            }
            // The name of the mergefield
            result.FieldName = name;

            return result;
        }

        /// <summary>
        /// Gets the ancestor of an element
        /// </summary>
        internal static T GetFirstParent<T>(OpenXmlElement element) where T : OpenXmlElement
        {
            // Only an exact type match counts, not a subclass. Returns null when the root is
            // reached without a match.
            if (element.Parent == null)
            {
                return null;
            }

            if (element.Parent.GetType() == typeof(T))
            {
                return element.Parent as T;
            }
            else
            {
                return GetFirstParent<T>(element.Parent);
            }
        }

        /// <summary>
        /// Sets the cystom properties inside an OpenXml-doucment.
        /// These are used by Epona and they don't handle empty or missing properties well so they are always supplied.
        /// </summary>
        private static void SetCustomProperties(WordprocessingDocument docx, Dictionary<string, string> values, string eponaContentType)
        {

            // The custom properties part and its root are created when missing, so properties can
            // always be written.
            CustomFilePropertiesPart customPropertiesPart = (docx.CustomFilePropertiesPart ?? docx.AddCustomFilePropertiesPart());
            if (customPropertiesPart.Properties == null)
            {
                customPropertiesPart.Properties = new DocumentFormat.OpenXml.CustomProperties.Properties();
            }
            // values must contain "dossier_nr"; the matter code property is always written.
            AddOrUpdateCustomProperty(customPropertiesPart.Properties, CreateCustomStringProperty("MatterCode", values["dossier_nr"]));
            if (!string.IsNullOrWhiteSpace(eponaContentType))
            {
                AddOrUpdateCustomProperty(customPropertiesPart.Properties, CreateCustomStringProperty("ContentType", eponaContentType));
            }

            // The propertyId must unique and always start at 2
            int propertyId = 2;
            // Ids are renumbered from 2 in document order after every add or update. An updated
            // property is moved to the end, so ids would otherwise collide or skip. Ids 0 and 1
            // are reserved in property sets.
            foreach (OpenXmlElement property in customPropertiesPart.Properties.Where(p => p is CustomDocumentProperty))
            {
                ((CustomDocumentProperty)property).PropertyId = propertyId++;
            }
            customPropertiesPart.Properties.Save();
        }

        private static CustomDocumentProperty CreateCustomStringProperty(string propertyName, string value)
        {
            return new CustomDocumentProperty
            {
                VTLPWSTR = new VTLPWSTR(value),
                Name = propertyName,
                FormatId = "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}"
            };
        }

        private static void AddOrUpdateCustomProperty(Properties properties, CustomDocumentProperty property)
        {
            // Only the first property with the same name is removed before the new one is appended
            // at the end.
            properties
                .Where(p => p is CustomDocumentProperty && ((CustomDocumentProperty)p).Name?.Value == property.Name.Value)
                .FirstOrDefault()?.Remove();
            properties.AppendChild<CustomDocumentProperty>(property);
        }

        /// <summary>
        /// Converts the old way of working with mergefields (before Office 2010) to the Simple field notation
        /// </summary>
        internal static void ConvertFieldCodesToSimpleFields(OpenXmlElement mainElement)
        {
            // A snapshot is taken because runs are replaced only after the scan.
            Run[] runs = mainElement.Descendants<Run>().ToArray<Run>();
            if (runs.Length == 0)
            {
                return;
            }

            // We cant replace while we iterate over the collection so store our replacements
            Dictionary<SimpleField, Run[]> toReplace = new Dictionary<SimpleField, Run[]>();

            for (int i = 0; i < runs.Length; i++)
            {
                Run run = runs[i];
                if (!run.HasChildren)
                {
                    continue;
                }

                // Only runs that start a field are of interest
                if (run.Descendants<FieldChar>().Count() == 0 || ((run.Descendants<FieldChar>().First().FieldCharType & FieldCharValues.Begin) != 0))
                {
                    continue;
                }

                // This run contains the start of the field
                List<Run> runsForField = new List<Run>();
                runsForField.Add(run);


                // Now we need to walk until we hit the end and add the content to this run
                bool endFound = false;
                string instructions = null;
                // Store the property for later user, note that we assume that this wont change during the runs
                // Check only the last runProperties
                RunProperties runProperties = null;
                // i is advanced inside this loop, so runs belonging to a field are not scanned
                // again by the outer loop.
                while (!endFound && i < runs.Length - 1)
                {
                    // Get next run
                    i++;
                    run = runs[i];
                    // Store it for later removal (if this is not the end
                    runsForField.Add(run);

                    // Now we can handle the contents....
                    if (run.HasChildren && run.Descendants<FieldCode>().Count() > 0)
                    {
                        // Field codes split over several runs are concatenated into one
                        // instruction.
                        instructions += run.GetFirstChild<FieldCode>().Text;
                    }

                    // Check for the end
                    if (run.HasChildren && run.Descendants<FieldChar>().Count() > 0 && (run.Descendants<FieldChar>().First().FieldCharType & FieldCharValues.End) == FieldCharValues.End)
                    {
                        endFound = true;
                    }
                    if (run.HasChildren && run.Descendants<RunProperties>().Count() > 0)
                    {
                        // The last run properties seen inside the field are cloned to style the
                        // replacement run.
                        runProperties = run.GetFirstChild<RunProperties>();
                    }
                } // while : Find end

                if (!endFound)
                {
                    // A field that is never closed aborts the whole fill with a plain Exception.
                    throw new Exception("Found a Begin FieldChar but no End !");
                }

                // We have the fieldcontents now so we can start replacing....
                if (!string.IsNullOrEmpty(instructions) && instructions.Contains("MERGEFIELD"))
                {
                    // Create the simplefield; it takes the place of the field's runs in the paragraph
                    SimpleField simpleField = new SimpleField();
                    simpleField.Instruction = instructions;

                    // We want to keep the styling: a run inside the field holds it, and the filled
                    // text takes it from there
                    if (runProperties != null)
                    {
                        // clone it 
                        simpleField.AppendChild(new Run(runProperties.CloneNode(true)));
                    }

                    // Store for replacement....
                    toReplace.Add(simpleField, runsForField.ToArray());
                }
            } // for run in runs

            // Do the replacements
            foreach (KeyValuePair<SimpleField, Run[]> kvp in toReplace)
            {
                // Get the parent first
                kvp.Value[0].Parent.ReplaceChild<Run>(kvp.Key, kvp.Value[0]);

                // Now remove the remaining runs that formed this fieldchar
                for (int i = 1; i < kvp.Value.Length; i++)
                {
                    kvp.Value[i].Remove();
                }
            }


        }

        /// <summary>
        /// Returns a paragraph to be inserted. This paragraph is based on the style of the Mergefield
        /// </summary>
        internal static Paragraph GetPreOrPostParagraphToInsert(string text, OpenXmlElement fieldToMimic)
        {
            Run run = ReportGenerator.GetRunElementForText(text, fieldToMimic);
            Paragraph paraph = new Paragraph();
            paraph.Append(run);

            return paraph;
        }

        internal static Run GetRunElementForText(string text, OpenXmlElement placeHolder)
        {
            // Now we have a place holder which we can replace with text
            // Mimic the styling
            string styleName = null;
            // select the styling from the parent elements...
            if (placeHolder != null)
            {
                foreach (RunProperties rp in placeHolder.Descendants<RunProperties>())
                {
                    // Only the first run properties found under the placeholder are used, copied
                    // via their outer XML.
                    styleName = rp.OuterXml;
                    break; // Stop after one...
                }
            }

            // Create the text part
            // anr <w:tab/> elements
            Run newRun = new Run();
            if (!string.IsNullOrEmpty(styleName))
            {
                newRun.Append(new RunProperties(styleName));
            }
            if (!string.IsNullOrEmpty(text))
            {
                bool isLine = true;
                // "\n" becomes a Break and "\t" a TabChar. Example: "a\tb\nc" gives Text a, Tab,
                // Text b, Break, Text c. Empty text gives a run with only its style.
                foreach (string line in text.Split(new string[] { "\n" }, StringSplitOptions.None))
                {
                    if (!isLine)
                    {
                        newRun.Append(new Break());
                    }
                    isLine = false;

                    bool isColumn = true;
                    foreach (string column in line.Split(new string[] { "\t" }, StringSplitOptions.None))
                    {
                        if (!isColumn)
                        {
                            newRun.Append(new TabChar());
                        }
                        newRun.Append(new Text(column));
                        isColumn = false;
                    }
                }

            }
            return newRun;
        }

        public static byte[] CombineTemplates(List<CombineTemplate> documents)
        {
            byte[] combinedDocument = null;
            // An empty list returns null instead of a document.
            if (documents.Count < 1)
            {
                //Don't do
                return null;
            }

            //Create a list to store the headers and footers from the documents
            List<Header> listHeaders = new List<Header>();
            List<Footer> listFooters = new List<Footer>();

            int i = 0;
            using (MemoryStream stmCombined = new MemoryStream()) //Create a stream to store the new, combined document
            {
                try
                {
                    // The first document is the base. Its headers, footers, notes and styles are
                    // kept and the others are appended to them.
                    documents[i].Content.CopyTo(stmCombined); //Copy the first Document to the temporary stream
                    stmCombined.Position = 0; //Set the position to 0 to prepare for read of Stream

                    //Create the base document for the merge from the stream
                    //Base document must be clean of unique features. Footnotes and Endnotes must be created without UniqueIDs, closinng tags must be provided in objects, etc.
                    WordprocessingDocument docCombined = WordprocessingDocument.Open(stmCombined, true);
                    XElement xBody = XElement.Parse(docCombined.MainDocumentPart.Document.Body.OuterXml);

                    XElement xFootnotes = null;
                    if (docCombined.MainDocumentPart.FootnotesPart != null)
                    {
                        xFootnotes = XElement.Parse(docCombined.MainDocumentPart.FootnotesPart.Footnotes.OuterXml);
                    }

                    XElement xEndnotes = null;
                    if (docCombined.MainDocumentPart.EndnotesPart != null)
                    {
                        xEndnotes = XElement.Parse(docCombined.MainDocumentPart.EndnotesPart.Endnotes.OuterXml);
                    }

                    XElement xStyles = null;
                    if (docCombined.MainDocumentPart.StyleDefinitionsPart != null)
                    {
                        xStyles = XElement.Parse(docCombined.MainDocumentPart.StyleDefinitionsPart.Styles.OuterXml);
                    }

                    //Combine the other Documents
                    for (i = 1; i < documents.Count; i++)
                    {
                        // Read the stream and remove and store the headers and footers
                        WordprocessingDocument doc = RemoveHeadersAndFooters(WordprocessingDocument.Open(documents[i].Content, true), listHeaders, listFooters);

                        // Pictures point at image parts of their own document: copy those into the base
                        foreach (DocumentFormat.OpenXml.Drawing.Blip blip in doc.MainDocumentPart.Document.Body.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().Where(blip => blip.Embed != null))
                        {
                            ImagePart image = (ImagePart)doc.MainDocumentPart.GetPartById(blip.Embed);
                            ImagePart copy = docCombined.MainDocumentPart.AddImagePart(image.ContentType);
                            copy.FeedData(image.GetStream());
                            blip.Embed = docCombined.MainDocumentPart.GetIdOfPart(copy);
                        }

                        //Get the Body of the document
                        XElement firstBody = XElement.Parse(doc.MainDocumentPart.Document.Body.OuterXml);

                        //Add the content of the Body to the Base document, before the base's closing section properties
                        IEnumerable<XElement> bodyContent = firstBody.Elements().Where(element => element.Name.LocalName != "sectPr");
                        XElement baseSectPr = xBody.Elements().LastOrDefault(element => element.Name.LocalName == "sectPr");
                        if (baseSectPr != null) baseSectPr.AddBeforeSelf(bodyContent); else xBody.Add(bodyContent);

                        XElement xFirstFootnotes;
                        //Add the content of the Footnotes part to the Base document
                        if (doc.MainDocumentPart.FootnotesPart != null)
                        {
                            xFirstFootnotes = XElement.Parse(doc.MainDocumentPart.FootnotesPart.Footnotes.OuterXml);
                            if (xFootnotes == null)
                            {
                                // If the base had no footnotes, the first document that has them
                                // supplies the starting element.
                                xFootnotes = new XElement(xFirstFootnotes);
                            }
                            else
                            {
                                xFootnotes.Add(xFirstFootnotes.Elements());
                            }
                        }

                        XElement xFirstEndnotes;
                        //Add the content of the Endnotes part to the Base document
                        if (doc.MainDocumentPart.EndnotesPart != null)
                        {
                            xFirstEndnotes = XElement.Parse(doc.MainDocumentPart.EndnotesPart.Endnotes.OuterXml);
                            if (xEndnotes == null)
                            {
                                xEndnotes = new XElement(xFirstEndnotes);
                            }
                            else
                            {
                                xEndnotes.Add(xFirstEndnotes.Elements());
                            }
                        }

                        XElement xFirstStyles;
                        //Add the content of the Styles part to the Base document
                        if (doc.MainDocumentPart.StyleDefinitionsPart != null)
                        {
                            xFirstStyles = XElement.Parse(doc.MainDocumentPart.StyleDefinitionsPart.Styles.OuterXml);
                            if (xStyles == null)
                            {
                                xStyles = new XElement(xFirstStyles);
                            }
                            else
                            {
                                // Only styles the base does not define yet are added.
                                HashSet<string> styleIds = new HashSet<string>(xStyles.Elements().Select(style => (string)style.Attributes().FirstOrDefault(a => a.Name.LocalName == "styleId")));
                                xStyles.Add(xFirstStyles.Elements().Where(style => style.Name.LocalName == "style" && !styleIds.Contains((string)style.Attributes().FirstOrDefault(a => a.Name.LocalName == "styleId"))));
                            }
                        }
                    }

                    //Update the body of the Base document
                    docCombined.MainDocumentPart.Document.Body = new Body(xBody.ToString());
                    // Each document numbered its drawings from 1; the ids must be unique in the combined one
                    uint drawingId = 1;
                    foreach (DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties drawing in docCombined.MainDocumentPart.Document.Body.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties>())
                    {
                        drawing.Id = drawingId++;
                    }

                    AddHeaders(docCombined, listHeaders);
                    AddFooters(docCombined, listFooters);

                    if (xFootnotes != null)
                    {
                        // If there is no footnote part, create one.
                        if (docCombined.MainDocumentPart.FootnotesPart == null)
                        {
                            // The base gets a footnotes part when it had none but later documents
                            // did.
                            docCombined.MainDocumentPart.AddNewPart<FootnotesPart>();
                        }

                        docCombined.MainDocumentPart.FootnotesPart.Footnotes = new Footnotes(xFootnotes.ToString());
                        docCombined.MainDocumentPart.FootnotesPart.Footnotes.Save();
                    }

                    if (xEndnotes != null)
                    {
                        // If there is no endnote part, create one.
                        if (docCombined.MainDocumentPart.EndnotesPart == null)
                        {
                            docCombined.MainDocumentPart.AddNewPart<EndnotesPart>();
                        }

                        docCombined.MainDocumentPart.EndnotesPart.Endnotes = new Endnotes(xEndnotes.ToString());
                        docCombined.MainDocumentPart.EndnotesPart.Endnotes.Save();
                    }

                    // Collected styles are written only if the base document already has a styles
                    // part. Otherwise they are dropped.
                    if (xStyles != null && docCombined.MainDocumentPart.StyleDefinitionsPart != null)
                    {
                        docCombined.MainDocumentPart.StyleDefinitionsPart.Styles = new Styles(xStyles.ToString());
                        docCombined.MainDocumentPart.StyleDefinitionsPart.Styles.Save();
                    }

                    docCombined.MainDocumentPart.Document.Save();
                    // docCombined is never disposed, so Save is what writes the package into
                    // stmCombined before ToArray reads it.
                    docCombined.Save();

                }
                //Catch any exceptions that may occur and give them into an understandable form
                catch (Exception x)
                {
                    // Every failure during combining is rethrown with a localized message, keeping
                    // the original as inner exception.
                    throw new IxmemexException(x.Message, Internationalization.I.T("Probleem bij samenvoegen van bestanden"), x);
                }
                finally
                {
                    combinedDocument = stmCombined.ToArray();
                    stmCombined.Close();
                    stmCombined.Dispose();
                }
            }

            return combinedDocument;

        }

        private static WordprocessingDocument RemoveHeadersAndFooters(WordprocessingDocument doc, List<Header> listHeaders, List<Footer> listFooters)
        {
            //Handle Headers and Footers associated with this main document part
            MainDocumentPart mainPart = doc.MainDocumentPart;
            // Headers and footers of every document after the first are collected here. The first
            // document keeps its own.
            if (mainPart.HeaderParts.Count() > 0 || mainPart.FooterParts.Count() > 0 || mainPart.FootnotesPart != null)
            {
                //Process the headerParts of the document
                foreach (HeaderPart headerPart in mainPart.HeaderParts)
                {
                    //Move the headers into a List to move them into the new document later
                    listHeaders.Add((Header)headerPart.Header.Clone());
                }

                //Process the footerParts of the document
                foreach (FooterPart footerPart in mainPart.FooterParts)
                {
                    //Move the footers into a List to move them into the new document later
                    listFooters.Add((Footer)footerPart.Footer.Clone());
                }

                //Remove all of the references to the headers and footers in the document
                mainPart.DeleteParts(mainPart.HeaderParts);
                // Removing the header and footer references is needed because the parts they point
                // to are gone. Dangling relationship ids make the file unreadable.
                mainPart.DeleteParts(mainPart.FooterParts);
                //Now that the header/footer parts are deleted, delete all of the references to the headers and footers
                //Files must be unique, so referenced headers and footers in the document will produce a corrupt file
                DocumentFormat.OpenXml.Wordprocessing.Document intDocument = mainPart.Document;
                foreach (HeaderReference headerReference in intDocument.Descendants<HeaderReference>().ToList())
                {
                    headerReference.Remove();
                }

                foreach (FooterReference footerReference in intDocument.Descendants<FooterReference>().ToList())
                {
                    footerReference.Remove();
                }
            }
            return doc;
        }

        private static void AddHeaders(WordprocessingDocument doc, List<Header> listHeaders)
        {
            bool bAddSectionPropertiesElement = false;
            MainDocumentPart mainPart = doc.MainDocumentPart;
            // New references go on the last section properties of the body, so the collected
            // headers apply to the final section only.
            SectionProperties sectionPr = mainPart.Document.Body.Elements<SectionProperties>().LastOrDefault();

            if (sectionPr == null)
            {
                // When the body has no section properties, a new element is made and appended
                // after the references are added.
                bAddSectionPropertiesElement = true;
                sectionPr = new SectionProperties();
            }

            foreach (Header header in listHeaders)
            {
                // Headers with no text are skipped, including one that holds only an image.
                if (!string.IsNullOrEmpty(header.InnerText))
                {
                    //Create a new Header part
                    HeaderPart headerPart = mainPart.AddNewPart<HeaderPart>();

                    //Get the relation Id of the header part that we added
                    string headerPartId = mainPart.GetIdOfPart(headerPart);

                    //Create a new Header Reference
                    HeaderReference headerReference = new HeaderReference();

                    //Set its relation Id
                    headerReference.Id = headerPartId;
                    headerReference.Type = HeaderFooterValues.Default;

                    //Insert it; references come first in the section properties
                    sectionPr.PrependChild(headerReference);

                    //Add the content to the header part
                    headerPart.Header = new Header(header.OuterXml);
                    headerPart.Header.Save();
                }
            }

            if (bAddSectionPropertiesElement)
            {
                //Append the section propertiesElement to the Document Body
                mainPart.Document.Body.Append(sectionPr);
            }
        }

        private static void AddFooters(WordprocessingDocument doc, List<Footer> listFooters)
        {
            bool bAddSectionPropertiesElement = false;
            MainDocumentPart mainPart = doc.MainDocumentPart;
            // Footers follow the same rules as headers: empty ones are skipped and references go
            // on the last section.
            SectionProperties sectionPr = mainPart.Document.Body.Elements<SectionProperties>().LastOrDefault();

            if (sectionPr == null)
            {
                bAddSectionPropertiesElement = true;
                sectionPr = new SectionProperties();
            }

            foreach (Footer footer in listFooters)
            {
                if (!string.IsNullOrEmpty(footer.InnerText))
                {
                    //Create a new Footer part
                    FooterPart footerPart = mainPart.AddNewPart<FooterPart>();

                    //Get the relation Id of the footer part that we added
                    string footerPartId = mainPart.GetIdOfPart(footerPart);

                    //Create a new Footer Reference
                    FooterReference footerReference = new FooterReference();

                    //Set its relation Id
                    footerReference.Id = footerPartId;
                    footerReference.Type = HeaderFooterValues.Default;

                    //Insert it; references come first in the section properties
                    sectionPr.PrependChild(footerReference);

                    //Add the content to the footer part
                    footerPart.Footer = new Footer(footer.OuterXml);
                    footerPart.Footer.Save();
                }
            }

            if (bAddSectionPropertiesElement)
            {
                //Append the section propertiesElement to the Document Body
                mainPart.Document.Body.Append(sectionPr);
            }
        }
        #endregion
    }
}
