using System;

namespace SolneTec.BusinessLayer
{
	/// <summary>
	/// Structure to help working with mergefields
	/// </summary>
	public partial class DocxMergeField
    {
        private static string GetEscapedText(string target)
        {
            // The literal two characters backslash and n in a template become a real line break.
            // GetRunElementForText later splits on "\n" and emits a Break.
            target = target.Replace("\\n", "\r\n");
            target = target.Replace("\\t", "\t");
            return target;

        }
    }
}
