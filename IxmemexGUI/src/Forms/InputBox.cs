/*
 * Shows a fixed-size modal dialog with a caption label, one typed text box and OK and Cancel
 * buttons, and hands the typed answer back through Value. The caller sets Question, ValueType and,
 * if it wants a pre-filled box, Value before showing it. The Shown handler then applies the type,
 * fills the box from Value and selects its text. OK converts the box content to a string, int,
 * decimal or DateTime according to ValueType, while Cancel sets Value to null. Enter in the text
 * box triggers OK, and Escape triggers Cancel because KeyPreview lets the form see keys first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Norlania.GUI;
using Internationalization;
using Norlania.Library.Converters;

namespace Ixmemex.GUI.Forms
{
	/// <summary>
	/// Modal dialog that asks one question and returns the typed answer through Value.
	/// </summary>
	public class InputBox : IxmemexForm
	{
		private Button        _buttonCancel;
		private Button        _buttonOk;
		private FlatTextBox _textValue;
        private Label _labelCaption;

		private string                  _question = "";
		private object _value;
		/// <summary>
		/// Used twice: it sets the text box type when the dialog is shown, and it picks which
		/// converted property OK reads into _value.
		/// </summary>
		private FlatTextBoxType _valueType;

        public InputBox()
        {
            InitializeComponent();
            // InitializeComponent sets TopMost to true, so this must run after it to keep the
            // dialog from staying above other windows.
            TopMost = false;
        }

        private void OnButtonOkClick(object sender, EventArgs e)
		{
			switch (_valueType)
			{
				case FlatTextBoxType.String:
					_value = _textValue.Text;
					break;
                
                case FlatTextBoxType.Integer:
					_value = _textValue.IntegerValue;
					break;
                
                case FlatTextBoxType.Decimal:
                case FlatTextBoxType.Money:
                case FlatTextBoxType.Percentage:
					_value = _textValue.DecimalValue;
					break;
                
                case FlatTextBoxType.Date:
					_value = _textValue.DateValue;
                    // An unknown date keeps the dialog open with no DialogResult, so the user can
                    // correct the entry.
                    if (NorlaniaTypeConverter.IsDateUnknown((DateTime) _value))
                    {
                        MessageBox.Show(I.T("U heeft een niet geldige datum ingevoerd."));
                        return;
                    }
					break;

                case FlatTextBoxType.Time:
					// Time reads DateValue like Date but skips the unknown-date check, so any
					// DateTime the box yields is returned.
					_value = _textValue.DateValue;
					break;
                
                // Types with no case of their own come back as the raw text string.
                default:
					_value = _textValue.Text;
					break;
			}

            DialogResult = DialogResult.OK;
            Close();
		}

		private void OnButtonCancelClick(object sender, EventArgs e)
		{
			// Callers detect a cancel by a null Value.
			_value = null;

            DialogResult = DialogResult.Cancel;
            Close();
		}

        /// <summary>
        /// Set this before showing to pre-fill the box. Its type must match ValueType (string, int,
        /// decimal or DateTime), or the cast in the Shown handler throws.
        /// </summary>
        public object Value
		{
			get {return _value;}
			set {_value = value;}
		}

        /// <summary>
        /// This is read on show and again on OK, so changing it while the dialog is open makes OK
        /// convert with a type the box was not set to.
        /// </summary>
        public FlatTextBoxType ValueType
		{
			get {return _valueType;}
			set {_valueType = value;}
		}

        public string Question
		{
			get {return _question;}
			set
			{
				_question = value;
				// The question also becomes the window title, as well as the caption label that is
				// filled on show.
				Text      = value;
			}
		}

        private void OnInputBoxShown(object sender, EventArgs e)
        {
            // The type is applied only here, so ValueType must be set before the dialog is shown.
            _textValue.Type = _valueType;
            // A null Value skips pre-filling. Otherwise the casts need an exact runtime type, so
            // for example a boxed long under Integer throws InvalidCastException.
            if (_value != null)
            {
                switch (_valueType)
                {
                    case FlatTextBoxType.String:
                        _textValue.Text = (string)_value;
                        break;
                    case FlatTextBoxType.Integer:
                        _textValue.IntegerValue = (int)_value;
                        break;
                    case FlatTextBoxType.Decimal:
                    case FlatTextBoxType.Money:
                    case FlatTextBoxType.Percentage:
                        _textValue.DecimalValue = (decimal)_value;
                        break;
                    case FlatTextBoxType.Date:
                    case FlatTextBoxType.Time:
                        _textValue.DateValue = (DateTime)_value;
                        break;
                    default:
                        break;
                }
            }

            _labelCaption.Text = _question;
            // Selecting the whole text lets the user replace a pre-filled value just by typing.
            _textValue.TextBox.SelectAll();
        }

		private void OnTextValueKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				// Enter acts as OK, and focus leaves the text box before the value is read.
				_buttonOk.Focus();
				_buttonOk.PerformClick();
			}
		}

		private void OnInputBoxKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				_buttonCancel.PerformClick();
			}
		}

        /// <summary>
        /// Places OK right-aligned under the text box and Cancel to its left, then sizes the client
        /// area from the text box width and OK's bottom edge.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            #region _buttonCancel
            _buttonCancel = GuiMethods.CancelButton(0, 0);
            _buttonCancel.Name = "_buttonCancel";
            _buttonCancel.TabIndex = 2;
            _buttonCancel.Click += OnButtonCancelClick;
            #endregion

            #region _buttonOk
            _buttonOk = GuiMethods.OkButton(0, 0);
            _buttonOk.Name = "_buttonOk";
            _buttonOk.TabIndex = 1;
            _buttonOk.Click += OnButtonOkClick;
            #endregion

            #region _textValue
            _textValue = new FlatTextBox();
            _textValue.Location = new Point(_x5, _y50 + _y10);
            _textValue.MultiLine = false;
            _textValue.Name = "_textValue";
            _textValue.Width = _x300;
            _textValue.TabIndex = 0;
            _textValue.Type = FlatTextBoxType.String;
            _textValue.KeyDown += OnTextValueKeyDown;
            #endregion

            _buttonOk.Top     = _textValue.Bottom + _y5;
            _buttonOk.Left    = _textValue.Right  - _buttonOk.Width;
            _buttonCancel.Top = _textValue.Bottom + _y5;
            _buttonCancel.Left= _buttonOk.Left - _buttonCancel.Width - _x5;

            #region _labelCaption
            _labelCaption = new Label();
            _labelCaption.Location = new Point(_x5, _y5);
            _labelCaption.Name = "_labelCaption";
            _labelCaption.Size = new Size(_x300, _y50);
            _labelCaption.TabIndex = 4;
            #endregion

            #region this
            Controls.Add(_labelCaption);
            Controls.Add(_textValue);
            Controls.Add(_buttonOk);
            Controls.Add(_buttonCancel);
            ClientSize = new Size(_x300 + _x10, _buttonOk.Bottom + _y5);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "InputBox";
            ShowIcon = false;
            ShowInTaskbar = false;
            TopMost = true;
            Shown += OnInputBoxShown;
            KeyDown += OnInputBoxKeyDown;
            #endregion

            ResumeLayout(false);
        }
	}
}
