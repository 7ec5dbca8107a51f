/*
 * Describes Excel for the Office program lookup. It handles XLSX and XLS and looks for EXCEL.EXE
 * first through the registered app path, then through the registered edit server.
 */
using Norlania.Library;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace SolneTec.Modules.Microsoft365.Programs
{
    public class MicrosoftExcel : OfficeProgram
    {
        public override IEnumerable<string> GetSupportedDocumentType()
        {
            yield return "XLSX";
            yield return "XLS";
        }

        protected override IEnumerable<string> GetPossiblePaths()
        {
            // The order matters: OfficeProgram takes the first candidate that exists on disk, and
            // the fixed Office16 path is the last resort.
            yield return WindowsRegister.GetAppPath("EXCEL.EXE");
            yield return WindowsRegister.ReadStringValue(Registry.ClassesRoot, "Excel.Sheet.12\\Protocol\\StdFileEditing\\Server", "");
            yield return @"C:\Program Files (x86)\Microsoft Office\Root\Office16\EXCEL.EXE";
        }
    }
}
