// Plain stand-in for Outlook as the host of the Ixmemex add-in (Outlook can't run here). It does
// Outlook's part and no more: it loads the add-in assembly (IxmemexOutlookAddIn.dll, next to this
// exe) and starts its add-in class, makes mail items from the .eml/.msg files named on the command
// line, and shows the main window: the Explorer ribbon's buttons above the list of mails. Selecting
// mails in the list sets the explorer's selection; a button click is the ribbon button's click.
// Opening a mail (double click) shows it in a read window with the mail-read ribbon's buttons; as
// Outlook's VSTO runtime does, each read window gets its own instance of that ribbon.
// Usage: OutlookHost.exe mail1.eml mail2.msg ...
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;

namespace OutlookHost
{
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			System.Windows.Forms.Application.EnableVisualStyles();
			var outlook = new Microsoft.Office.Interop.Outlook.Application();
			var mails = args.Select(path => (MailItem)outlook.Session.OpenSharedItem(Path.GetFullPath(path))).ToList();

			OutlookAddInBase addIn = LoadAddIn("IxmemexOutlookAddIn.dll", outlook);
			Explorer explorer = outlook.ActiveExplorer();
			IRibbonExtension[] ribbons = addIn.Start();
			RibbonBase explorerRibbon = ribbons.OfType<RibbonBase>().First(r => r.RibbonType == "Microsoft.Outlook.Explorer");
			explorerRibbon.Context = explorer;
			explorerRibbon.PerformLoad();

			RibbonBase mailReadRibbon = ribbons.OfType<RibbonBase>().First(r => r.RibbonType == "Microsoft.Outlook.Mail.Read");
			System.Windows.Forms.Application.Run(new ExplorerWindow(explorer, explorerRibbon, mailReadRibbon.GetType(), mails));
			addIn.Stop();
		}

		/// <summary>
		/// As Outlook does from the add-in's manifest: the assembly by file name, and in it the class
		/// that derives from the add-in base, made with the factory and Outlook's Application.
		/// </summary>
		private static OutlookAddInBase LoadAddIn(string fileName, Microsoft.Office.Interop.Outlook.Application outlook)
		{
			string path = Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), fileName);
			Type addInType = Assembly.LoadFrom(path).GetTypes().Single(t => typeof(OutlookAddInBase).IsAssignableFrom(t) && !t.IsAbstract);
			return (OutlookAddInBase)Activator.CreateInstance(addInType, new Factory(), outlook);
		}
	}

	/// <summary>
	/// A window with a ribbon's buttons on top.
	/// </summary>
	class RibbonWindow : Form
	{
		private readonly List<Tuple<Button, RibbonButton>> _buttons = new List<Tuple<Button, RibbonButton>>();

		protected void AddRibbon(RibbonBase ribbon)
		{
			var ribbonPanel = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 90 };
			foreach (RibbonGroup group in ribbon.Tabs.SelectMany(tab => tab.Groups))
			{
				ribbonPanel.Controls.Add(new Label { Text = group.Label, AutoSize = true });
				foreach (RibbonButton ribbonButton in group.Items.OfType<RibbonButton>())
				{
					var button = new Button
					{
						Name = ribbonButton.Name,
						Text = ribbonButton.Label,
						Image = ribbonButton.ShowImage ? ribbonButton.Image : null,
						TextImageRelation = TextImageRelation.ImageAboveText,
						Width = 160,
						Height = 75
					};
					new ToolTip().SetToolTip(button, ribbonButton.SuperTip);
					button.Click += (sender, e) => { ribbonButton.PerformClick(); RefreshButtons(); };
					_buttons.Add(Tuple.Create(button, ribbonButton));
					ribbonPanel.Controls.Add(button);
				}
			}
			Controls.Add(ribbonPanel);
			RefreshButtons();
		}

		/// <summary>
		/// The add-in enables and disables its buttons; the window shows what they say.
		/// </summary>
		protected void RefreshButtons()
		{
			foreach (var pair in _buttons)
			{
				pair.Item1.Enabled = pair.Item2.Enabled;
			}
		}
	}

	/// <summary>
	/// Outlook's main window: the ribbon's buttons, and the mails to select and open.
	/// </summary>
	class ExplorerWindow : RibbonWindow
	{
		private readonly Explorer _explorer;
		private readonly List<MailItem> _mails;
		private readonly ListView _list;

		public ExplorerWindow(Explorer explorer, RibbonBase ribbon, Type mailReadRibbonType, List<MailItem> mails)
		{
			_explorer = explorer;
			_mails = mails;
			Text = "Outlook (stand-in)";
			Width = 800;
			Height = 500;

			_list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
			_list.Columns.Add("Van", 200);
			_list.Columns.Add("Onderwerp", 380);
			_list.Columns.Add("Ontvangen", 150);
			foreach (MailItem mail in mails)
			{
				_list.Items.Add(new ListViewItem(new[] { mail.SenderName, mail.Subject, mail.ReceivedTime.ToString("g") }));
			}
			_list.SelectedIndexChanged += OnListSelectionChanged;
			_list.ItemActivate += (sender, e) => new ReadWindow(_mails[_list.SelectedIndices[0]], mailReadRibbonType).Show(this);

			Controls.Add(_list);
			AddRibbon(ribbon);
		}

		private void OnListSelectionChanged(object sender, EventArgs e)
		{
			_explorer.ClearSelection();
			foreach (int index in _list.SelectedIndices)
			{
				_explorer.AddToSelection(_mails[index]);
			}
			RefreshButtons();
		}
	}

	/// <summary>
	/// The window that shows one mail (its Inspector), with a ribbon of its own.
	/// </summary>
	class ReadWindow : RibbonWindow
	{
		public ReadWindow(MailItem mail, Type mailReadRibbonType)
		{
			Text = mail.Subject;
			Width = 700;
			Height = 400;
			var ribbon = (RibbonBase)Activator.CreateInstance(mailReadRibbonType);
			ribbon.Context = mail.GetInspector;
			ribbon.PerformLoad();
			Controls.Add(new TextBox
			{
				Dock = DockStyle.Fill, Multiline = true, ReadOnly = true,
				Text = "Van: " + mail.SenderName + " <" + mail.SenderEmailAddress + ">\r\nAan: " + mail.To + "\r\nOnderwerp: " + mail.Subject
			});
			AddRibbon(ribbon);
		}
	}
}
