/*
 * Prints an image file described by a template's XML element. The constructor records the XML
 * file's folder before importing attributes, so a relative source path is resolved against it.
 * Print and CmyCalculateHeight both open the file and use scale times its pixel size, and both
 * yield nothing when no source is set or the file cannot be opened.
 */
namespace Norlania.Library.Printing
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Xml;

    internal class PrintableImage : PrintableObject
    {
        /// <summary>
        /// Folder used to resolve source. It is empty with the parameterless constructor, and
        /// Path.Combine then returns the source unchanged.
        /// </summary>
        private string
            _xmlPath = string.Empty;

        private string _fileName;
        private float _scale = 1f;

        public PrintableImage() { }

        public PrintableImage(XmlNode textNode, string file) : this()
        {
            // The folder of the XML file, so "source" paths are resolved relative to the template.
            // A file name with no folder gives an empty folder.
            this._xmlPath = Path.GetDirectoryName(file) ?? string.Empty;
            // Must follow the folder assignment, since ImportFromXml resolves source against it.
            this.ImportFromXml(textNode);
        }

        public override void ImportFromXml(XmlNode textNode)
        {
            this.ImportBasicProperties(textNode);

            // Unique properties
            foreach (XmlAttribute attribute in textNode.Attributes)
            {
                // Lower-casing makes the attribute names case-insensitive; names other than these
                // two are ignored here.
                switch (attribute.Name.ToLower())
                {
                    case "source":
                        // Example: file templates/report.xml with source logo.png gives
                        // templates/logo.png; Path.Combine keeps a rooted source as given.
                        this._fileName = Path.Combine(this._xmlPath, attribute.Value);
                        break;
                    case "scale":
                        this._scale = Norlania.Library.Converters.NorlaniaTypeConverter.ToFloat(attribute.Value);
                        break;
                }
            }
        }

        /// <summary>
        /// Draws nothing when no source is set or the file cannot be opened.
        /// </summary>
        public override void Print(IPrintingFunctions graphics, StyleDefinitions styles)
        {
            if (string.IsNullOrEmpty(this._fileName))
            {
                return;
            }
            try
            {
                using (var img = new Bitmap(this._fileName))
                {
                    var rectInCm = new RectangleF();
                    rectInCm.X = this._cmxLeft;
                    rectInCm.Y = this._cmyTop;
                    // Size in centimetres is scale times pixels: a 200 by 100 pixel image with
                    // scale 0.01 takes 2 by 1 cm, which PxrFromCmr then converts for drawing.
                    rectInCm.Width = this.Scale * img.Width;
                    rectInCm.Height = this.Scale * img.Height;

                    var rect = graphics.PxrFromCmr(rectInCm);
                    graphics.DrawImage(img, rect);
                }
            }
            catch (ArgumentException)
            {
                //File doesn't exist, can't open it.
            }
        }

        /// <summary>
        /// Returns this same instance, not a copy, when the conditions hold, so every page that
        /// includes it shares one object.
        /// </summary>
        public override bool SubstituteVariables(ITemplateBody templateBody, out PrintableObject printableObject)
        {
            if (!this.CheckConditions(templateBody))
            {
                printableObject = null;
                return false;
            }

            printableObject = this;
            return true;
        }

        /// <summary>
        /// Zero when there is no source, the conditions fail or the file cannot be opened, so such
        /// an image takes no vertical space.
        /// </summary>
        public override float CmyCalculateHeight(StyleDefinitions styles, ITemplateBody templateBody)
        {
            if (string.IsNullOrEmpty(_fileName))
            {
                return 0f;
            }

            if (!this.CheckConditions(templateBody))
            {
                return 0f;
            }

            try
            {
                using (var img = new Bitmap(this._fileName))
                {
                    // The height in cm that Print draws: pixel height times Scale.
                    return this.Scale * img.Height;
                }
            }
            catch (ArgumentException)
            {
                //File doesn't exist, can't open it.
                return 0f;
            }
        }

        //'Properties
        public string Source
        {
            get { return this._fileName; }
            set { this._fileName = value; }
        }

        public float Scale
        {
            get { return this._scale; }
            set { this._scale = value; }
        }
    }
}
