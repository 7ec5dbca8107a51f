using System;
using Internationalization;
using Ixmemex.GUI.Forms;
using Norlania.BusinessLogic;
using Norlania.GUI;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataFilters;

namespace IxmemexClient
{
    /// <summary>
    /// Panel of the new-activity window: the case (searched as in the add-in's save window), date,
    /// description, duration in minutes and memo of the activity the options prefilled. The input
    /// goes into the activity on Save, and its own validation decides whether the window closes.
    /// </summary>
    class NewActivityPanel : IxmemexControl, IValidateUserInput
    {
        private readonly Activity _activity;
        private readonly FlatTextBox _textCase;
        private readonly FlatTextBox _textDate;
        private readonly FlatTextBox _textDescription;
        private readonly FlatTextBox _textDuration;
        private readonly FlatTextBox _textMemo;
        private CoupleData _searchCase;

        public NewActivityPanel(Activity activity)
        {
            _activity = activity;
            _textCase = AddTextBox("_textCase", I.T("Dossier"), 0);
            _textDate = AddTextBox("_textDate", I.T("Datum"), 1);
            _textDate.Type = FlatTextBoxType.Date;
            _textDate.DateValue = activity.Date;
            _textDescription = AddTextBox("_textDescription", I.T("Omschrijving"), 2);
            _textDescription.Text = activity.Description;
            _textDuration = AddTextBox("_textDuration", I.T("Tijdsduur (minuten)"), 3);
            _textDuration.Type = FlatTextBoxType.Integer;
            if (activity.Duration > 0)
            {
                _textDuration.IntegerValue = activity.Duration;
            }
            _textMemo = AddTextBox("_textMemo", I.T("Memo"), 4);
            _textMemo.MultiLine = true;
            _textMemo.Height = _y50 * 2;
            _textMemo.Text = activity.Memo;
        }

        public DataValidation ValidateUserInput()
        {
            _activity.CaseId = GuidTools.ObjectToGuid(_textCase.Tag);
            _activity.Date = _textDate.DateValue;
            _activity.Description = _textDescription.Text;
            _activity.Duration = _textDuration.IntegerValue;
            _activity.Memo = _textMemo.Text;
            return _activity.Validate();
        }

        /// <summary>
        /// The search list needs ParentForm as owner, which is only set once the panel is on its
        /// form.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            CaseList caseList = new CaseList();
            caseList.ReadList(new CaseFilter { NotArchived = true });
            _searchCase = new CoupleData(caseList)
            {
                InputBox = _textCase,
                InputForm = ParentForm,
                WindowOwner = ParentForm
            };
            _searchCase.SetId(_activity.CaseId);
        }

        private FlatTextBox AddTextBox(string name, string label, int row)
        {
            int top = _y10 + row * (_lineHeight + _y10);
            FlatTextBox textBox = GuiMethods.CreateTextBox(_x10 + _x100 + _x50, top, _x300);
            textBox.Name = name;
            Controls.Add(GuiMethods.CreateLabel(label, _x10, top));
            Controls.Add(textBox);
            return textBox;
        }
    }
}
