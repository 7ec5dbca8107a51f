namespace IxmemexOutlookAddIn
{
	partial class MailReadRibbon : Microsoft.Office.Tools.Ribbon.RibbonBase
	{
		private System.ComponentModel.IContainer components = null;

		public MailReadRibbon()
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MailReadRibbon));
			this.tabReadMessage = this.Factory.CreateRibbonTab();
			this.groupMailIxmemex = this.Factory.CreateRibbonGroup();
			this.buttonMessageWindowSaveMessageInCaseFolder = this.Factory.CreateRibbonButton();
			this.buttonMessageWindowStartStopwatch = this.Factory.CreateRibbonButton();
			this.tabReadMessage.SuspendLayout();
			this.groupMailIxmemex.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabReadMessage
			// 
			this.tabReadMessage.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
			this.tabReadMessage.ControlId.OfficeId = "TabReadMessage";
			this.tabReadMessage.Groups.Add(this.groupMailIxmemex);
			this.tabReadMessage.Label = "TabReadMessage";
			this.tabReadMessage.Name = "tabReadMessage";
			// 
			// groupMailIxmemex
			// 
			this.groupMailIxmemex.Items.Add(this.buttonMessageWindowSaveMessageInCaseFolder);
			this.groupMailIxmemex.Items.Add(this.buttonMessageWindowStartStopwatch);
			this.groupMailIxmemex.Label = "Ixmemex";
			this.groupMailIxmemex.Name = "groupMailIxmemex";
			// 
			// buttonMessageWindowSaveMessageInCaseFolder
			// 
			this.buttonMessageWindowSaveMessageInCaseFolder.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
			this.buttonMessageWindowSaveMessageInCaseFolder.Image = ((System.Drawing.Image)(resources.GetObject("buttonMessageWindowSaveMessageInCaseFolder.Image")));
			this.buttonMessageWindowSaveMessageInCaseFolder.Label = "Opslaan in dossiermap";
			this.buttonMessageWindowSaveMessageInCaseFolder.Name = "buttonMessageWindowSaveMessageInCaseFolder";
			this.buttonMessageWindowSaveMessageInCaseFolder.ScreenTip = "Opslaan in dossiermap";
			this.buttonMessageWindowSaveMessageInCaseFolder.ShowImage = true;
			this.buttonMessageWindowSaveMessageInCaseFolder.SuperTip = "Slaat deze e-mail op in de dossiermap zoals ingesteld in Ixmemex. Deze knop werkt alleen indien u de module Documentenbeheer gebruikt.";
			this.buttonMessageWindowSaveMessageInCaseFolder.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.OnSaveInIxmemexClick);
			// 
			// buttonMessageWindowStartStopwatch
			// 
			this.buttonMessageWindowStartStopwatch.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
			this.buttonMessageWindowStartStopwatch.Image = ((System.Drawing.Image)(resources.GetObject("buttonMessageWindowStartStopwatch.Image")));
			this.buttonMessageWindowStartStopwatch.Label = "Start Stopwatch ";
			this.buttonMessageWindowStartStopwatch.Name = "buttonMessageWindowStartStopwatch";
			this.buttonMessageWindowStartStopwatch.ScreenTip = "Start Ixmemex Stopwatch";
			this.buttonMessageWindowStartStopwatch.ShowImage = true;
			this.buttonMessageWindowStartStopwatch.SuperTip = "Start de Ixmemex Stopwatch. Deze knop werkt alleen als u een standaard medewerker heeft ingesteld in Ixmemex, instellingenscherm Kantoor > Medewerkers.";
			this.buttonMessageWindowStartStopwatch.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.OnStartStopwatchClick);
			// 
			// MailReadRibbon
			// 
			this.Name = "MailReadRibbon";
			this.RibbonType = "Microsoft.Outlook.Mail.Read";
			this.Tabs.Add(this.tabReadMessage);
			this.tabReadMessage.ResumeLayout(false);
			this.tabReadMessage.PerformLayout();
			this.groupMailIxmemex.ResumeLayout(false);
			this.groupMailIxmemex.PerformLayout();
			this.ResumeLayout(false);
		}

		internal Microsoft.Office.Tools.Ribbon.RibbonGroup groupMailIxmemex;
		internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonMessageWindowSaveMessageInCaseFolder;
		internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonMessageWindowStartStopwatch;
		internal Microsoft.Office.Tools.Ribbon.RibbonTab tabReadMessage;
	}
}
