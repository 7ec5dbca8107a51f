// Stand-in for Ookii.Dialogs.WinForms' VistaFolderBrowserDialog (package not served), written
// from its caller (IxmemexGUI GuiMethods.SelectFolder): hands on to WinForms' FolderBrowserDialog.
using System.ComponentModel;
using System.Windows.Forms;

namespace Ookii.Dialogs.WinForms
{
	public class VistaFolderBrowserDialog : Component
	{
		public string SelectedPath { get; set; } = string.Empty;

		public DialogResult ShowDialog()
		{
			return ShowDialog(null);
		}

		public DialogResult ShowDialog(IWin32Window owner)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				dialog.SelectedPath = SelectedPath;
				dialog.ShowNewFolderButton = true;
				DialogResult result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
				if (result == DialogResult.OK)
				{
					SelectedPath = dialog.SelectedPath;
				}
				return result;
			}
		}
	}
}
