/*
 * Describes one merge field with its name, switches, format and surrounding text, and formats
 * values and texts for output. Every formatter goes through FormatString, so blank input becomes
 * an empty string and anything else is escaped before the case rule named by Format is applied.
 */
using Norlania.Library.DataTypes;

namespace SolneTec.BusinessLayer
{
    public partial class DocxMergeField
    {
        public string FieldName;
        public string[] Switches;
        public string Format;
        public string PreText;
        public string PostText;

        /// <summary>
        /// Whitespace-only text counts as absent, which matches FormatString turning such text into
        /// an empty string.
        /// </summary>
        public bool HasPreText()
        {
            return !string.IsNullOrWhiteSpace(PreText);
        }

        public bool HasPostText()
        {
            return !string.IsNullOrWhiteSpace(PostText);
        }

        public string FormatValue(string value)
        {
            return FormatString(value);
        }

        public string GetFormattedPreText()
        {
            return FormatString(PreText);
        }

        public string GetFormattedPostText()
        {
            return FormatString(PostText);
        }

        private string FormatString(string str)
        {
            // Blank text returns here before escaping, so the later steps only see text with some
            // content.
            if (string.IsNullOrWhiteSpace(str))
            {
                return string.Empty;
            }
            str = GetEscapedText(str);
            if (string.IsNullOrWhiteSpace(Format))
            {
                return str;
            }
            // Format is matched without regard to case, so "upper" and "Upper" both select UPPER.
            // An unknown format returns the escaped text unchanged.
            switch (Format.ToUpper())
            {
                case "UPPER":
                    return str.ToUpperInvariant();

                case "LOWER":
                    return str.ToLowerInvariant();

                case "FIRSTCAP":
                    return str.CapitalizeFirstLetter();

                case "CAPS":
                    return str.CapitalizeEveryFirstLetter();

                default:
                    return str;
            }
        }
    }
}
