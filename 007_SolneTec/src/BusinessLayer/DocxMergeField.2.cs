using DocumentFormat.OpenXml.Wordprocessing;
using System;

namespace SolneTec.BusinessLayer
{
	/// <summary>
	/// Structure to help working with mergefields
	/// </summary>
	public class DocxMergeField
    {
        /// <summary>
        /// Name of the Field
        /// </summary>
        public string FieldName { get; set; }
        /// <summary>
        /// Switches (non word). Some of them will be handled by the output filter in "filter.cs"
        /// </summary>
        public string[] Switches { get; set; }
        /// <summary>
        /// Format that identifies also the type of the field
        /// </summary>
        public string Format { get; set; }
        /// <summary>
        /// This allows for pre and postfixing the mergefield
        /// </summary>
        public string PreText { get; set; }

        public string PostText { get; set; }
        /// <summary>
        /// returns true when the mergefield has pre or postText.
        /// </summary>
        public bool HasPreText()
        {
            // Whitespace-only pre or post text counts as none.
            return !string.IsNullOrWhiteSpace(PreText);
        }
        public bool HasPostText()
        {
            return !string.IsNullOrWhiteSpace(PostText);
        }

        /// <summary>
        /// Returns the value correctly pre-formatted.
        /// </summary>
        /// <returns></returns>
        public string GetFormattedPreText()
        {
            // Pre text, post text and values all go through the same escaping.
            return GetEscapedText(this.PreText);
        }
        /// <summary>
        /// Returns the value correctly post-formatted.
        /// </summary>
        /// <returns></returns>
        public string GetFormattedPostText()
        {
            return GetEscapedText(this.PostText);
        }

        /// <summary>
        /// Returns the value correctly preformatted.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string FormatValue(string value)
        {
            return GetEscapedText(value);
        }

        private static string GetEscapedText(string target)
        {
            // The literal two characters backslash and n in a template become a real line break.
            // GetRunElementForText later splits on "\n" and emits a Break.
            target = target.Replace("\\n", "\r\n");
            target = target.Replace("\\t", "\f");
            return target;

        }
    }
}
