// Stand-in for Ookii.Dialogs.WinForms' TaskDialog (package not served), written from its caller
// (SolneTec CaseFolders): a WinForms window with the title, the content text and one button per
// TaskDialogButton; ShowDialog returns the button that was clicked. Closing the window (Esc, the
// close box) counts as the Cancel button, if the dialog has one.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Ookii.Dialogs.WinForms
{
	/// <summary>
	/// Builds a plain WinForms form instead of the Windows task dialog, so nothing like Ookii's
	/// main instruction, icons or check box appears, and ButtonType has only Custom and Cancel,
	/// unlike Ookii's Ok, Yes, No and others.
	/// </summary>
	public enum ButtonType
	{
		Custom,
		Cancel
	}

	public class TaskDialogButton
	{
		public ButtonType ButtonType { get; }
		public string Text { get; set; }

		public TaskDialogButton(string text)
		{
			ButtonType = ButtonType.Custom;
			Text = text;
		}

		public TaskDialogButton(ButtonType type)
		{
			ButtonType = type;
			// Fixed English text here, where the Windows task dialog labels its standard buttons
			// itself.
			Text = type == ButtonType.Cancel ? "Cancel" : string.Empty;
		}
	}

	public class TaskDialog : Component
	{
		public Collection<TaskDialogButton> Buttons { get; } = new Collection<TaskDialogButton>();
		public string WindowTitle { get; set; }
		public string Content { get; set; }

		public TaskDialogButton ShowDialog()
		{
			return ShowDialog(null);
		}

		public TaskDialogButton ShowDialog(IWin32Window owner)
		{
			TaskDialogButton cancelButton = Buttons.FirstOrDefault(b => b.ButtonType == ButtonType.Cancel);
			TaskDialogButton clicked = null;
			using (Form form = new Form())
			{
				form.Text = WindowTitle ?? string.Empty;
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
				form.MinimizeBox = false;
				form.MaximizeBox = false;
				form.ShowInTaskbar = false;
				form.AutoSize = true;
				form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
				form.Padding = new Padding(12);

				FlowLayoutPanel layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
				Label content = new Label { Text = Content ?? string.Empty, AutoSize = true, MaximumSize = new Size(520, 0), Margin = new Padding(0, 0, 0, 12) };
				layout.Controls.Add(content);

				FlowLayoutPanel buttonPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, WrapContents = false, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
				foreach (TaskDialogButton taskButton in Buttons)
				{
					TaskDialogButton current = taskButton;
					Button button = new Button { Text = current.Text, AutoSize = true, MinimumSize = new Size(88, 26) };
					button.Click += (s, e) =>
					{
						clicked = current;
						form.DialogResult = current.ButtonType == ButtonType.Cancel ? DialogResult.Cancel : DialogResult.OK;
						form.Close();
					};
					buttonPanel.Controls.Add(button);
					if (current == cancelButton)
					{
						form.CancelButton = button;
					}
				}
				layout.Controls.Add(buttonPanel);
				form.Controls.Add(layout);

				if (owner == null)
				{
					form.ShowDialog();
				}
				else
				{
					form.ShowDialog(owner);
				}
			}
			return clicked ?? cancelButton;
		}
	}
}
