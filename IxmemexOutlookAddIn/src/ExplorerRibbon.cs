/*
 * Handles the two Ixmemex buttons on the Outlook main-window ribbon. The save button checks, in
 * order, that the local config file exists, that the database answers and that the
 * document-management module is on, stopping with a Dutch message at the first failure. It then
 * opens a SaveEmailWindow for the mail items to save. The stopwatch button passes straight through
 * to a shared global method.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;
using Norlania.DataAccess.DataCommands;
using SolneTec;

namespace IxmemexOutlookAddIn
{
	public partial class ExplorerRibbon
	{
		private void IxmemexRibbon_Load(object sender, RibbonUIEventArgs e)
		{
		}

		private void OnSaveInIxmemexClick(object sender, RibbonControlEventArgs e)
		{
			if (!LocalConfig.Instance.ConfigFileExists())
			{
				MessageBox.Show("Kan het configuratiebestand '" + LocalConfig.Instance.ConfigFile + "' niet vinden.");
				return;
			}

			// Runs only after the config file is found; the connection test and module check
			// follow it.
			LocalConfig.Instance.Init(DataCommandFactory.Instance);
			if (!DataCommandFactory.Instance.TestConnection())
			{
				MessageBox.Show("Kan geen verbinding maken met database '" + DataCommandFactory.Instance.Database + "'.");
				return;
			}
			if (!SolneTec.BusinessLayer.Configuration.Instance.ModuleDocumentManagement)
			{
				MessageBox.Show("De module Documentenbeheer staat niet aan.");
				return;
			}

			IxmemexOutlookAddIn.SaveEmailGui.SaveEmailWindow window = null;
			// A list already set in MailItems is used as is. Otherwise the list is built from the
			// explorer's current selection.
			if (MailItems != null)
				window = new IxmemexOutlookAddIn.SaveEmailGui.SaveEmailWindow(MailItems);
			else
			{
				var explorer = this.Context as Explorer;
				if (explorer != null)
				{
					// OfType keeps only mail items, so a selection of just meetings or contacts
					// gives an empty list, and the window is still created.
					MailItems = explorer.Selection.OfType<MailItem>().ToList();
					window = new IxmemexOutlookAddIn.SaveEmailGui.SaveEmailWindow(MailItems);
				}
			}
			// Null only when MailItems was unset and the ribbon's Context is not an Explorer.
			if (window == null)
				return;

			window.ShowAndSave();
		}

		public List<MailItem> MailItems { get; set; }

		private void OnStartStopwatchClick(object sender, RibbonControlEventArgs e)
		{
			GlobalMethods.StartStopwatch();
		}
	}
}
