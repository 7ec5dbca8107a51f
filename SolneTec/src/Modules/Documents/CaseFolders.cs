/*
 * Keeps a case's documents folder on disk in step with the case. GenerateCaseFolderName builds the
 * target path from the configured base or archive folder plus a per-case template. Creating,
 * renaming and the archive move all call it, so they agree on where the folder belongs.
 * RenameCaseFolder only updates DocumentsFolder, and the caller must save, while the archive move
 * saves the case itself. ShouldCaseFolderBeRenamed asks the user first, and RenameCaseFolder does
 * the work. Two other helpers check a root folder meant to hold subfolders and find bracketed
 * category codes in folder names.
 */
using Norlania.GUI;
using Norlania.Library;
using Norlania.Library.DataTypes;
using Internationalization;
using Ookii.Dialogs.WinForms;
using System;
using System.IO;
using System.Windows.Forms;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.Modules.Documents
{
    public class CaseFolders
    {
        /// <summary>
        /// The phase number that selects the archive folder as the base path. It is compared with
        /// both the current phase and a requested one.
        /// </summary>
        private const int ArchivePhase = 2;
        /// <summary>
        /// Limits that IsValidSubfoldersRoot applies: nesting depth here and total recursive
        /// subfolder count below.
        /// </summary>
        private const int MaxDepthSubfolder = 3;
        private const int MaxSubfolders = 100;

        /// <summary>
        /// The constructor is private, so all callers share this instance. It holds no mutable
        /// state.
        /// </summary>
        public static readonly CaseFolders Instance = new CaseFolders();
        private CaseFolders()
        {
        }

        /// <summary>
        /// A newPhase of -1 means the case's own CasePhase is used. For example, phase 2 with an
        /// archive folder configured starts from that folder. Any other phase, or an empty archive
        /// setting, starts from the base folder. The template is joined to that base, and its
        /// pattern codes are then replaced with values from the case.
        /// </summary>
        public string GenerateCaseFolderName(Case c, int newPhase = -1)
        {
            string bronpad = string.Empty;
            if ((newPhase == -1 ? c.CasePhase : newPhase) == ArchivePhase)
            {
                bronpad = Configuration.Instance.GetSettingAsFolder(Configuration.LETTER_CASE_ARCHIVE_FOLDER, "");
            }

            if (string.IsNullOrEmpty(bronpad))
            {
                bronpad = Configuration.Instance.GetSettingAsFolder(Configuration.LETTER_CASE_BASE_FOLDER, "");
            }

            string pad = Configuration.Instance.GetSettingAsString(Configuration.LETTER_CASE_FOLDER_TEMPLATE);
            // If the template is itself a rooted path, Path.Combine returns the template alone and
            // the base folder is dropped.
            return FolderPatternCodes.ReplacePatternCodes(Path.Combine(bronpad, pad), c);
        }

        /// <summary>
        /// DocumentsFolder is always overwritten with a freshly generated path, even when a folder
        /// already exists there. The case is not saved here. Any failure is logged with the
        /// exception text, and the caller gets only a short message and false.
        /// </summary>
        public bool CreateNewCaseFolder(Case c, out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                // genereer de naam bij het aanmaken van de dossiermap.
                c.DocumentsFolder = GenerateCaseFolderName(c);

                CaseDocuments documenten = CaseDocuments.GetInstance(c);
                if (documenten.CaseFolderExists())
                {
                    return true;
                }

                documenten.CreateCaseFolder();
                return true;
            }
            catch (Exception ex)
            {
                LogLogic.LogError(LogLogic.Component.DocumentManagement, I.T("Probleem bij aanmaken dossiermap voor dossier {0}.", c.NameAndNumber) + Environment.NewLine + ex.Message);
                errorMessage = I.T("Kan dossiermap niet aanmaken.");
                return false;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure sets message. On success message is
        /// null.
        /// </summary>
        public bool IsValidSubfoldersRoot(string subfoldersRoot, out string message)
        {
            if (string.IsNullOrWhiteSpace(subfoldersRoot))
            {
                message = "Er is geen basismap opgegeven.";
                return false;
            }

            // Three characters or fewer rejects a bare drive root such as "C:\".
            if (subfoldersRoot.Length <= 3)
            {
                message = "De opgegeven mapnaam '" + subfoldersRoot + "' is te kort. De basismap moet een map zijn. Niet een schijf.";
                return false;
            }

            if (!FolderManagement.FolderExists(subfoldersRoot))
            {
                message = "De basismap '" + subfoldersRoot + "' bestaat niet.";
                return false;
            }

            try
            {
                // Rejects a root whose subfolders hold any content beyond the threshold, because
                // they are required to be empty.
                if (FolderManagement.IsFolderBiggerThan(subfoldersRoot, 1))
                {
                    message = "De submappen in de basismap '" + subfoldersRoot + "' dienen leeg te zijn.";
                    return false;
                }

                if (FolderManagement.IsMaxFolderDepth(subfoldersRoot, MaxDepthSubfolder))
                {
                    message = String.Format("De submappen in de basismap '{0}' mogen maximaal {1} niveaus bevatten.", subfoldersRoot, MaxDepthSubfolder);
                    return false;
                }

                // The count is recursive, so nested folders count toward the limit of 100 together
                // with top-level ones.
                int subfolderCount = FolderManagement.GetFolders(subfoldersRoot, true).Count;
                if (subfolderCount == 0)
                {
                    message = "De basismap '" + subfoldersRoot + "' bevat geen submappen.";
                    return false;
                }

                if (subfolderCount > MaxSubfolders)
                {
                    message = String.Format("De basismap '{0}' bevat {1} submappen. De basismap mag maximaal {2} submappen bevatten.", subfoldersRoot, subfolderCount, MaxSubfolders);
                    return false;
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                message = "Kan geen toegang krijgen tot de basismap '" + subfoldersRoot + "'.";
                message += Environment.NewLine + ex.Message;
                return false;
            }


            message = null;
            return true;
        }

        /// <summary>
        /// Returns true only when a tracked case field changed, the generated path differs from the
        /// stored one, the old folder still exists, and the user answers Yes.
        /// </summary>
        public bool ShouldCaseFolderBeRenamed(Case c)
        {
            if (!c.IsNameOrNumberOrEmployeeOrCategoryOrCompanyChanged())
            {
                return false;
            }

            string huidigeMapnaam = GenerateCaseFolderName(c);
            if (huidigeMapnaam == c.DocumentsFolder)
            {
                return false;
            }

            if (!FolderManagement.FolderExists(c.DocumentsFolder))
            {
                return false;
            }

            return MessageBox.Show(
                /* Message: */
                    I.T("U heeft zojuist de dossiernaam, het dossiernummer en/of de dossiereigenaar gewijzigd. Wilt u de bijbehorende dossiermap ook hernoemen?") +
                    Environment.NewLine + Environment.NewLine +
                    I.T("van: {0}", c.DocumentsFolder) + Environment.NewLine + Environment.NewLine +
                    I.T("naar: {0}", huidigeMapnaam),

                /* Caption: */
                    I.T("Dossiermap hernoemen?"),

                /* Buttons: */
                    MessageBoxButtons.YesNo,
                /* Icon: */
                    MessageBoxIcon.Question) == DialogResult.Yes;
        }

        // Renames a case folder and modifies the case object accordingly. Does not save the case.
        public bool RenameCaseFolder(Case c)
        {
            // There are three outcomes. If the old folder is missing, nothing changes and the
            // result is true. If the target already exists, the case adopts it and the old folder
            // is left in place. Otherwise the folder is moved.
            string nieuwePad = GenerateCaseFolderName(c);
            string huidigePad = c.DocumentsFolder;

            if (!FolderManagement.FolderExists(huidigePad))
            {
                return true;
            }

            // The path is assigned before the move so that the branch where the target already
            // exists also points the case at the new path.
            c.DocumentsFolder = nieuwePad;

            if (FolderManagement.FolderExists(nieuwePad))
            {
                return true;
            }

            try
            {
                FolderManagement.MoveFolder(huidigePad, nieuwePad);
                return true;
            }
            catch (Exception ex)
            {
                // The old path is restored so the case keeps pointing at the folder that still
                // exists after a failed move.
                c.DocumentsFolder = huidigePad;
                LogLogic.LogError(LogLogic.Component.DocumentManagement, I.T("Kan de mapnaam voor dossier {0} niet wijzigen.", c.NameAndNumber) + Environment.NewLine + ex.Message);
                return false;
            }
        }

        // Returns false if user pressed cancel.
        public bool MoveCaseFolderToOrFromArchiveFolder(Case c, int newPhase)
        {
            if (string.IsNullOrEmpty(c.DocumentsFolder))
            {
                return true;
            }

            // This reads the raw setting string, while GenerateCaseFolderName reads it with
            // GetSettingAsFolder.
            if (string.IsNullOrEmpty(Configuration.Instance.GetSettingAsString(Configuration.LETTER_CASE_ARCHIVE_FOLDER)))
            {
                return true;
            }

            // c.CasePhase must still hold the old phase here, so call this before the phase is
            // updated. For example, 1→2 archives, 2→1 revives, and 1→3 returns early.
            bool naarArchief = newPhase == ArchivePhase;
            bool vanArchief = c.CasePhase == ArchivePhase;
            if (!naarArchief && !vanArchief)
            {
                return true;
            }

            // The target's base folder comes from newPhase. The pattern codes still come from the
            // rest of the case.
            string nieuwePad = GenerateCaseFolderName(c, newPhase);
            string huidigePad = c.DocumentsFolder;

            if (PathTools.PathsAreEqual(nieuwePad, huidigePad))
            {
                return true;
            }

            TaskDialogButton tryagainButton = new TaskDialogButton(I.T("Nogmaals proberen"));
            TaskDialogButton actAnywayButton = new TaskDialogButton(naarArchief ? I.T("Toch archiveren") : I.T("Toch herleven"));
            TaskDialogButton cancelButton = new TaskDialogButton(ButtonType.Cancel) { Text = naarArchief ? I.T("Niet archiveren") : I.T("Niet herleven") };

            // The button starts as the act-anyway button, so a first-try success leaves the loop
            // at once.
            TaskDialogButton button = actAnywayButton;
            OnTopProgressMessage message = new OnTopProgressMessage();
            // If the user picks act anyway after a failure, succeeded stays false. The method then
            // returns true without changing DocumentsFolder, so the phase change can go ahead
            // while the folder stays where it is.
            bool succeeded = false;

            // While not succeeded, and user chooses to try again   
            do
            {
                try
                {
                    message.Show();
                    message.Text = I.T("Bezig met verplaatsen van dossiermap naar {0}", nieuwePad);
                    message.Refresh();
                    FolderManagement.MoveFolder(huidigePad, nieuwePad);
                    succeeded = true;

                    // The button is reset so that a success after an earlier try-again still ends
                    // the loop.
                    button = actAnywayButton;
                    message.Close();
                }
                catch (Exception ex)
                {
                    // The progress message is hidden while the error dialog is open. The next
                    // retry shows it again at the top of the loop.
                    message.Hide();
                    using (TaskDialog verplaatsPadFoutDialog = new TaskDialog())
                    {
                        string sourceName = naarArchief ? I.T("dossiermap") : I.T("archiefmap");
                        string targetName = naarArchief ? I.T("archiefmap") : I.T("dossiermap");
                        string foutBericht = I.T("Kan {0} niet verplaatsen naar de {1}.",
                                                    sourceName,
                                                    targetName) + Environment.NewLine;
                        foutBericht += Environment.NewLine;
                        foutBericht += sourceName.CapitalizeFirstLetter() + ": " + huidigePad + Environment.NewLine;
                        foutBericht += targetName.CapitalizeFirstLetter() + ": " + nieuwePad + Environment.NewLine;
                        foutBericht += Environment.NewLine;
                        foutBericht += I.T("De volgende foutmelding is opgetreden:") + Environment.NewLine;
                        foutBericht += ex.Message;

                        verplaatsPadFoutDialog.Buttons.Add(tryagainButton);
                        verplaatsPadFoutDialog.Buttons.Add(actAnywayButton);
                        verplaatsPadFoutDialog.Buttons.Add(cancelButton);

                        verplaatsPadFoutDialog.WindowTitle = naarArchief ? I.T("Dossier archiveren") : I.T("Dossier herleven");
                        verplaatsPadFoutDialog.Content = foutBericht;

                        // Try again repeats the move, act anyway leaves the loop without moving,
                        // and cancel returns false straight away.
                        button = verplaatsPadFoutDialog.ShowDialog();
                        if (button == cancelButton)
                        {
                            return false;     // Gebruiker wil niet
                        }
                    }
                }
            }
            while (button == tryagainButton);

            // Only a successful move records the new path and saves the case. This method does not
            // change the phase itself.
            if (succeeded)
            {
                c.DocumentsFolder = nieuwePad;
                c.Save();
            }

            return true;
        }

        public bool SubfolderContainsCategoryCode(Folder folder)
        {
            // True when either the relative SubFolder path or the folder Name contains a code.
            return SubfolderContainsCategoryCode(folder.SubFolder) || SubfolderContainsCategoryCode(folder.Name);
        }

        /// <summary>
        /// A single segment counts as a code when it starts with '[' and has a ']', or ends with
        /// ']' and has a '['. So "[AB] Mail" and "Mail [AB]" are true, but "Ma[AB]il" is false.
        /// Multi-segment paths are split on both slash kinds and each segment is checked. For
        /// example, "x/[AB]" is true, and the empty segments in "x//y" return false.
        /// </summary>
        public bool SubfolderContainsCategoryCode(string directoryName)
        {
            if (string.IsNullOrEmpty(directoryName))
            {
                return false;
            }

            string[] directoryNamePaste = directoryName.Split(new char[] { '\\', '/' });
            if (directoryNamePaste.Length == 1)
            {
                bool startsWithBracketAndContainsClosing = directoryName.StartsWith("[") && directoryName.Contains("]");
                bool endsWithClosingBracketAndContainsOpening = directoryName.EndsWith("]") && directoryName.Contains("[");
                return startsWithBracketAndContainsClosing || endsWithClosingBracketAndContainsOpening;
            }

            foreach (string subfolder in directoryNamePaste)
            {
                if (SubfolderContainsCategoryCode(subfolder))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
