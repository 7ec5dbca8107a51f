/*
 * Builds the dialog panel where the user picks one or more cases and ticks which mail items and
 * attachments to save into those cases' document folders. The constructor fills a two-column table
 * from top to bottom: a case section first, then one row per mail item, each followed by rows for
 * that mail's attachments, with a SaveAsControl in every such row. A case can come from a
 * check-box list of cases matched to the mails' addresses, from a searchable text box, or from
 * both. Every change to the case choice runs RefreshSaveAsControls, which gives all SaveAsControls
 * the selected cases and the subfolders those cases share. ValidateUserInput checks the choices,
 * and SaveMailItemsAndAttachments lets each ticked control save its own item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.GUI;
using Norlania.Library;
using Norlania.Library.DataTypes;
using Microsoft.Office.Interop.Outlook;
using Ixmemex.GUI;
using Ixmemex.GUI.Forms;
using SolneTec;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.Modules.Documents;
using Convert = System.Convert;
using TableLayoutPanel = System.Windows.Forms.TableLayoutPanel;

namespace IxmemexOutlookAddIn.SaveEmailGui
{
    /// <summary>
    /// The chosen cases are held in two places: the items ticked in _relatedCasesCheckBoxes, and
    /// _textCase, whose Tag holds the id of the picked case.
    /// </summary>
    class SaveEmailPanel : IxmemexControl, IValidateUserInput
    {
        private List<MailItem> _mailItems;
        private TableLayoutPanel _layoutPanel;
        private FlatTextBox _textCase;
        /// <summary>
        /// Created only in the text-box layout and null in the list layout; CreateCaseFilter checks
        /// for null.
        /// </summary>
        private CheckBox _checkShowArchivedCases;
        /// <summary>
        /// Search helper bound to _textCase. SetSearchCaseList disposes the old one and builds a
        /// new one each time the archived filter changes.
        /// </summary>
        private CoupleData _searchCase;
        /// <summary>
        /// Created only in the check-box-list layout and null otherwise; GetSelectedCases allows
        /// for that.
        /// </summary>
        private CheckBoxList _relatedCasesCheckBoxes;
        private LinkLabel _showArchivedCases;
        /// <summary>
        /// Cases found for the mail items, possibly narrowed to the default employee. The layout
        /// choice and both the active and archived lists come from it.
        /// </summary>
        private IEnumerable<Case> _relatedCases;
        private string _defaultEmailFolder;
        private string _defaultAttachmentsFolder;

        public SaveEmailPanel(List<MailItem> mailItems)
        {
            _mailItems = mailItems;
            _defaultEmailFolder = Configuration.Instance.GetSettingAsString("SubfolderEmailFolder");
            // When its own setting is absent, the attachments subfolder falls back to the e-mail
            // subfolder.
            _defaultAttachmentsFolder = Configuration.Instance.GetSettingAsString("SubfolderAttachmentsFolder", _defaultEmailFolder);
            // Both folders must be read first, because the save-as controls built here take them
            // as their default subfolders.
            InitializeControls();
        }

        public SuccessAndErrorCounter SaveMailItemsAndAttachments()
        {
            using (new WaitCursor())
            {
                // A single counter is shared by all ticked controls, each adding its own outcome,
                // so the caller can show one combined result.
                SuccessAndErrorCounter successAndErrorCounter = new SuccessAndErrorCounter();
                foreach (SaveAsControl control in GetCheckedSaveAsControls())
                {
                    control.SaveToFile(successAndErrorCounter);
                }
                return successAndErrorCounter;
            }
        }

        private IEnumerable<SaveAsControl> GetAllSaveAsControls()
        {
            return _layoutPanel.Controls.OfType<SaveAsControl>();
        }

        private IEnumerable<SaveAsControl> GetCheckedSaveAsControls()
        {
            return GetAllSaveAsControls().Where(c => c.IsChecked);
        }

        public DataValidation ValidateUserInput()
        {
            using (new WaitCursor())
            {
                DataValidation validation = new DataValidation();
                var relatedCases = GetSelectedCases();
                // The first stage checks the case choice. No case at all gives DataMissing. A case
                // with no folder set, or whose folder doesn't exist, gives one warning per case.
                if (!relatedCases.Any())
                {
                    validation.AddMessage("U heeft nog geen dossier geselecteerd.", DataValidationEnumeration.DataMissing);
                }
                else
                {
                    foreach (var relatedCase in relatedCases)
                    {
                        if (string.IsNullOrEmpty(relatedCase.DocumentsFolder))
                        {
                            validation.AddMessage("Er is geen dossiermap ingesteld voor dossier '" + relatedCase.NameAndNumber + "'.",
                                                  DataValidationEnumeration.DataWarning);
                        }
                        else if (!FolderManagement.FolderExists(relatedCase.DocumentsFolder))
                        {
                            validation.AddMessage("De dossiermap '" + relatedCase.DocumentsFolder + "' bestaat niet.", DataValidationEnumeration.DataWarning);
                        }
                    }
                }
                if (!GetCheckedSaveAsControls().Any())
                {
                    validation.AddMessage("U heeft geen e-mail of bijlage aangevinkt om op te slaan.", DataValidationEnumeration.DataWarning);
                }
                // Any first-stage message, warnings included, returns here. The per-item checks
                // below therefore run only once cases are chosen and at least one item is ticked.
                if (validation.MessageCount > 0)
                {
                    return validation;
                }
                foreach (SaveAsControl control in GetCheckedSaveAsControls())
                {
                    try
                    {
                        // Each ticked control checks itself. A thrown exception becomes a warning
                        // carrying its message, so one failing item doesn't stop the others from
                        // being checked.
                        if (!control.ValidateUserInput(out var outMessage))
                        {
                            validation.AddMessage(outMessage, DataValidationEnumeration.DataWarning);
                        }
                    }
                    catch (System.Exception e)
                    {
                        validation.AddMessage(e.Message, DataValidationEnumeration.DataWarning);
                    }
                }
                return validation;
            }
        }

        /// <summary>
        /// Combines the cases ticked in the list with the case picked in the text box. The same
        /// case appears twice if it is chosen both ways. Returns an empty list when nothing is
        /// chosen.
        /// </summary>
        public List<Case> GetSelectedCases()
        {
            var cases = new List<Case>();
            if (_relatedCasesCheckBoxes != null)
            {
                cases.AddRange(_relatedCasesCheckBoxes.CheckedItems.Cast<Case>());
            }
            if (_textCase != null)
            {
                if (!GuidTools.IsNullOrEmpty(_textCase.Tag))
                {
                    Guid caseId = GuidTools.ObjectToGuid(_textCase.Tag);
                    // Only the id is known from the Tag, so a Case is built from that id.
                    cases.Add(new Case(caseId));
                }
            }
            return cases;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs on load instead of in the constructor because the search helper is given
            // ParentForm, and the panel is only placed inside a form after construction.
            SetSearchCaseList();
        }

        private void InitializeControls()
        {
            using (new WaitCursor())
            {
                VerticalScroll.Visible = true;
                InitializeLayoutPanel();
                InitializeSelectCaseControls();
                InitializeEmailsAndAttachmentsControls();
                // Height is set once all rows exist; later size changes of the rows run this
                // again.
                LayoutTools.SetHeightBasedOnChildren(_layoutPanel);
            }
        }

        /// <summary>
        /// A heading and the check-all/none links come first. Each mail row is then followed
        /// directly by its attachment rows, which use the mail's received time as their file-name
        /// prefix.
        /// </summary>
        private void InitializeEmailsAndAttachmentsControls()
        {
            AddBoldLabel("E-mails en bijlagen");
            AddCheckAllAndNoneLabelLinks();
            foreach (MailItem mailItem in _mailItems)
            {
                InitializeSaveMessageControls(mailItem);
                foreach (Attachment attachment in mailItem.Attachments)
                {
                    InitializeSaveAttachmentControls(attachment, mailItem.ReceivedTime);
                }
            }
        }

        /// <summary>
        /// Column 0 is a fixed _x50 wide and holds the icons; bold headings span both columns.
        /// Column 1 sizes to its content. Every Add and Initialize method below appends a row by
        /// reading RowCount as the new row index and then increasing it, so rows appear in call
        /// order.
        /// </summary>
        private void InitializeLayoutPanel()
        {
            _layoutPanel = new System.Windows.Forms.TableLayoutPanel();
            _layoutPanel.Top = _y5;
            _layoutPanel.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.AddRows;
            _layoutPanel.ColumnCount = 2;
            _layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle()
            {
                SizeType = System.Windows.Forms.SizeType.Absolute,
                Width = _x50
            });

            _layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle()
            {
                SizeType = System.Windows.Forms.SizeType.AutoSize
            });
            _layoutPanel.Width = _x600 + _x5;
            Controls.Add(_layoutPanel);
        }

        private void InitializeSelectCaseControls()
        {
            AddBoldLabel("Dossier");
            _relatedCases = GetRelatedCases();
            var relatedCasesCount = _relatedCases.Count();
            var relatedCasesNotArchivedCount = _relatedCases.Count(c => !c.IsArchived);

            // Examples: zero cases, or a single case, go to the text box, and a single case is
            // preselected. Five cases with four active get the list. Fifteen cases with twelve
            // active fall back to the text box with a "more than 10" note. In the list layout the
            // text box is still added for picking one more case.
            if (relatedCasesCount <= 1 || relatedCasesNotArchivedCount > 10)
            {
                if (relatedCasesCount == 0)
                {
                    AddLabel("Geen dossier gevonden. Kies een dossier:");
                }
                // This tests the total count, while the branch condition above used the active
                // count.
                if (relatedCasesCount > 10)
                {
                    AddLabel($"Meer dan {10} dossiers gevonden. Kies een dossier:");
                }
                AddCaseTextBox();
                AddSearchInArchivedCasesCheckBox();
                // When the single case is archived, preselecting it ticks the archived check box,
                // so the search list also covers archived cases.
                IfExactlyOneRelatedCaseSelectThisCase(_relatedCases);
            }
            else
            {
                AddRelatedCasesCheckBoxList();
                AddShowRelatedArchivedCases();
                AddLabel("Ander dossier:");
                AddCaseTextBox();
            }
        }

        /// <summary>
        /// Only active cases are listed at first, sorted by name and number;
        /// OnShowArchivedCasesClick adds the archived ones on request. Ticking or unticking any
        /// item refreshes the save-as controls.
        /// </summary>
        private void AddRelatedCasesCheckBoxList()
        {
            int rowNo = _layoutPanel.RowCount;
            _layoutPanel.RowCount++;
            _layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            _relatedCasesCheckBoxes = new CheckBoxList()
            {
                Width = _x500,
                AutoHeight = true
            };
            _layoutPanel.Controls.Add(_relatedCasesCheckBoxes, 1, rowNo);
            foreach (Case aCase in _relatedCases.Where(c => !c.IsArchived).OrderBy(c => c.NameAndNumber))
            {
                _relatedCasesCheckBoxes.Add(aCase.NameAndNumber, aCase);
            }
            _relatedCasesCheckBoxes.ItemCheckedChanged += OnRelatedCasesCheckBoxesCheckedChanged;
        }

        private void AddShowRelatedArchivedCases()
        {
            int relatedArchivedCasesCount = _relatedCases.Count(c => c.IsArchived);
            // No row is added when no related case is archived.
            if (relatedArchivedCasesCount == 0)
            {
                return;
            }
            int rowNo = _layoutPanel.RowCount;
            _layoutPanel.RowCount++;
            _layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize, _lineHeight));
            string linkText1 = Internationalization.I.P("Eén gearchiveerd dossier gevonden.", "{0} gearchiveerde dossiers gevonden.", relatedArchivedCasesCount);
            string linkText2 = Internationalization.I.P("Toon gearchiveerd dossier.", "Toon gearchiveerde dossiers.", relatedArchivedCasesCount);
            // Only the second sentence is the link. It starts one character past the first text to
            // skip the joining space: a 34-character first text gives a link that starts at 35 and
            // runs the length of the second text.
            int linkStart = linkText1.Length + 1;
            int linkLength = linkText2.Length;
            _showArchivedCases = new LinkLabel
            {
                Height = _y20,
                Width = _x500,
                Text = StringTools.JoinSkipEmpty(" ", linkText1, linkText2),
                LinkArea = new System.Windows.Forms.LinkArea(linkStart, linkLength),
                Margin = new Padding(0, 0, 0, _y10)
            };
            _showArchivedCases.LinkClicked += OnShowArchivedCasesClick;
            _layoutPanel.Controls.Add(_showArchivedCases, 1, rowNo);
        }

        private void OnShowArchivedCasesClick(object sender, EventArgs e)
        {
            // Archived cases are appended below the active ones. Hiding the link afterwards stops
            // them from being added a second time.
            var casesToShow = _relatedCases.Where(c => c.IsArchived).OrderBy(c => c.NameAndNumber);
            foreach (var aCase in casesToShow)
            {
                _relatedCasesCheckBoxes.Add(aCase.NameAndNumber, aCase);
            }
            LayoutTools.SetHeightBasedOnChildren(_layoutPanel);
            _showArchivedCases.Visible = false;
        }

        private void OnRelatedCasesCheckBoxesCheckedChanged(object sender, EventArgs e)
        {
            RefreshSaveAsControls();
        }

        private IEnumerable<Case> GetRelatedCases()
        {
            var allCasesByMailAddress = Logic.GetAllCasesByEmailAddress(_mailItems);
            int collaboration = Configuration.Instance.GetSettingAsInteger("Collaboration", 2);
            Guid defaultEmployeeGuid = new Guid(Configuration.Instance.GetSettingAsString("DefEmployee", Guid.Empty.ToString()));
            // Same rule as in CreateCaseFilter: when Collaboration is 1 (the default is 2) and a
            // default employee is set, only that employee's cases count. The two places must stay
            // in step.
            if ((collaboration == 1) && !GuidTools.IsNullOrEmpty(defaultEmployeeGuid))
            {
                allCasesByMailAddress = allCasesByMailAddress.Where(c => c.EmployeeId == defaultEmployeeGuid);
            }

            return allCasesByMailAddress;
        }

        private void IfExactlyOneRelatedCaseSelectThisCase(IEnumerable<Case> relatedCases)
        {
            if (relatedCases.Count() == 1)
            {
                Case aCase = relatedCases.First();
                // Fills the text box as though the user had picked the case; GetSelectedCases
                // reads the id from Tag.
                _textCase.Text = aCase.NameAndNumber;
                _textCase.Tag = aCase.Id;
                _checkShowArchivedCases.Checked = aCase.IsArchived;
                RefreshSaveAsControls();
            }
        }

        private void AddCaseTextBox()
        {
            int rowNo = _layoutPanel.RowCount;
            _layoutPanel.RowCount++;
            _layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            _textCase = new FlatTextBox { Width = _x500 };
            // The search behaviour of the box is attached later by SetSearchCaseList; this handler
            // only deals with Enter.
            _textCase.KeyDown += OnTextCaseKeyDown;
            _layoutPanel.Controls.Add(_textCase, 1, rowNo);
        }

        private void AddLabel(string text)
        {
            Label label = new Label
            {
                AutoSize = false,
                Text = text,
                Height = _y20,
                Width = _x500,
                Margin = new Padding(0)
            };
            int rowNo = _layoutPanel.RowCount;
            _layoutPanel.RowCount++;
            // The absolute row height is the label height plus its vertical margin, so the row
            // matches the fixed-size label.
            _layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, label.Height + label.Margin.Vertical));
            _layoutPanel.Controls.Add(label, 1, rowNo);
        }

        private void AddBoldLabel(string text)
        {
            Label label = new Label
            {
                AutoSize = false,
                Text = text,
                Font = IxmemexFonts.BoldFont,
                Height = _y20,
                Width = _x500,
                Margin = new Padding(_x10, _y10, 0, _y5)
            };
            int rowNo = _layoutPanel.RowCount;
            _layoutPanel.RowCount++;
            _layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, label.Height + label.Margin.Vertical));
            // Headings start in column 0 and span all columns, while every other row sits in
            // column 1.
            _layoutPanel.Controls.Add(label, 0, rowNo);
            _layoutPanel.SetColumnSpan(label, _layoutPanel.ColumnCount);
        }

        private void AddCheckAllAndNoneLabelLinks()
        {
            FlowLayoutPanel flowLayoutPanel = new FlowLayoutPanel
            {
                FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight,
                Dock = System.Windows.Forms.DockStyle.Fill,
                Margin = new Padding(0),
                Padding = new Padding(0)
            };
            LinkLabel checkAllLinkLabel = new LinkLabel
            {
                Height = _y20,
                Width = _x100,
                Text = "alles aanvinken",
                Margin = new Padding(0)
            };
            checkAllLinkLabel.Click += OnLinkCheckAllClick;
            LinkLabel checkNoneLinkLabel = new LinkLabel
            {
                Height = _y20,
                Width = _x100,
                Text = "alles uitvinken",
                Margin = new Padding(0)
            };
            checkNoneLinkLabel.Click += OnLinkCheckNoneClick;
            flowLayoutPanel.Controls.Add(checkAllLinkLabel);
            flowLayoutPanel.Controls.Add(checkNoneLinkLabel);
            int rowNo = _layoutPanel.RowCount;
            _layoutPanel.RowCount++;
            _layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, _lineHeight));
            _layoutPanel.Controls.Add(flowLayoutPanel, 1, rowNo);
        }

        private void OnLinkCheckNoneClick(object sender, EventArgs e)
        {
            // Each link only changes the controls that are in the other state.
            foreach (SaveAsControl saveAsControl in GetCheckedSaveAsControls())
            {
                saveAsControl.IsChecked = false;
            }
        }

        private void OnLinkCheckAllClick(object sender, EventArgs e)
        {
            var unchecekedSaveAsControls = GetAllSaveAsControls().Where(c => !c.IsChecked);
            foreach (SaveAsControl saveAsControl in unchecekedSaveAsControls)
            {
                saveAsControl.IsChecked = true;
            }
        }

        //   "When the key is pressed using the Enter keyboard button, the form acts as if you pressed the OK button"
        //  https://docs.microsoft.com/netframework/winforms/controls/how-to-process-dialog-box-keystrokes-for-a-windows-forms-textbox-control?view=netframework-4.8
        private void OnTextCaseKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Moves focus to the next tab-stop control after the box: forward, searching
                // nested controls, without wrapping around.
                SelectNextControl(_textCase, true, true, true, false);
            }
        }

        private void AddSearchInArchivedCasesCheckBox()
        {
            int rowNo = _layoutPanel.RowCount;
            _layoutPanel.RowCount++;
            _layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, _lineHeight));
            _checkShowArchivedCases = GuiMethods.CreateCheckBox("zoek ook in gearchiveerde dossiers", 0, 0, _x300);
            _layoutPanel.Controls.Add(_checkShowArchivedCases, 1, rowNo);
            // Ticking or unticking the box rebuilds the search list with or without archived
            // cases.
            _checkShowArchivedCases.CheckedChanged += OnCheckShowArchivedCasesCheckedChanged;
        }

        private void OnCheckShowArchivedCasesCheckedChanged(object sender, EventArgs e)
        {
            SetSearchCaseList();
        }

        private void InitializeSaveMessageControls(MailItem mailItem)
        {
            int rowNo = _layoutPanel.RowCount;
            _layoutPanel.RowCount++;
            _layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            AddIconToLayoutPanel(RemixIcons.Mail, 0, rowNo);
            string subject = mailItem.Subject;
            if (string.IsNullOrWhiteSpace(subject))
            {
                // A blank subject gets a generic check-box title; PrepareFileName has its own
                // fallback for the file name.
                subject = "opslaan als .msg-bestand";
            }
            // Mail rows start ticked and use the e-mail subfolder by default; ItemToSave is the
            // MailItem the control saves.
            SaveAsControl saveMessage = new SaveAsControl
            {
                Width = _x500,
                CheckBoxTitle = subject,
                FileName = PrepareFileName(mailItem),
                IsChecked = true,
                DefaultSubFolder = _defaultEmailFolder,
                ItemToSave = mailItem
            };
            _layoutPanel.Controls.Add(saveMessage, 1, rowNo);
            // Any size change of a row runs the panel height calculation again.
            saveMessage.SizeChanged += OnChildControlSizeChanged;
        }

        private void AddIconToLayoutPanel(SvgIcon icon, int col, int row)
        {
            System.Windows.Forms.PictureBox pictureBox = new System.Windows.Forms.PictureBox
            {
                Image = icon.GetImage(1.8f, Color.DarkGray),
                Margin = new Padding(_x20, _y5, 0, 0),
                Height = DpiAwareY(30),
                Width = DpiAwareX(30),
            };

            _layoutPanel.Controls.Add(pictureBox, col, row);
        }

        private void InitializeSaveAttachmentControls(Attachment attachment, DateTime timeStamp)
        {
            int rowNo = _layoutPanel.RowCount;
            _layoutPanel.RowCount++;
            _layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            AddIconToLayoutPanel(RemixIcons.Attachment, 0, rowNo);
            string fileName = PathTools.ReplaceInvalidFileNameChars($"{timeStamp:yyyy-MM-dd HH\\umm} {attachment.FileName}");
            SaveAsControl attachmentName = new SaveAsControl
            {
                Width = _x500,
                CheckBoxTitle = attachment.DisplayName,
                FileName = fileName,
                IsChecked = true,
                DefaultSubFolder = _defaultAttachmentsFolder,
                ItemToSave = attachment
            };
            _layoutPanel.Controls.Add(attachmentName, 1, rowNo);
            attachmentName.SizeChanged += OnChildControlSizeChanged;
        }

        private void OnChildControlSizeChanged(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                LayoutTools.SetHeightBasedOnChildren(_layoutPanel);
            }
        }

        private string PrepareFileName(MailItem mailItem)
        {
            // A null mail gives an empty name.
            if (mailItem == null)
            {
                return string.Empty;
            }
            string newFileName = mailItem.ReceivedTime.ToString("yyyy-MM-dd HH\\umm");
            newFileName += " ";
            if (string.IsNullOrEmpty(mailItem.Subject))
            {
                // Without a subject, the name is built from the sender name and the To line.
                newFileName += "E-mail van " + mailItem.SenderName + " aan " + mailItem.To;
            }
            else
            {
                newFileName += mailItem.Subject;
            }
            // Invalid characters are replaced before ".msg" is appended, so the extension stays
            // intact. For example, subject "Offerte" received at 14:05 ends in " 14u05
            // Offerte.msg".
            newFileName = PathTools.ReplaceInvalidFileNameChars(newFileName);
            newFileName += ".msg";
            return newFileName;
        }

        private void SetSearchCaseList()
        {
            using (new WaitCursor())
            {
                // Any earlier helper is disposed before a new one is built over the freshly
                // filtered case list, so only one helper is bound to the text box.
                ClearSearchCase();
                CaseList caseList = new CaseList();
                caseList.ReadList(CreateCaseFilter());
                _searchCase = new CoupleData(caseList)
                {
                    InputBox = _textCase,
                    InputForm = ParentForm,
                    WindowOwner = ParentForm
                };
                _searchCase.SelectionChanged += OnSearchCaseSelectionChanged;
                // When the box already holds a case id, the id is handed to the new helper and the
                // controls are refreshed. This keeps an earlier choice across a change of filter.
                if (!GuidTools.IsNullOrEmpty(_textCase.Tag))
                {
                    Guid caseId = GuidTools.ObjectToGuid(_textCase.Tag);
                    _searchCase.SetId(caseId);
                    RefreshSaveAsControls();
                }
            }
        }

        private void OnSearchCaseSelectionChanged(object sender, EventArgs e)
        {
            RefreshSaveAsControls();
        }

        /// <summary>
        /// Lists the subfolders common to all selected cases, each written as SubFolder\Name with
        /// empty parts skipped: "A" and "B" give "A\B", while "" and "B" give "B". If any selected
        /// case's folder is missing, the result is empty and the empty-string entry below is not
        /// added either.
        /// </summary>
        private IEnumerable<string> GetAvailableSubFolders()
        {
            Dictionary<Guid, IEnumerable<string>> dictionaryOfSubFolderStringsPerCase = new Dictionary<Guid, IEnumerable<string>>();
            using (new WaitCursor())
            {
                foreach (Case aSelectedCase in GetSelectedCases())
                {
                    if (!FolderManagement.FolderExists(aSelectedCase.DocumentsFolder))
                    {
                        return Enumerable.Empty<string>();
                    }
                    var subFoldersOfThisCase = FolderManagement.GetFolders(aSelectedCase.DocumentsFolder, true).Select(f => StringTools.JoinSkipEmpty("\\", f.SubFolder, f.Name));
                    // Keyed by case id, so a case selected twice counts only once in the
                    // intersection.
                    dictionaryOfSubFolderStringsPerCase[aSelectedCase.Id] = subFoldersOfThisCase;
                }
                var intersectionOfTheFolderLists = CollectionTools<string>.Intersect(dictionaryOfSubFolderStringsPerCase.Values.ToArray());
                // An empty string is added before sorting, so it comes first in the list.
                intersectionOfTheFolderLists.Add("");
                intersectionOfTheFolderLists.Sort();
                return intersectionOfTheFolderLists;
            }
        }

        private void RefreshSaveAsControls()
        {
            // Every control gets the same selection and subfolder list. This runs on each change
            // of the case choice: list ticks, a search selection, or preselection.
            var selectedCases = GetSelectedCases();
            var availableSubFolders = GetAvailableSubFolders();
            var saveAsControls = GetAllSaveAsControls();
            foreach (SaveAsControl saveAsControl in saveAsControls)
            {
                saveAsControl.Cases = selectedCases;
                saveAsControl.AvailableSubFolders = availableSubFolders;
            }
        }

        private void ClearSearchCase()
        {
            if (_searchCase == null)
            {
                return;
            }
            // The field is set to null after disposal, so a second call does nothing.
            _searchCase.Dispose();
            _searchCase = null;
        }

        private CaseFilter CreateCaseFilter()
        {
            CaseFilter caseFilter = new CaseFilter();
            int collaboration = Configuration.Instance.GetSettingAsInteger("Collaboration", 2);
            Guid defaultEmployeeGuid = new Guid(Configuration.Instance.GetSettingAsString("DefEmployee", Guid.Empty.ToString()));
            if ((collaboration == 1) && !GuidTools.IsNullOrEmpty(defaultEmployeeGuid))
            {
                caseFilter.EmployeeId = defaultEmployeeGuid;
            }
            // When the archived check box exists and is unticked, archived cases are excluded. In
            // the list layout the check box is null and NotArchived is left unset.
            if (_checkShowArchivedCases != null && !_checkShowArchivedCases.Checked)
            {
                caseFilter.NotArchived = true;
            }
            return caseFilter;
        }
    }
}
