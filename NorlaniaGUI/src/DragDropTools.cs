/*
 * Helpers for detecting file drops and reading the dropped file names.
 */
using System.Windows.Forms;

namespace Norlania.GUI
{
    public static class DragDropTools
    {
        public static bool IsFileDrop(DragEventArgs e) => e != null && e.Data != null && e.Data.GetDataPresent(DataFormats.FileDrop);

        /// <summary>
        /// Expects file-drop data to be present; call IsFileDrop first.
        /// </summary>
        public static string[] GetFileNamesDropped(DragEventArgs e) => (string[])e.Data.GetData(DataFormats.FileDrop);
    }
}
