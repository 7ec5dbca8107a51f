/*
 * Handles the two Ixmemex buttons on the ribbon of an opened mail. The save button runs the same
 * config, database and module checks as the main-window ribbon, each stopping with a Dutch
 * message. It then hands a list holding the inspector's current mail to SaveEmailWindow. The
 * stopwatch button calls a shared global method.
 */
using System.Windows.Forms;

using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;
using Norlania.DataAccess.DataCommands;
using SolneTec;

namespace IxmemexOutlookAddIn
{
	public partial class MailReadRibbon
	{
		/// <summary>
		/// Filled on first read of CurrentMailItem and kept after that.
		/// </summary>
		private MailItem _thisMailItem;

		private void OnSaveInIxmemexClick(object sender, RibbonControlEventArgs e)
		{
			if (!LocalConfig.Instance.ConfigFileExists())
			{
				MessageBox.Show("Kan het configuratiebestand '" + LocalConfig.Instance.ConfigFile + "' niet vinden.");
				return;
			}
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

			// Empty when the Context is not an Inspector or its current item is not a MailItem.
			if (MailItems.Count == 0)
				return;

			new IxmemexOutlookAddIn.SaveEmailGui.SaveEmailWindow(MailItems).ShowAndSave();
		}

		public MailItem CurrentMailItem
		{
			get
			{
				// Lookup is retried on each read until a MailItem is found.
				if (_thisMailItem == null)
				{
					var inspector = this.Context as Inspector;
					if (inspector != null)
						_thisMailItem = inspector.CurrentItem as MailItem;
				}
				return _thisMailItem;
			}
		}

		public System.Collections.Generic.List<MailItem> MailItems
		{
			get
			{
				// A new list on each read, holding zero or one item.
				var mailitems = new System.Collections.Generic.List<MailItem>();
				if (this.CurrentMailItem != null)
					mailitems.Add(this.CurrentMailItem);
				return mailitems;
			}
		}

		private void OnStartStopwatchClick(object sender, RibbonControlEventArgs e)
		{
			GlobalMethods.StartStopwatch();
		}
	}
}
