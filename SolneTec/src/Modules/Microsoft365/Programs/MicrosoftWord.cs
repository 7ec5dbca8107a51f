/*
 * Describes Word for the Office program lookup. It handles DOCX and DOC and looks for WINWORD.EXE
 * first through the registered app path, then through the registered edit server.
 */
using Norlania.Library;
using Internationalization;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace SolneTec.Modules.Microsoft365.Programs
{
    public class MicrosoftWord : OfficeProgram
    {
        public override IEnumerable<string> GetSupportedDocumentType()
        {
            yield return "DOCX";
            yield return "DOC";
        }

        protected override IEnumerable<string> GetPossiblePaths()
        {
            // The order matters: OfficeProgram takes the first existing candidate. Blank registry
            // results are skipped, and the fixed Office16 path is the last resort.
            yield return WindowsRegister.GetAppPath("WINWORD.EXE");
            yield return WindowsRegister.ReadStringValue(Registry.ClassesRoot, "Word.Document.12\\Protocol\\StdFileEditing\\Server", "");
            yield return @"C:\Program Files (x86)\Microsoft Office\Root\Office16\WINWORD.EXE";
        }
    }
}
