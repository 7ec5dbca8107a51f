using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using Norlania.Library.DataTypes;
using Norlania.Library.Converters;

namespace Norlania.Library.Printing
{
    /// <summary>
    /// Objects that can be printed in a template
    /// </summary>
    public abstract class PrintableObject
    {
        #region Members

        /// <summary>
        /// Layout unit is 100 px per inch, so 1 cm is 100 / 2.54 ≈ 39.37 px; PxFromCm(2.54) gives
        /// 100.
        /// </summary>
        protected const float _pxPerInch = 100f;
        protected const float _cmPerInch = 2.54f;

        /// <summary>
        /// Line heights are cached per printing surface type, its DPI, font name, size and spacing,
        /// so the same font measured on a different surface or resolution gets its own entry.
        /// </summary>
        private struct LineHeightCacheKey
        {
            public string PrintingFunctionsTypeName;
            public float PrintingFunctionsDpi;
            public string FontName;
            public float FontSize;
            public float LineSpacing;

            public LineHeightCacheKey(IPrintingFunctions graphics, Font font, float lineSpacing)
            {
                PrintingFunctionsTypeName = graphics.GetType().ToString();
                PrintingFunctionsDpi = graphics.DpiX;
                FontName = font.Name;
                FontSize = font.Size;
                LineSpacing = lineSpacing;
            }
        }

        protected float _cmyTop;
        protected float _cmxLeft;

        protected ConditionStruct _ifCondition;
        protected ConditionStruct _unlessCondition;

        /// <summary>
        /// Shared 100 dpi measuring surface used by CmyCalculateHeight; every constructor replaces
        /// it, so the last constructed object's instance is the one in use.
        /// </summary>
        protected static IPrintingFunctions _100dpiGraphics;
        protected static StringFormat _rightAlignment = new StringFormat { Alignment = StringAlignment.Far };
        protected static StringFormat _centerAlignment = new StringFormat { Alignment = StringAlignment.Center };

        /// <summary>
        /// Static and unsynchronised; it grows by one entry per distinct key and is never cleared.
        /// </summary>
        private static Dictionary<LineHeightCacheKey, float> _pxyLineHeightCache = new Dictionary<LineHeightCacheKey, float>();

        #endregion

        #region Public and protected methods

        public PrintableObject()
        {
            // A 100x100 bitmap only serves as a drawing context for measuring; its resolution must
            // match _pxPerInch so measured pixels convert with PxFromCm and CmFromPx.
            Bitmap bmp = new Bitmap(100, 100);
            bmp.SetResolution(_pxPerInch, _pxPerInch);
            _100dpiGraphics = new GraphicsPrintingFunctions(Graphics.FromImage(bmp));
        }

        public abstract void Print(IPrintingFunctions graphics, StyleDefinitions styles);

        public abstract void ImportFromXml(XmlNode textNode);

        protected void ImportBasicProperties(XmlNode printableObjectNode)
        {
            // Flags are reset first so a re-import without "if" or "unless" does not keep a
            // condition from an earlier import.
            _ifCondition.IsSet = false;
            _unlessCondition.IsSet = false;
            foreach (XmlAttribute attr in printableObjectNode.Attributes)
            {
                // Attribute names are case-insensitive; unknown attributes are ignored here so
                // subclasses can read their own.
                switch (attr.Name.ToLower())
                {
                    case "if":
                        _ifCondition.Condition = attr.Value;
                        _ifCondition.IsSet = true;
                        break;
                    case "unless":
                        _unlessCondition.Condition = attr.Value;
                        _unlessCondition.IsSet = true;
                        break;
                    case "top":
                        _cmyTop = NorlaniaTypeConverter.ToFloat(attr.Value);
                        break;
                    case "left":
                        _cmxLeft = NorlaniaTypeConverter.ToFloat(attr.Value);
                        break;
                }
            }
        }

        /// <summary>
        ///  Distance in cm from the paper's top.
        /// </summary>
        public float CmyTop
        {
            get { return _cmyTop; }
            set { _cmyTop = value; }
        }

        /// <summary>
        /// Distance in cm from the paper's left.
        /// </summary>
        public float CmxLeft
        {
            get { return _cmxLeft; }
            set { _cmxLeft = value; }
        }

        public string IfCondition
        {
            get { return GetCondition(_ifCondition); }
            set { _ifCondition = SetCondition(value); }
        }

        public string UnlessCondition
        {
            get { return GetCondition(_unlessCondition); }
            set { _unlessCondition = SetCondition(value); }
        }

        /// <summary>
        /// Returns a Condition property
        /// based on a condition represented by a string.
        /// </summary>
        /// <returns>Null if the condition has not been set.</returns>
        private string GetCondition(ConditionStruct condition)
        {
            if (condition.IsSet)
            {
                return condition.Condition;
            }

            return null;
        }

        /// <summary>
        /// Returns a Condition struct
        /// based on a condition represented by a string.
        /// </summary>
        /// <param name="condition">Null to unset the condition.</param>
        protected ConditionStruct SetCondition(string condition)
        {
            // A fresh struct is returned, so setting a condition to null also clears the stored
            // condition text.
            ConditionStruct output = new ConditionStruct();
            if (condition == null)
            {
                output.IsSet = false;
            }
            else
            {
                output.IsSet = true;
                output.Condition = condition;
            }
            return output;
        }

        protected struct ConditionStruct
        {
            public string Condition;
            public bool IsSet;
        }

        /// <summary>
        /// Copies cmxLeft and cmyTop from <paramref name="from"/> 
        /// </summary>
        protected void CopyProperties(PrintableObject from)
        {
            this._cmxLeft = from._cmxLeft;
            this._cmyTop = from._cmyTop;
        }

        /// <summary>
        /// Returns true if all conditions are met.
        /// Related to _ifCondition and _unlessCondition.
        /// </summary>
        protected bool CheckConditions(ITemplateBody templateBody)
        {
            // When "if" is set, "unless" is ignored entirely. With neither set the object is
            // always shown; with only "unless", it is shown when that condition is not met.
            return _ifCondition.IsSet ?
                    ConditionIsMet(_ifCondition.Condition, templateBody) :
                    !_unlessCondition.IsSet || (!ConditionIsMet(_unlessCondition.Condition, templateBody));
        }

        /// <summary>
        /// A condition can be a variable expression or a "field=value" string expression.
        /// </summary>
        /// <returns>False if the condition is null or is empty or resolves to an empty string or is a "field=value" string comparison that returns a false.</returns>
        private static bool ConditionIsMet(string condition, ITemplateBody templateBody)
        {
            if (string.IsNullOrEmpty(condition))
            {
                return false;
            }
            // Only a single "=" makes a comparison; "a=b=c" splits into three parts and falls
            // through to the non-empty test on the whole string.
            if (condition.Contains("="))
            {
                string[] strParts = condition.Split('=');
                if (strParts.Length == 2)
                {
                    var value1 = SubstituteVariables(strParts[0], templateBody);
                    var value2 = SubstituteVariables(strParts[1], templateBody);
                    // Comparison is ordinal and case-sensitive after both sides are substituted,
                    // e.g. "[%type%]=A" is met only when type resolves to exactly "A".
                    return value1 == value2;
                }
            }
            // A bare expression is met when it expands to at least one character; "PARSING ERROR"
            // from an unclosed variable also counts as met.
            return SubstituteVariables(condition, templateBody).Length > 0;
        }

        protected float PxFromCm(float cm)
        {
            return cm * _pxPerInch / _cmPerInch;
        }

        protected float CmFromPx(float px)
        {
            // Inverse of PxFromCm: 39.37 px gives 1 cm.
            return px / (_pxPerInch / _cmPerInch);
        }

        /// <summary>
        /// Each paragraph starts on a new line; lines advance by PxyLineHeight, and nothing is
        /// clipped to the height of cmrPrintArea.
        /// </summary>
        protected void PrintTextWordWrapped(IPrintingFunctions graphics, SolidBrush brush, string text, RectangleF cmrPrintArea, Font font, TextAlignment alignment, float lineSpacing)
        {
            text = text.Replace(Environment.NewLine, "\n");
            String[] paragraphs = text.Split('\n');

            //Origin and size of the text printing area, in pixels
            var layoutArea = graphics.PxrFromCmr(cmrPrintArea);

            //first line top offset
            float y = layoutArea.Top;

            //Height of a line when printing, in pixels
            float fileHeight = PxyLineHeight(graphics, font, lineSpacing);

            string textLine;// line being printed

            //left margin of the printed text
            float px_left = layoutArea.Left;
            StringFormat alignmentInUse = null;

            switch (alignment)
            {
                case TextAlignment.Center:
                    alignmentInUse = _centerAlignment;
                    // Center and Right draw from a single x anchor with a StringFormat, so px_left
                    // becomes the midpoint or the right edge instead of the left edge.
                    px_left = (layoutArea.Left + layoutArea.Right) / 2;
                    break;
                case TextAlignment.Right:
                    alignmentInUse = _rightAlignment;
                    //left margin will be the print area's right margin
                    px_left = layoutArea.Right;
                    break;
                default: //left
                    break;
            }

            //This loop handles the printing of each paragraph
            foreach (string sParagraph in paragraphs)
            {
                #region Paragraph printing

                // A no-break space after "€" keeps the symbol and the following amount as one
                // word, so they are never split across lines.
                string ln = sParagraph.Replace("€ ", "€\x00A0");
                String[] words = ln.Split(' ');
                int indxStartWord;
                int indxEndWord;
                indxStartWord = indxEndWord = 0;

                //This loop handles the printing of a block of text with no line breaks (paragraph)
                while (!LineFits(graphics, ln, layoutArea, font))
                {
                    /* Start line calculations */
                    textLine = words[indxStartWord];
                    // A single word wider than the area still gets its own line here; it is
                    // printed overflowing rather than broken.
                    indxEndWord = indxStartWord;

                    //Iteratively builds a line until it no longer fits on the layoutArea
                    while (LineFits(graphics, textLine, layoutArea, font))
                    {
                        indxEndWord++;
                        textLine = textLine + " " + words[indxEndWord];
                    }

                    //When we exit the while loop
                    //it's because the line has become too big, so we have to back off
                    //if it's not a line with one word
                    if (indxStartWord != indxEndWord)
                    {
                        // Drops the word that made the line overflow plus its joining space, e.g.
                        // "aa bb cc" with "cc" too wide becomes "aa bb".
                        textLine = textLine.Substring(0, textLine.Length - words[indxEndWord].Length - 1);
                        indxEndWord--;
                    }

                    //Print alignment
                    if (alignment == TextAlignment.Justify && (indxEndWord - indxStartWord) > 0)
                    {
                        #region Print a line aligned to both margins

                        //find out how much spacing after each word is available to each word
                        float lineWidthWithSingleSpaces = 0;
                        float availableExtraSpace;
                        for (int i = indxStartWord; i <= indxEndWord; i++)
                        {
                            lineWidthWithSingleSpaces += graphics.MeasureString(words[i] + " ", font).Width;
                        }
                        // Leftover width is split over the gaps between words, e.g. 3 words, width
                        // 300, measured 240 gives 30 px extra per gap.
                        availableExtraSpace = (layoutArea.Width - lineWidthWithSingleSpaces) / (indxEndWord - indxStartWord);

                        //print each word
                        for (int i = indxStartWord; i < indxEndWord; i++)
                        {
                            graphics.DrawString(words[i], font, brush, px_left, y);
                            px_left = px_left + graphics.MeasureString(words[i] + " ", font).Width + availableExtraSpace;
                        }

                        //print the last word on the right border
                        graphics.DrawString(words[indxEndWord], font, brush, layoutArea.Right, y, _rightAlignment);

                        //reset printing position to the left margin on the next line
                        px_left = layoutArea.Left;
                        #endregion
                    }
                    else
                    {
                        graphics.DrawString(textLine, font, brush, px_left, y, alignmentInUse);
                    }

                    /* End line calculations */
                    y = y + fileHeight;
                    // The rest of the paragraph is cut by the printed line's length; trimming
                    // removes the space at the break.
                    ln = ln.Substring(textLine.Length).Trim();
                    indxStartWord = indxEndWord + 1;
                }

                //Print the last line
                if ((ln != "") || (indxStartWord < words.Length))
                {
                    graphics.DrawString(ln, font, brush, px_left, y, alignmentInUse);
                    y = y + fileHeight;
                }
                #endregion
            } //End of paragraph printing
        }

        private bool LineFits(IPrintingFunctions graphics, String text, RectangleF layoutArea, Font font)
        {
            SizeF size = graphics.MeasureString(text, font);
            // Strictly less than the width, so text exactly as wide as the area is treated as not
            // fitting.
            return size.Width < layoutArea.Width;
        }

        /// <summary>
        /// Computes text height in pixels. Uses sets width from width.
        /// </summary>
        /// <returns>Text total height</returns>
        protected float PxyTextHeight(IPrintingFunctions graphics, Font font, float lineSpacing, string text, float pxxMaxTextWidth)
        {
            text = text.Replace(Environment.NewLine, "\n");
            String[] vetLin = text.Split('\n');

            //Origem e o tamanho do painel em que o texto da mensagem será impresso, em pixels.
            RectangleF layoutArea = new RectangleF(0, 0, pxxMaxTextWidth, 100000);

            //Altura de cada linha da mensagem a ser impressa, em pixels.
            float hAltLin = PxyLineHeight(graphics, font, lineSpacing);

            //A métrica de largura das palavras será usada para saber onde quebrar as linhas
            int nroDeLinhas = 0;
            foreach (string ln in vetLin)
            {
                string sLn = ln.Replace("€ ", "€\x00A0");
                String[] vetPal = sLn.Split(' ');
                int ind_palTmp;
                int ind_pal;
                ind_palTmp = ind_pal = 0;

                while (!(LineFits(graphics, sLn, layoutArea, font)))
                {
                    string stemp = vetPal[ind_pal];
                    ind_palTmp = ind_pal;
                    while (LineFits(graphics, stemp, layoutArea, font))
                    {
                        ind_palTmp = ind_palTmp + 1;
                        stemp = stemp + " " + vetPal[ind_palTmp];
                    }

                    //Quando saímos do _while_ anterior, é porque a linha ficou grande demais,
                    // então precisamos recuar, caso não seja uma linha com uma palavra só.
                    if (ind_pal == ind_palTmp)
                    {
                        //Test if it's the last word. It could be that all words fit.
                        if (vetPal[ind_pal] == sLn)
                        {
                            nroDeLinhas = nroDeLinhas - 1;
                        }
                    }
                    else
                    {
                        stemp = stemp.Substring(0, stemp.Length - vetPal[ind_palTmp].Length - 1);
                        ind_palTmp = ind_palTmp - 1;
                    }

                    nroDeLinhas = nroDeLinhas + 1;
                    sLn = sLn.Substring(stemp.Length).Trim();
                    ind_pal = ind_palTmp + 1;
                }
                // Counts the final line of each paragraph, including an empty paragraph, as the
                // printing method does.
                nroDeLinhas = nroDeLinhas + 1;
            }

            return nroDeLinhas * PxyLineHeight(graphics, font, lineSpacing);
        }

        protected float PxyLineHeight(IPrintingFunctions graphics, Font font, float lineSpacing)
        {
            // Spacing under 1 is raised to 1, so lines never overlap; 0 and negative values both
            // give single spacing.
            if (lineSpacing < 1)
            {
                //Ensure minimum spacing among lines.
                lineSpacing = 1;
            }

            LineHeightCacheKey key = new LineHeightCacheKey(graphics, font, lineSpacing);
            if (_pxyLineHeightCache.ContainsKey(key))
            {
                return _pxyLineHeightCache[key];
            }
            else
            {
                // The height of "a" stands for a full line; for example spacing 1.5 with a 20 px
                // measured height gives 30 px.
                float output = lineSpacing * graphics.MeasureString("a", font).Height;
                _pxyLineHeightCache.Add(key, output);
                return output;
            }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Substitui as variáveis que estiverem em aberto. Variáveis em aberto são denotadas entre [% %].
        /// Exemplos: [%variável%]. Se o valor da variável for [%número%], ele será avaliado novamente.
        /// </summary>
        public static string SubstituteVariables(string strWithVariables, ITemplateBody templateBody)
        {
            string output = string.Empty;
            // Splitting on both delimiters puts text at even indexes and variable names at odd
            // ones, e.g. "a[%x%]b" gives ["a","x","b"].
            string[] vetor1 = strWithVariables.Split(new string[] { "[%", "%]" }, StringSplitOptions.None);

            // An unbalanced delimiter leaves an even part count, and the whole result is then
            // replaced by the text "PARSING ERROR".
            if (vetor1.Length % 2 == 0)
            {
                //Quando uma variável não é fechada
                return "PARSING ERROR";
            }

            for (int i = 0; i < vetor1.Length; i++)
            {
                if (i % 2 == 0)
                {
                    //Textos que não são variáveis
                    output += vetor1[i];
                }
                else
                {
                    //Variáveis
                    output += templateBody.GetVariableValue(vetor1[i]);
                }
            }

            // A value that itself contains "[%" is expanded again; a variable whose value refers
            // back to itself recurses without end.
            if (output.Contains("[%"))
            {
                output = SubstituteVariables(output, templateBody);
            }
            return output;
        }
        #endregion

        public abstract bool SubstituteVariables(ITemplateBody templateBody, out PrintableObject printableObject);

        /// <summary>
        /// Calculates text height occupies on the template.
        /// </summary>
        /// <returns></returns>
        public abstract float CmyCalculateHeight(StyleDefinitions styles, ITemplateBody templateBody);

        public static TextAlignment ToTextAlignment(string value)
        {
            // Matching ignores case, and any unrecognised value, including an empty one, gives
            // Left.
            value = value.ToLower();
            if ("right".Equals(value)) return TextAlignment.Right;
            if ("center".Equals(value)) return TextAlignment.Center;
            if ("justify".Equals(value)) return TextAlignment.Justify;
            return TextAlignment.Left;
        }
    }

    /// <summary>
    /// Texto que pode ser impresso em um template.
    /// </summary>
    public class PrintableText : PrintableObject
    {
        #region Members

        private String _text;
        private float _cmxWidth = 0;
        private const float _cmxDefaultWidth = 30;
        private const float _cmyDefaultHeight = 10;
        private TextAlignment _alignment;
        /// <summary>
        /// Set only on XML import; assigning Text does not refresh it, so ContainsVariable must be
        /// kept in step by the caller.
        /// </summary>
        bool _containsVariable;
        private string _style;
        #endregion

        #region Metodos Publicos

        public PrintableText()
        {
            _alignment = TextAlignment.Left;
        }

        public PrintableText(XmlNode textNode)
            : this()
        {
            ImportFromXml(textNode);
        }

        /// <summary>
        /// Print text using given font and, when necessary, word wrapping it.
        /// Occupies exactly _width pixels.
        /// </summary>
        public override void Print(IPrintingFunctions graphics, StyleDefinitions styles)
        {
            // Empty text prints nothing; no font, brush or layout is created.
            if (string.IsNullOrEmpty(_text))
            {
                return;
            }

            Font font = 
                styles == null ?
                new Font("Arial", _cmyDefaultHeight) :
                styles.GetFont(_style);
            
            RectangleF layoutArea;
            
            StyleDefinition style = null;
            style = styles == null ? new StyleDefinition() : styles.GetStyle(_style);
            float lineHeight = 1;

            if (this._cmxWidth > 0)
            {
                // Height is fixed at the default; the wrapper does not clip vertically, so only
                // the width affects the output.
                layoutArea = new RectangleF(_cmxLeft, _cmyTop, _cmxWidth, _cmyDefaultHeight);
            }
            else
            {
                layoutArea = new RectangleF(_cmxLeft, _cmyTop, _cmxDefaultWidth, _cmyDefaultHeight);
            }
            SolidBrush defaultColor;
            if (style == null)
            {
                defaultColor = new SolidBrush(Color.Black);
            }
            else 
            {
                defaultColor = style.Color;
                lineHeight = style.LineHeight;
                if (style.Uppercase)
                {
                    // Overwrites the stored text, so the uppercase conversion stays on this object
                    // after printing.
                    _text = (_text).ToUpperInvariant();
                }
            }

            // The converted rectangle is discarded; PrintTextWordWrapped does the conversion
            // itself from the cm rectangle.
            graphics.PxrFromCmr(layoutArea);
            //Imprime as palavras quebradas entre as linhas e de acordo com a largura do área ocupada pelo texto
            PrintTextWordWrapped(graphics, defaultColor, _text, layoutArea, font, _alignment, lineHeight);
        }

        public override void ImportFromXml(XmlNode textNode)
        {
            ImportBasicProperties(textNode);

            foreach (XmlAttribute attr in textNode.Attributes)
            {
                switch (attr.Name.ToLower())
                {
                    case "width":
                        _cmxWidth = NorlaniaTypeConverter.ToFloat(attr.Value);
                        break;
                    case "alignment":
                    case "textalignment":
                        _alignment = ToTextAlignment(attr.Value);
                        break;
                    case "style":
                        _style = attr.Value;
                        break;
                }
            }

            _text = XmlDocumentIO.ReplaceEscapedCharacters(textNode.InnerText);
            _containsVariable = _text.Contains("[%");
        }

        public override bool SubstituteVariables(ITemplateBody templateBody, out PrintableObject printableObject)
        {
            if (!CheckConditions(templateBody))
            {
                printableObject = null;
                return false;
            }

            // Returns a copy with conditions left unset, so the copy passes CheckConditions
            // without evaluating them again.
            var output = new PrintableText();
            output.CopyProperties(this);
            output._alignment = this._alignment;
            output._cmxWidth = this._cmxWidth;
            output._style = this._style;
            if (ContainsVariable)
            {
                // Substitution only runs for text that contained "[%" at import; other text is
                // shared as it is.
                output._text = SubstituteVariables(_text, templateBody);
            }
            else
            {
                output._text = _text;
            }
            printableObject = output;
            return true;
        }

        /// <summary>
        /// Calcula a altura deste texto no template.
        /// </summary>
        /// <returns></returns>
        public override float CmyCalculateHeight(StyleDefinitions styles, ITemplateBody templateBody)
        {
            if (!CheckConditions(templateBody))
            {
                return 0f;
            }

            //Texto vazio não tem altura
            if (string.IsNullOrEmpty(_text))
            {
                return 0;
            }

            // With no styles the height is reported as 0 even though Print can still draw with a
            // default font.
            if (styles == null)
            {
                return 0;
            }

            string sText = SubstituteVariables(_text, templateBody);

            var style = styles.GetStyle(_style);
            Font font = styles.GetFont(_style);

            //Calcular altura do objeto em pixels
            float pxxWidth = PxFromCm(_cmxWidth > 0 ? _cmxWidth : _cmxDefaultWidth);

            float lineSpacing;
            if (style == null)
            {
                lineSpacing = 1;
            }
            else
            {
                lineSpacing = style.LineHeight;
            }

            // Measured on the shared 100 dpi surface, so the result does not depend on the target
            // printer's resolution.
            float pxyTextHeight = PxyTextHeight(
                PrintableObject._100dpiGraphics, font, lineSpacing, sText, pxxWidth);

            //Converter para cm antes de retornar
            return (CmFromPx(pxyTextHeight));
        }

        #endregion

        #region Properties

        public String Text
        {
            get { return _text; }
            set
            {
                if (value == null)
                {
                    _text = string.Empty;
                    return;
                }
                // A null value becomes empty text; other values have "\n" sequences and 'º'
                // converted as on import.
                _text = XmlDocumentIO.ReplaceEscapedCharacters(value);
            }
        }
        public float CmxWidth
        {
            get { return _cmxWidth; }
            set { _cmxWidth = value; }
        }
        public TextAlignment TextAlignment
        {
            get { return _alignment; }
            set { _alignment = value; }
        }

        /// <summary>
        /// Returns true if text contains [%
        /// </summary>
        public bool ContainsVariable
        {
            get { return _containsVariable; }
            set { _containsVariable = value; }
        }

        public string Style
        {
            get { return _style; }
            set { _style = value; }
        }

        public override string ToString()
        {
            return _text;
        }

        #endregion
    }
}
