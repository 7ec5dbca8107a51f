/*
 * Describes a straight line imported from template XML. It starts at the object's left and top,
 * ends offset by width and height in centimetres, and takes an optional style and thickness. Print
 * converts both ends to device coordinates and draws with a pen made from the style's colour, or
 * black. For layout it reports the vertical offset as its height, or zero when its conditions
 * fail.
 */
namespace Norlania.Library.Printing
{
    using System.Drawing;
    using System.Xml;

    using Norlania.Library.Converters;

    internal class PrintableLine : PrintableObject
    {
        private float _cmxWidth;
        private float _cmxHeight;
        private string _style;
        /// <summary>
        /// A negative value, including this default, means a pen width of 1 device unit instead of
        /// a converted thickness.
        /// </summary>
        private float _cmxThickness = -1;

        public PrintableLine() { }

        public PrintableLine(XmlNode textNode) : this()
        {
            this.ImportFromXml(textNode);
        }

        public override void ImportFromXml(XmlNode textNode)
        {
            this.ImportBasicProperties(textNode);

            // Unique properties
            foreach (XmlAttribute attribute in textNode.Attributes)
            {
                // Names are compared lower-cased and values go through
                // NorlaniaTypeConverter.ToFloat; names not listed are ignored here.
                switch (attribute.Name.ToLower())
                {
                    case "width":
                        this._cmxWidth = NorlaniaTypeConverter.ToFloat(attribute.Value);
                        break;
                    case "height":
                        this._cmxHeight = NorlaniaTypeConverter.ToFloat(attribute.Value);
                        break;
                    case "thickness":
                        this._cmxThickness = NorlaniaTypeConverter.ToFloat(attribute.Value);
                        break;
                    case "style":
                        this._style = attribute.Value;
                        break;
                }
            }
        }

        public override void Print(IPrintingFunctions graphics, StyleDefinitions styles)
        {
            // Width and height are offsets from the start point, so a zero height gives a
            // horizontal line and a zero width a vertical one.
            var begin = new PointF(this._cmxLeft, this._cmyTop);
            var end = new PointF(this._cmxLeft + this._cmxWidth, this._cmyTop + this._cmxHeight);       

            // A missing style, or one without a colour, falls back to black.
            var color = styles.GetStyle(this._style)?.Color ?? Brushes.Black;
            // A non-negative thickness is converted with the vertical centimetre conversion
            // whatever the line's direction; a thickness of -1 gives a 1-unit pen.
            var pen = this._cmxThickness < 0 ? new Pen(color, 1) : new Pen(color, graphics.PxyFromCmy(this._cmxThickness));

            graphics.DrawLine(pen, graphics.PxpFromCmp(begin), graphics.PxpFromCmp(end));
            pen.Dispose();
        }

        /// <summary>
        /// Lines check their conditions here, matching CmyCalculateHeight, so a line
        /// whose conditions fail is not printed.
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
        /// Returns the vertical offset as the space the line takes, or zero when its conditions
        /// fail, matching SubstituteVariables.
        /// </summary>
        public override float CmyCalculateHeight(StyleDefinitions styles, ITemplateBody templateBody)
        {
            if (!this.CheckConditions(templateBody))
            {
                return 0f;
            }
            return this._cmxHeight;
        }
    }
}
