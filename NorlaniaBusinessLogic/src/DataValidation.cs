/*
 * Collects validation messages together with the highest severity seen, then shows them all in one
 * Windows Forms message box. AddMessage and AddDataValidation only ever raise the severity and
 * append messages, so merging several results keeps the worst level. ShowMessages uses that level
 * to pick the caption and buttons, and returns whether the caller may go on. ValidateMaxLength
 * asks the crud to check field lengths; on failure it adds a DataInvalid message with the byte
 * count measured on the encrypted, encoded value.
 */
namespace Norlania.BusinessLogic
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using Norlania.DataAccess.AbstractClasses;
    using Norlania.DataAccess.Crypto;
    using Norlania.Library.DataTypes;

    public class DataValidation
    {
        /// <summary>
        /// Highest severity added so far. It starts at DataOK and never decreases, because the enum
        /// values are ordered 0 to 3.
        /// </summary>
        private DataValidationEnumeration _severityLevel;
        private List<string> _messages;
        /// <summary>
        /// Whether ShowMessages appends its own closing question for warnings. It is cleared as
        /// soon as any message ends with '?'.
        /// </summary>
        private bool _showDoYouWantToContinueQuestion = true;

        public DataValidation()
        {
            this._severityLevel = DataValidationEnumeration.DataOK;
            this._messages = new List<string>();
        }

        public void AddMessage(string msg, DataValidationEnumeration severityLevel)
        {
            // Example: adding DataWarning, then DataInvalid, then DataWarning leaves DataInvalid,
            // because only a larger enum value replaces the stored one.
            if (severityLevel > this._severityLevel)
            {
                this._severityLevel = severityLevel;
            }
            this._messages.Add(msg);

            // If a message ends with a question mark, we should not add
            // an extra question at the end.
            if (msg.EndsWith("?")) this._showDoYouWantToContinueQuestion = false;
        }

        public void AddDataValidation(DataValidation validation)
        {
            if (validation._severityLevel > this._severityLevel)
            {
                this._severityLevel = validation._severityLevel;
            }
            this._messages.AddRange(validation._messages);
            // AND-combining suppresses the closing question if either side had a message ending in
            // '?'.
            _showDoYouWantToContinueQuestion &= validation._showDoYouWantToContinueQuestion;
        }

        public int MessageCount
        {
            get
            {
                return _messages.Count;
            }
        }
       
        public bool ShowMessages()
        {
            string lMessage = string.Empty;
            string lCaption = string.Empty;
            MessageBoxButtons lButtons = MessageBoxButtons.OK;
            DialogResult _DialogResult;

            switch (_severityLevel)
            {
                // DataOK shows no box and returns true; unknown values do the same through
                // default.
                case DataValidationEnumeration.DataOK: return true;
                case DataValidationEnumeration.DataWarning: lCaption = "Waarschuwing"; break;
                case DataValidationEnumeration.DataInvalid: lCaption = "Ongeldige invoer"; break;
                case DataValidationEnumeration.DataMissing: lCaption = "Ontbrekende invoer"; break;
                default: return true;
            }

            foreach (string msg in this._messages)
            {
                // Each message is followed by a blank line, so messages appear as separate
                // paragraphs.
                lMessage += msg + Environment.NewLine + Environment.NewLine;
            }

            // Only warnings get Yes/No buttons; invalid or missing input gets only OK.
            if (_severityLevel == DataValidationEnumeration.DataWarning)
            {
                if (_showDoYouWantToContinueQuestion) lMessage += @"Weet u zeker dat u de gegevens zo wilt doorvoeren?";
                lButtons = MessageBoxButtons.YesNo;

            }

            _DialogResult = MessageBox.Show(lMessage, lCaption, lButtons, MessageBoxIcon.Exclamation);

            // True only for a warning answered Yes. DataInvalid and DataMissing always return
            // false once the box closes.
            return (_severityLevel == DataValidationEnumeration.DataWarning && _DialogResult == DialogResult.Yes);
        }

        public DataValidationEnumeration Validation
        {
            get
            {
                return this._severityLevel;
            }
        }

        public bool ShowDoYouWantToContinueQuestion
        {
            get { return _showDoYouWantToContinueQuestion; }
            set { _showDoYouWantToContinueQuestion = value; }
        }

        /// <summary>
        /// Validate if the given record has no string fields that are too long to store.
        /// </summary>
        public void ValidateMaxLength(ICrud crud, IData data)
        {
            var validateResult = crud.ValidateMaxLength(data);

            if (validateResult.Valid)
                return;

            string fieldName = validateResult.Field.DatabaseField;
            string fieldValue = validateResult.Field.Value;
            int maxLength = validateResult.Field.MaxLength;
            // The length is measured on the encrypted, encoded form, because that is what must fit
            // within maxLength. This is why the message can report more bytes than characters.
            int length = DatabaseEncryption.Instance.Encrypt(fieldValue, false).EncodeAsSqlSafeAsciiString().Length;

            fieldValue = fieldValue.Trim();
            // Long values are shortened for display: a 60-character value shows its first 10
            // characters, " ... ", then its last 10.
            if (fieldValue.Length > 50)
                fieldValue = fieldValue.Substring(0, 10) + " ... " + fieldValue.GetEnd(10);

            this.AddMessage(
                string.Format("U heeft in tekstveld {0} een te lange tekst ingevoerd. Er is {1} bytes beschikbaar voor opslag. ", fieldName, maxLength) +
                string.Format("De door u ingevulde tekst '{0}' heeft {1} bytes nodig.", fieldValue, length) +
                Environment.NewLine + "Letters (a-z), cijfers (0-9) en spaties hebben één byte per stuk nodig voor opslag. Letters met accenten (zoals ë, ü, ç, etc.) en speciale symbolen hebben zes bytes nodig.",
                DataValidationEnumeration.DataInvalid);
        }
    }
}
