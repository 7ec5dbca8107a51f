/*
 * Describes PowerPoint for the Office program lookup. It handles PPTX and PPT and looks for
 * POWERPNT.EXE first through the registered app path, then through the registered edit server.
 */
using Norlania.Library;
using Microsoft.Win32;
using System.Collections.Generic;

namespace SolneTec.Modules.Microsoft365.Programs
{
    public class MicrosoftPowerPoint : OfficeProgram
    {
        public override IEnumerable<string> GetSupportedDocumentType()
        {
            yield return "PPTX";
            yield return "PPT";
        }

        protected override IEnumerable<string> GetPossiblePaths()
        {
            // The order matters: OfficeProgram takes the first candidate that exists on disk, and
            // the fixed Office16 path is the last resort.
            yield return WindowsRegister.GetAppPath("POWERPNT.EXE");
            yield return WindowsRegister.ReadStringValue(Registry.ClassesRoot, "PowerPoint.Show.12\\Protocol\\StdFileEditing\\Server", "");
            yield return @"C:\Program Files (x86)\Microsoft Office\Root\Office16\POWERPNT.EXE";
        }
    }
}
