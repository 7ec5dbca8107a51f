using Norlania.Library.DataTypes;
using System.Collections.Generic;
using System.Linq;

namespace SolneTec.Modules.Documents
{
    /// <summary>
    /// Orders templates for combining by subfolder so that templates in ".combine" folders follow
    /// those in their base folder.
    /// </summary>
    public class TemplatesComparer : IComparer<Document>
    {
        // method: looks at the subfolders.
        // if the parent ends with ".combine": look after that
        // if the parent doesn't end with .combine: belongs before the "templates in previous level" but after the templates in subfolders of parent
        // if parent is "" (empty) or "root": first
        // -----------------------------------
        // Document.SubFolder: "" or "\\" or null
        // Document.SubFolder: "xyz"             -> [place to combine]
        // Document.SubFolder: "xyz.combine"     -> [templates to combine]
        // Document.SubFolder: "xyz.combine\123"
        public int Compare(Document x, Document y)
        {
            if (x == null && y == null) { return 0; }
            // Null sorts before any document.
            if (x == null && y != null) { return -1; }
            if (x != null && y == null) { return 1; }
            if (x == y) { return 0; }

            // Ordinal-independent: this uses the culture-sensitive string CompareTo.
            return ComparableString(x).CompareTo(ComparableString(y));
        }

        string ComparableString(Document doc)
        {
            if (doc.SubFolder != null && doc.SubFolder.EndsWith(".combine"))
            {
                // first compare the name of the parent: compare this parent to all parents, but the path to the parent must be "before" the path to current
                // separate the current path to the part that belongs to this parent (before ".combine") and the part after ".combine"
                var pathParts = doc.SubFolder.Split('\\', '/');
                // For a ".combine" folder, the key is the base path, then the z run twice, then the
                // folder's last segment, so all documents in one such folder share a key and
                // compare equal.
                var subfolderName = pathParts.Last(); // last part is different; put other document in this folder first
                var basePath = pathParts.TakeWhile(part => !part.EndsWith(".combine")).JoinSkipEmpty(@"\");
                // The z run sorts after normal names, so documents directly in the base path come
                // before the ".combine" group.
                return StringTools.JoinSkipEmpty(@"\", basePath, "zzzzzzzzzzzzzzzzzzzzzzzzz", "zzzzzzzzzzzzzzzzzzzzzzzzz", subfolderName); // put last if other path is different
            }
            else
            {
                // Here the z run sits before the name, so within one subfolder documents sort by
                // name, e.g. "xyz\zzz…\a.docx" before "xyz\zzz…\b.docx".
                return StringTools.JoinSkipEmpty(@"\", doc.SubFolder, "zzzzzzzzzzzzzzzzzzzzzzzzz", doc.Name); // long string of z will put the other path first (if other path is also "not combine")
            }
        }
    }
}
