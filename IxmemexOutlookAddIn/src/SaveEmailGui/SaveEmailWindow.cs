/*
 * Hosts SaveEmailPanel in a one-panel dialog with an "Opslaan" OK button and a version label in
 * the footer. ShowAndSave shows the dialog modally. Only on OK does it save the ticked items and
 * show the result; then, depending on settings, it opens a new-activity dialog for the chosen
 * case.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Norlania.BusinessLogic;
using Norlania.GUI;
using Microsoft.Office.Interop.Outlook;
using Ixmemex.GUI;
using Ixmemex.GUI.Forms;
using SolneTec.BusinessLayer.Entities;

namespace IxmemexOutlookAddIn.SaveEmailGui
{
    class SaveEmailWindow : OnePanelForm
    {
        public SaveEmailWindow(List<MailItem> mailItems) : base(new SaveEmailPanel(mailItems))
        {
            base.Width = _x600 + _x20 + _x20;
            base.Height = _y600;
            base.Caption = "E-mail opslaan in dossiermap";
            base.CaptionColor = Global.CaseDarkColor;
            base.OkButtonCaption = "Opslaan";
            AddVersionNumberLabelToFoot();
        }

        private SaveEmailPanel SaveEmailPanel => (SaveEmailPanel)_panel;

        public void ShowAndSave()
        {
            if (ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // The counter filled by all the save-as controls reports the combined result in one
            // message.
            SaveEmailPanel.SaveMailItemsAndAttachments().ShowMessage();
            OpenNewActivityDialog();
        }

        private void OpenNewActivityDialog()
        {
            // The newer setting defaults to the older setting's value, which itself defaults to
            // true. Setting the newer one to false skips the dialog.
            bool askEnteringActivity = SolneTec.BusinessLayer.Configuration.Instance.GetSettingAsBoolean("OutlookAddInAskEnteringActivity", true);
            if (!SolneTec.BusinessLayer.Configuration.Instance.GetSettingAsBoolean("OutlookOpenNewActivityDialogAfterSavingEmail", askEnteringActivity))
            {
                return;
            }
            Guid caseId = Guid.Empty;
            List<Case> selectedCases = GetSelectedCases();
            // Only a single selected case is passed on; no case or several cases give Guid.Empty.
            if (selectedCases.Count == 1)
            {
                caseId = selectedCases[0].Id;
            }
            SolneTec.GlobalMethods.StartSaveActivity(caseId, "behandelen e-mail");
        }

        public List<Case> GetSelectedCases()
        {
            return SaveEmailPanel.GetSelectedCases();
        }

        private void AddVersionNumberLabelToFoot()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            string formattedVersion = IsTrunkBuild(version)
                ? version.ToString(4)
                : version.ToString(3);
            Label labelVersion = new Label
            {
                AutoSize = true,
                Text = "Versie " + formattedVersion,
                Top = _panelFoot.Height - _y20,
                Anchor = AnchorStyles.Left | AnchorStyles.Bottom
            };
            _panelFoot.Controls.Add(labelVersion);
        }

        private bool IsTrunkBuild(Version version)
        {
            return version.Minor == 0 || version.Build == 0;
        }
    }
}
