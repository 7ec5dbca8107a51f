// The class Outlook starts: in the product VSTO generates it (ThisAddIn.Designer.cs, Globals); here it
// stands in its plainest form. Outlook makes it with the ribbon factory and its Application, calls
// Start (Startup, then the ribbons) and Stop. It hands the Explorer ribbon the mails selected in
// Outlook's main window, and enables its save button while there are any.
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;

namespace IxmemexOutlookAddIn
{
	public partial class ThisAddIn : OutlookAddInBase
	{
		public ThisAddIn(Factory factory, Application application)
			: base(factory, application)
		{
			Globals.Factory = factory;
			Globals.ThisAddIn = this;
			Startup += ThisAddIn_Startup;
		}

		protected override IRibbonExtension[] CreateRibbonObjects()
		{
			Globals.Ribbons = new ThisRibbonCollection { ExplorerRibbon = new ExplorerRibbon(), MailReadRibbon = new MailReadRibbon() };
			return new IRibbonExtension[] { Globals.Ribbons.ExplorerRibbon, Globals.Ribbons.MailReadRibbon };
		}

		private void ThisAddIn_Startup(object sender, System.EventArgs e)
		{
			Application.ActiveExplorer().SelectionChange += OnExplorerSelectionChange;
		}

		private void OnExplorerSelectionChange()
		{
			ExplorerRibbon ribbon = Globals.Ribbons.ExplorerRibbon;
			ribbon.MailItems = Application.ActiveExplorer().Selection.OfType<MailItem>().ToList();
			ribbon.buttonMainWindowSaveMessageInCaseFolder.Enabled = ribbon.MailItems.Count > 0;
		}
	}

	/// <summary>
	/// The add-in's ribbons, as VSTO's Globals.Ribbons holds them.
	/// </summary>
	internal class ThisRibbonCollection
	{
		internal ExplorerRibbon ExplorerRibbon { get; set; }
		internal MailReadRibbon MailReadRibbon { get; set; }
	}

	/// <summary>
	/// VSTO's Globals: the add-in, its factory and its ribbons.
	/// </summary>
	internal static class Globals
	{
		internal static ThisAddIn ThisAddIn { get; set; }
		internal static Factory Factory { get; set; }
		internal static ThisRibbonCollection Ribbons { get; set; }
	}
}
