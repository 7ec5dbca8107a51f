using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Norlania.GUI;
using SolneTec.BusinessLayer.Entities;
using SolneTec.Modules.Documents;

namespace IxmemexOutlookAddIn.SaveEmailGui
{
    /// <summary>
    /// One row of the save dialog: a check box with the mail's subject or the attachment's name,
    /// the file name to save under, and the subfolder of the case folder to save into. The mail is
    /// saved as .msg, an attachment as its own file, once into each chosen case's folder.
    /// </summary>
    class SaveAsControl : IxmemexControl
    {
        private readonly CheckBox _checkBox;
        private readonly TextBox _textFileName;
        private readonly ComboBox _comboSubFolder;
        private List<Case> _cases = new List<Case>();

        public SaveAsControl()
        {
            _checkBox = new CheckBox { AutoSize = false, Left = 0, Top = 0, Height = _y20 };
            _checkBox.CheckedChanged += (sender, e) => _textFileName.Enabled = _comboSubFolder.Enabled = _checkBox.Checked;
            _textFileName = new TextBox { Left = _x20, Top = _y25 };
            _comboSubFolder = new ComboBox { Top = _y25, DropDownStyle = ComboBoxStyle.DropDown };
            Controls.Add(_checkBox);
            Controls.Add(_textFileName);
            Controls.Add(_comboSubFolder);
            Height = _y25 + _y25 + _y5;
        }

        public string CheckBoxTitle
        {
            get { return _checkBox.Text; }
            set { _checkBox.Text = value; }
        }

        public string FileName
        {
            get { return _textFileName.Text.Trim(); }
            set { _textFileName.Text = value; }
        }

        public string DefaultSubFolder
        {
            get { return _comboSubFolder.Text; }
            set { _comboSubFolder.Text = value ?? ""; }
        }

        public bool IsChecked
        {
            get { return _checkBox.Checked; }
            set { _checkBox.Checked = value; }
        }

        /// <summary>
        /// The MailItem or Attachment this row saves.
        /// </summary>
        public object ItemToSave { get; set; }

        public List<Case> Cases
        {
            set { _cases = value ?? new List<Case>(); }
        }

        /// <summary>
        /// The subfolders to choose from; the subfolder typed or chosen so far is kept.
        /// </summary>
        public IEnumerable<string> AvailableSubFolders
        {
            set
            {
                string subFolder = _comboSubFolder.Text;
                _comboSubFolder.Items.Clear();
                _comboSubFolder.Items.AddRange(value.Cast<object>().ToArray());
                _comboSubFolder.Text = subFolder;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            _checkBox.Width = Width;
            _textFileName.Width = (Width - _x20) * 3 / 5 - _x5;
            _comboSubFolder.Left = _textFileName.Right + _x5;
            _comboSubFolder.Width = Width - _comboSubFolder.Left;
        }

        /// <summary>
        /// A name is needed and must be a valid file name; a file of that name already in a case's
        /// subfolder is reported, because saving overwrites it.
        /// </summary>
        public bool ValidateUserInput(out string message)
        {
            if (string.IsNullOrEmpty(FileName) || FileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || FileName.Contains("\\"))
            {
                message = "Geef een geldige bestandsnaam op voor '" + CheckBoxTitle + "'.";
                return false;
            }
            foreach (Case aCase in _cases.Where(c => !FolderManagement.PathIsNullOrEmpty(c.DocumentsFolder)))
            {
                string path = FolderManagement.CombinePaths(aCase.DocumentsFolder, DefaultSubFolder, FileName);
                if (FolderManagement.FileExists(path))
                {
                    message = "Het bestand '" + path + "' bestaat al en wordt overschreven.";
                    return false;
                }
            }
            message = null;
            return true;
        }

        /// <summary>
        /// Writes the item into &lt;case folder&gt;\&lt;subfolder&gt; of each case, making the
        /// subfolder where it is missing, and counts each file saved or failed.
        /// </summary>
        public void SaveToFile(SuccessAndErrorCounter counter)
        {
            foreach (Case aCase in _cases)
            {
                if (FolderManagement.PathIsNullOrEmpty(aCase.DocumentsFolder))
                {
                    counter.AddError("'" + FileName + "': er is geen dossiermap ingesteld voor dossier '" + aCase.NameAndNumber + "'.");
                    continue;
                }
                string tempFile = Path.GetTempFileName();
                try
                {
                    string folder = FolderManagement.CombinePaths(aCase.DocumentsFolder, DefaultSubFolder);
                    if (!FolderManagement.FolderExists(folder) && !FolderManagement.CreateFolder(folder))
                    {
                        throw new IOException("Kan map '" + folder + "' niet maken.");
                    }
                    if (ItemToSave is MailItem mailItem)
                    {
                        mailItem.SaveAs(tempFile, OlSaveAsType.olMSG);
                    }
                    else
                    {
                        ((Attachment)ItemToSave).SaveAsFile(tempFile);
                    }
                    using (Stream stream = File.OpenRead(tempFile))
                    {
                        FolderManagement.CreateFile(FolderManagement.CombinePaths(folder, FileName), stream);
                    }
                    counter.AddSuccess();
                }
                catch (System.Exception e)
                {
                    counter.AddError("'" + FileName + "': " + e.Message);
                }
                finally
                {
                    File.Delete(tempFile);
                }
            }
        }
    }
}
