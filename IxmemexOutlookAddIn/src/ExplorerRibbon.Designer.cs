namespace IxmemexOutlookAddIn
{
	partial class ExplorerRibbon : Microsoft.Office.Tools.Ribbon.RibbonBase
	{
		private System.ComponentModel.IContainer components = null;

		public ExplorerRibbon()
			: base(Globals.Factory.GetRibbonFactory())
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExplorerRibbon));
			this.tabMain = this.Factory.CreateRibbonTab();
			this.groupIxmemex = this.Factory.CreateRibbonGroup();
			this.buttonMainWindowSaveMessageInCaseFolder = this.Factory.CreateRibbonButton();
			this.buttonMainWindowStartStopwatch = this.Factory.CreateRibbonButton();
			this.tabMain.SuspendLayout();
			this.groupIxmemex.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabMain
			// 
			this.tabMain.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
			this.tabMain.ControlId.OfficeId = "TabMail";
			this.tabMain.Groups.Add(this.groupIxmemex);
			this.tabMain.Label = "TabMail";
			this.tabMain.Name = "tabMain";
			// 
			// groupIxmemex
			// 
			this.groupIxmemex.Items.Add(this.buttonMainWindowSaveMessageInCaseFolder);
			this.groupIxmemex.Items.Add(this.buttonMainWindowStartStopwatch);
			this.groupIxmemex.Label = "Ixmemex";
			this.groupIxmemex.Name = "groupIxmemex";
			// 
			// buttonMainWindowSaveMessageInCaseFolder
			// 
			this.buttonMainWindowSaveMessageInCaseFolder.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
			this.buttonMainWindowSaveMessageInCaseFolder.Enabled = false;
			this.buttonMainWindowSaveMessageInCaseFolder.Image = ((System.Drawing.Image)(resources.GetObject("buttonMainWindowSaveMessageInCaseFolder.Image")));
			this.buttonMainWindowSaveMessageInCaseFolder.Label = "Opslaan in dossiermap";
			this.buttonMainWindowSaveMessageInCaseFolder.Name = "buttonMainWindowSaveMessageInCaseFolder";
			this.buttonMainWindowSaveMessageInCaseFolder.ScreenTip = "Opslaan in dossiermap";
			this.buttonMainWindowSaveMessageInCaseFolder.ShowImage = true;
			this.buttonMainWindowSaveMessageInCaseFolder.SuperTip = "Slaat de geselecteerde(n) e-mail(s) op in de dossiermap zoals ingesteld in Ixmemex. Deze knop werkt alleen indien u de module Documentenbeheer gebruikt.";
			this.buttonMainWindowSaveMessageInCaseFolder.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.OnSaveInIxmemexClick);
			// 
			// buttonMainWindowStartStopwatch
			// 
			this.buttonMainWindowStartStopwatch.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
			this.buttonMainWindowStartStopwatch.Image = ((System.Drawing.Image)(resources.GetObject("buttonMainWindowStartStopwatch.Image")));
			this.buttonMainWindowStartStopwatch.Label = "Start Stopwatch ";
			this.buttonMainWindowStartStopwatch.Name = "buttonMainWindowStartStopwatch";
			this.buttonMainWindowStartStopwatch.ScreenTip = "Start Ixmemex Stopwatch";
			this.buttonMainWindowStartStopwatch.ShowImage = true;
			this.buttonMainWindowStartStopwatch.SuperTip = "Start de Ixmemex Stopwatch. Deze knop werkt alleen als u een standaard medewerker heeft ingesteld in Ixmemex, instellingenscherm Kantoor > Medewerkers.";
			this.buttonMainWindowStartStopwatch.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.OnStartStopwatchClick);
			// 
			// ExplorerRibbon
			// 
			this.Name = "ExplorerRibbon";
			this.RibbonType = "Microsoft.Outlook.Explorer";
			this.Tabs.Add(this.tabMain);
			this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.IxmemexRibbon_Load);
			this.tabMain.ResumeLayout(false);
			this.tabMain.PerformLayout();
			this.groupIxmemex.ResumeLayout(false);
			this.groupIxmemex.PerformLayout();
			this.ResumeLayout(false);
		}

		internal Microsoft.Office.Tools.Ribbon.RibbonTab tabMain;
		internal Microsoft.Office.Tools.Ribbon.RibbonGroup groupIxmemex;
		internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonMainWindowSaveMessageInCaseFolder;
		internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonMainWindowStartStopwatch;
	}
}
