using Norlania.Library;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Svg;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using Internationalization;

namespace Norlania.GUI
{
    /// <summary>
    /// The designer treats this control as a container that other controls can be dropped onto.
    /// </summary>
    [Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(IDesigner))]
    public class FlatTextBox : IxmemexControl, IFlatTextBox
    {
        #region Events
        public event ValueChangedEventHandler ValueChanged;
        /// <summary>
        /// This hides Control.TextChanged. It is raised from the inner textbox, with that textbox
        /// as sender. Handlers attached through a Control reference bind to the base event instead.
        /// </summary>
        public new event EventHandler TextChanged;
        /// <summary>
        /// Raised from SetAutoHeight with the old and new control height, and only when AutoGrow
        /// actually changes the height.
        /// </summary>
        public event ValueChangedEventHandler AutoGrowSizeChanged;
        public event EventHandler ClearButtonClicked;
        #endregion Events

        #region Members
        private const string _calendarButtonName = "calendarButton";
        private const string _clearAllButtonName = "clearAllButton";
        /// <summary>
        /// Upper clamp for integer and decimal values on both read and write: 250000000 becomes
        /// 100000000. No lower clamp is applied.
        /// </summary>
        private const int _maxValue = 100000000;
        private DateTime _dateValue = NorlaniaTypeConverter.DateUnknown;
        private readonly Pen _borderPen = Pens.LightGray;
        private FlatTextBoxType _type = FlatTextBoxType.String;
        private TextBox _textBox;
        private bool _readOnly = false;
        private int _heightAsSetByUser;
        private bool _autoGrow = false;
        private bool _upperCaseOnly = false;
        private bool _autoTrim = true;
        /// <summary>
        /// Last value reported by CheckValueChanged. It starts null, and a non-null value never
        /// equals null, so the first check always raises ValueChanged.
        /// </summary>
        private object _oldValue = null;
        private bool _autoComplete = false;
        private Dictionary<string, Guid> _autoCompleteList = null;
        private Form _monthCalendarForm;
        private object _defaultValue = null;
        #endregion Members

        #region Constructor
        public FlatTextBox()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Methods
        private void InitializeComponent()
        {
            _textBox = new TextBox();
            this.SuspendLayout();

            _textBox.BorderStyle = BorderStyle.None;
            _textBox.Name = "textBox";
            _textBox.TabIndex = 0;
            _textBox.AutoSize = false;
            _textBox.MinimumSize = new Size(0, 0);
            _textBox.KeyUp += OnTextBoxKeyUp;
            _textBox.KeyPress += OnTextBoxKeyPress;
            _textBox.KeyDown += OnTextBoxKeyDown;
            _textBox.TextChanged += OnTextBoxTextChanged;

            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.White;
            this.Controls.Add(_textBox);
            this.Name = "FlatTextBox";
            this.Size = new Size(_x200, _y20);

            _heightAsSetByUser = _y20;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets or sets the text in the textbox, if <see cref="AutoTrim"/> is true, trailing whitespace will be trimmed.
        /// Setting this property will not raise the ValueChanged event. This is only raised when the
        /// contents of the textbox has really changed.
        /// </summary>
        public override string Text
        {
            // Only this getter trims. TextLength, HasValue and DecimalValue read the inner text
            // directly.
            get { return AutoTrim ? _textBox.Text.Trim() : _textBox.Text; }
            set
            {
                // Setting Text reformats by Type and then runs CheckValueChanged, which raises
                // ValueChanged if the value derived from the new text differs from the last one
                // recorded.
                _textBox.Text = value;
                FormatTextBox();
                CheckValueChanged();
            }
        }

        /// <summary>
        /// Gets whether the textbox is empty, or contains only whitespace chracters.
        /// </summary>
        public bool IsEmptyOrWhiteSpace => string.IsNullOrWhiteSpace(Text);

        /// <summary>
        /// Gets whether the textbox is not empty and contains any non-whitespace characters.
        /// </summary>
        public bool NotEmpty => !IsEmptyOrWhiteSpace;

        /// <summary>
        /// Gets/sets the value typed in the text box according to the <see cref="Type"/> of the control.
        /// This value also can be set to a default in <see cref="DefaultValue"/>.
        /// 
        /// Setting this property will not raise the ValueChanged event. This is only raised when the
        /// contents of the textbox has really changed.
        /// </summary>
        public object Value
        {
            get
            {
                // Memo is handled like String here, as in CheckValueChanged.
                switch (_type)
                {
                    case FlatTextBoxType.String:
                    case FlatTextBoxType.Memo:
                        return Text;
                    case FlatTextBoxType.Integer:
                        return IntegerValue;
                    case FlatTextBoxType.Money:
                    case FlatTextBoxType.Percentage:
                    case FlatTextBoxType.OneDecimal:
                    case FlatTextBoxType.Decimal:
                        return DecimalValue;
                    case FlatTextBoxType.Date:
                    case FlatTextBoxType.Time:
                        return DateValue;
                    default:
                        return null;
                }
            }
            set
            {
                switch (_type)
                {
                    case FlatTextBoxType.String:
                    case FlatTextBoxType.Memo:
                        Text = (string)value;
                        break;
                    case FlatTextBoxType.Integer:
                        // Null and blank strings map to 0. Anything else goes through
                        // Convert.ToInt32, which throws on non-numeric strings or values outside
                        // the int range.
                        if (value == null) IntegerValue = 0;
                        else if ((value is string) && string.IsNullOrWhiteSpace((string)value))
                            IntegerValue = 0;
                        else IntegerValue = Convert.ToInt32(value);
                        break;
                    case FlatTextBoxType.Money:
                    case FlatTextBoxType.Percentage:
                    case FlatTextBoxType.OneDecimal:
                    case FlatTextBoxType.Decimal:
                        // This is an unboxing cast, so value must be a boxed decimal; a boxed int
                        // or double throws InvalidCastException.
                        DecimalValue = (decimal)value;
                        break;
                    case FlatTextBoxType.Date:
                    case FlatTextBoxType.Time:
                        // Likewise, value must be a boxed DateTime.
                        DateValue = (DateTime)value;
                        break;
                }

                CheckValueChanged();
            }
        }

        /// <summary>
        /// Gets/sets a default value. When the textbox has no value, this value will be shown.
        /// When set, the Value will be initially set to this default.
        /// </summary>
        public object DefaultValue
        {
            get { return _defaultValue; }
            set
            {
                // This is a reference comparison. Two separately boxed equal numbers are different
                // objects, so this only skips reassigning the same instance, or null twice.
                if (_defaultValue == value) return;

                // setting default value only applies when textbox has no value yet
                if (IsDefaultValue || IsNullWhiteOrZero())
                {
                    if (value == null)
                    {
                        Text = string.Empty;
                    }
                    else
                    {
                        Value = value;
                    }
                }
                _defaultValue = value;
            }
        }

        /// <summary>
        /// Indicates if the textbox is empty or contains a null value according to the current 
        /// <see cref="Type"/> (like zero for numbers, null DateTime 0000-00-00 for dates)
        /// </summary>
        /// <returns></returns>
        public bool IsNullWhiteOrZero()
        {
            // For Date and Time, Value is a non-null DateTime that never equals a zero, so empty
            // text is the only way those types count as empty here.
            if (string.IsNullOrWhiteSpace(Text)) return true;
            if (0.Equals(Value) || decimal.Zero.Equals(Value) || Value == null) return true;
            return false;
        }

        /// <summary>
        /// If true, the <see cref="Text"/> property is automatically trimmed. Defaults to true.
        /// </summary>
        public bool AutoTrim
        {
            get { return _autoTrim; }
            set { _autoTrim = value; }
        }

        /// <summary>
        /// Indicates whether the current Value is the default value, when set
        /// </summary>
        public bool IsDefaultValue
        {
            get
            {
                // The == test catches identical instances and both-null. Equals then compares
                // boxed values, which also requires matching types: a default of boxed int 5 never
                // equals a decimal value of 5.
                if (_defaultValue == Value) return true;
                if (_defaultValue != null) return _defaultValue.Equals(Value);
                return false;
            }
        }

        /// <summary>
        /// Gets the amount of text in the textbox.
        /// </summary>
        public int TextLength { get { return _textBox.TextLength; } }

        /// <summary>
        /// Gets/sets the multiline property of the textbox.
        /// </summary>
        public bool MultiLine
        {
            get { return _textBox.Multiline; }
            set
            {
                _textBox.Multiline = value;
                _textBox.AcceptsReturn = value;
            }
        }

        /// <summary>
        /// Gets/sets the maximum text length
        /// </summary>
        public int MaxLength
        {
            get { return _textBox.MaxLength; }
            set { _textBox.MaxLength = value; }
        }

        /// <summary>
        /// Gets/sets whether the text in the textbox only contains uppercase characters. Lowercase text is
        /// converted automatically on the fly.
        /// </summary>
        public bool UpperCaseOnly
        {
            get { return _upperCaseOnly; }
            set { _upperCaseOnly = value; }
        }

        /// <summary>
        /// Gets or sets the character position where the carret is in editing the textbox.
        /// </summary>
        public int SelectionStart
        {
            get { return _textBox.SelectionStart; }
            set { _textBox.SelectionStart = value; }
        }

        /// <summary>
        /// Sets the height of the control by varying the amount of lines visible in the textbox
        /// </summary>
        public int HeightInLines
        {
            set
            {
                // Line height is measured from a sample string in the textbox font. For a 15 pixel
                // line and a value of 3, the textbox is 45 pixels high.
                _textBox.Height = TextRenderer.MeasureText("SOME TEXT", _textBox.Font).Height * value;
                // This goes through the Height property below, so the result also becomes the
                // height that AutoGrow falls back to.
                Height = _textBox.Height + DpiAwareY(4);
            }
        }

        /// <summary>
        /// Gets or sets the control height, along with the height of the embedded textbox.
        /// To set a custom height, also minheight of textbox is set to zero: 
        /// http://stackoverflow.com/questions/10173535/wpf-textbox-not-resizable-to-a-smaller-height
        /// </summary>
        public new int Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                _heightAsSetByUser = value;
                base.Height = value;
            }
        }

        /// <summary>
        /// Indicates which type of value this textbox should contain
        /// </summary>
        public FlatTextBoxType Type
        {
            get { return _type; }
            set
            {
                _type = value;

                // Only Date gets the calendar button; switching to any other type removes it.
                if (_type == FlatTextBoxType.Date)
                {
                    AddCornerButton(
                        name: _calendarButtonName,
                        icon: MetroIcons.CalendarAlt,
                        string.Empty,
                        this.OnCalendarButtonClick);

                }
                else
                {
                    RemoveCornerButton(_calendarButtonName);
                }
            }
        }

        /// <summary>
        /// Displays a small X icon in the lower corner of the textbox to clear
        /// the contents of the textbox.
        /// </summary>
        public bool ShowClearButton
        {
            get { return Controls.ContainsKey(_clearAllButtonName); }
            set
            {
                // An unchanged request returns early, so no duplicate button is added and no
                // relayout happens.
                if (value == Controls.ContainsKey(_clearAllButtonName)) return;

                if (value)
                    AddCornerButton(
                        name: _clearAllButtonName,
                        icon: MetroIcons.Cross,
                         string.Empty,
                        this.OnClearAllButtonClick);
                else
                    RemoveCornerButton(_clearAllButtonName);
            }
        }

        /// <summary>
        /// Clears all entered text when the corner cross is clicked at the bottom of the textbox.
        /// Can be handled with event ClearButtonClicked
        /// </summary>
        private void OnClearAllButtonClick(object sender, EventArgs e)
        {
            // Clearing runs formatting and ValueChanged before ClearButtonClicked, whose sender is
            // the corner PictureBox.
            Text = string.Empty;
            ClearButtonClicked?.Invoke(sender, e);
        }

        /// <summary>
        /// Gets/sets the integer value in the textbox when Type == FlatTextBoxType.Integer
        /// Returns 0 when empty or no valid number.
        /// Setting this property will not raise the ValueChanged event. This is only raised when the
        /// contents of the textbox has really changed.
        /// </summary>
        public int IntegerValue
        {
            get
            {
                if (_type == FlatTextBoxType.Integer)
                {
                    int i = NorlaniaTypeConverter.ToInteger(_textBox.Text);
                    // A read above the limit reports the limit without changing the text: a typed
                    // 250000000 reads as 100000000.
                    if (i > _maxValue) i = _maxValue;
                    return i;
                }
                return 0;
            }
            set
            {
                if (value > _maxValue) value = _maxValue;
                // For any type other than Integer, the assignment is ignored and no change check
                // runs.
                if (_type == FlatTextBoxType.Integer)
                {
                    _textBox.Text = value.ToString();
                    CheckValueChanged();
                }
            }
        }

        /// <summary>
        /// Indicates if the textbox has any non-whitespace characters.
        /// </summary>
        public bool HasValue { get { return _textBox.Text.Trim().Length > 0; } }

        /// <summary>
        /// The zero before the point always shows a leading digit, and one decimal is kept: 0.04
        /// formats as "0.0" and 3.46 as "3.5", using the current culture's decimal separator.
        /// </summary>
        private const string _oneDecimalFormatString = "###########0.0";
        /// <summary>
        /// Up to fourteen optional decimals are kept and trailing zeros are dropped: 3.50 becomes
        /// "3.5" and 12 becomes "12".
        /// </summary>
        private const string _decimalFormatString = "###########0.##############";

        /// <summary>
        /// Gets/sets the contents of this textbox as a decimal number.
        /// Can be a number, percentage, or money value.
        /// Only works when <see cref="Type"/> has value Money, Decimal, Percentage or OneDecimal. Otherwise zero is returned.
        /// Setting this property will not raise the ValueChanged event. This is only raised when the
        /// contents of the textbox has really changed.
        /// </summary>
        public decimal DecimalValue
        {
            get
            {
                if (_textBox.Text.Trim().Length == 0)
                {
                    return decimal.Zero;
                }
                else if (_type == FlatTextBoxType.Percentage)
                {
                    // removes percentage, and % sign and converts to decimal
                    return NorlaniaTypeConverter.ToDecimal(_textBox.Text.Trim(' ', '%')) / 100;
                }
                else // money, normal, 1, or 2 decimal places
                {
                    decimal d = NorlaniaTypeConverter.ToDecimal(_textBox.Text);
                    // Only the upper limit is applied; negative values pass through unchanged.
                    if (d > _maxValue) d = _maxValue;
                    return d;
                }
            }
            set
            {
                if (value > _maxValue) value = _maxValue;
                // A value of int.MinValue or lower acts as a sentinel that empties the box for
                // every type.
                if (value <= int.MinValue)
                {
                    _textBox.Text = string.Empty;
                }
                else if (_type == FlatTextBoxType.Money)
                {
                    _textBox.Text = NorlaniaToStringConverter.MoneyToEditableString(value);
                }
                else if (_type == FlatTextBoxType.OneDecimal)
                {
                    _textBox.Text = value.ToString(_oneDecimalFormatString);
                }
                else if (_type == FlatTextBoxType.Decimal)
                {
                    _textBox.Text = value.ToString(_decimalFormatString);
                }
                else if (_type == FlatTextBoxType.Percentage)
                {
                    // The fraction is multiplied back by 100 for display, so 0.25 is shown through
                    // FormatFactor(25).
                    _textBox.Text = NorlaniaToStringConverter.FormatFactor(value * 100);
                }
                // Integer, String, Date and Time boxes keep their text here, but the change check
                // still runs.
                CheckValueChanged();
            }
        }

        /// <summary>
        /// Gets/sets the contents of the textbox as a DateTime.
        /// Used when <see cref="Type"/> has value Date or Time.
        /// 
        /// Setting this property will not raise the ValueChanged event. This is only raised when the
        /// contents of the textbox has really changed.
        /// </summary>
        public DateTime DateValue
        {
            get
            {
                if (_type == FlatTextBoxType.Date)
                {
                    // Date mode drops any time part on every read, so a value set while the type
                    // was Time loses its time after switching to Date.
                    _dateValue = _dateValue.Date;
                }
                return _dateValue;
            }
            set
            {
                _dateValue = value;
                if (_type == FlatTextBoxType.Date)
                {
                    _dateValue = _dateValue.Date;
                }

                if (NorlaniaTypeConverter.IsDateUnknown(_dateValue))
                {
                    _textBox.Text = "";
                }
                else if (Focused || _textBox.Focused)
                {
                    // While the box has focus, the editable date format is shown; otherwise the
                    // long display form that OnLeave also uses is shown.
                    _textBox.Text = _type == FlatTextBoxType.Time ?
                        DateTools.ToTime(_dateValue) : NorlaniaToStringConverter.DateToString(_dateValue);
                }
                else
                {
                    _textBox.Text = _type == FlatTextBoxType.Time ?
                        DateTools.ToTime(_dateValue) : DateTools.ToLongDutchDate(_dateValue, false);
                }

                CheckValueChanged();
            }
        }

        /// <summary>
        /// Gets/sets a textbox property for read only text. 
        /// Text can only be selected and copied to clipboard.
        /// </summary>
        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                _textBox.ReadOnly = value;
                // The control and the inner textbox are colored together so the border area
                // matches the text area.
                BackColor = value ? SystemColors.Control : Color.White;
                _textBox.BackColor = value ? SystemColors.Control : Color.White;
            }
        }

        /// <summary>
        /// Indicates whether the TextBox should try to grow to contain all text
        /// </summary>
        public bool AutoGrow
        {
            get { return _autoGrow; }
            set
            {
                var accept = _textBox.AcceptsReturn; // remember these values because they are reset
                var acceptTab = _textBox.AcceptsTab;

                _autoGrow = value;
                _textBox.WordWrap = value;
                // Auto-grow needs Multiline and WordWrap, so long text wraps onto extra lines that
                // SetAutoHeight can measure.
                _textBox.Multiline = value;

                _textBox.AcceptsReturn = accept;
                _textBox.AcceptsTab = acceptTab;

                SetAutoHeight();
            }
        }
        /// <summary>
        /// Indicates whether the return key needs to be captured.
        /// false: return key is ignored and will not be added to the textbox.
        /// </summary>
        public bool AcceptsReturn { get { return _textBox.AcceptsReturn; } set { _textBox.AcceptsReturn = value; } }

        /// <summary>
        /// Gets/sets the maximum height of the control when <see cref="AutoGrow"/> is set.
        /// </summary>
        public int MaxHeight { get; set; } = 0;

        /// <summary>
        /// Sets the correct height according to the amount of text in the textbox when
        /// the <see cref="AutoGrow"/> property is true
        /// </summary>
        private void SetAutoHeight()
        {
            if (!_autoGrow)
            {
                // Turning AutoGrow off restores the last height set by the user, not the grown
                // height.
                base.Height = _heightAsSetByUser;
            }
            else
            {
                // Text is measured with word breaks at the textbox's current width, so the result
                // depends on the width set by OnSizeChanged.
                Size size = TextRenderer.MeasureText(Text, Font, _textBox.Size, TextFormatFlags.WordBreak);
                // The grown height never drops below the user height.
                int calculatedHeight = Math.Max(size.Height + _y5, _heightAsSetByUser);

                // The cap only applies when MaxHeight is at least the user height, so the default
                // of 0 leaves growth unbounded for any positive user height. When capped, a
                // vertical scrollbar takes over.
                if (MaxHeight >= _heightAsSetByUser && calculatedHeight > MaxHeight)
                {
                    calculatedHeight = MaxHeight;
                    _textBox.ScrollBars = ScrollBars.Vertical;
                }
                else
                {
                    _textBox.ScrollBars = ScrollBars.None;
                }
                var oldHeight = base.Height;
                base.Height = calculatedHeight;
                if (oldHeight != calculatedHeight && AutoGrowSizeChanged != null)
                {
                    AutoGrowSizeChanged(this, new ValueChangedEventArgs(oldHeight, calculatedHeight));
                }
            }
        }

        /// <summary>
        /// Gets the textbox that is embedded in this control. 
        /// Use this method to manipulate the textbox.
        /// </summary>
        public TextBox TextBox { get { return _textBox; } }

        /// <summary>
        /// Gets/sets the scrollbars that are visible on the textbox.
        /// </summary>
        public ScrollBars ScrollBars
        {
            get { return _textBox.ScrollBars; }
            set { _textBox.ScrollBars = value; }
        }

        /// <summary>
        /// Returns true when any embedded button in the lower right corner of the textbox is visible
        /// </summary>
        private bool CornerButtonVisible => Controls.ContainsKey(_calendarButtonName) ||
                                             Controls.ContainsKey(_clearAllButtonName);

        #endregion Properties
        #region

        /// <summary>
        /// Size of this object need to be recalculated
        /// </summary>
        /// <param name="e"></param>

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Multiline text gets only 1 pixel of left padding.
            int left = MultiLine ? 1 : DpiAwareX(4); // less padding left when multiline
            int right = DpiAwareX(2);
            int top = DpiAwareY(2);
            int bottom = 1;

            int width = ClientSize.Width - left - right;
            // Room is left for a corner button at the right edge.
            if (CornerButtonVisible) width -= DpiAwareX(16);
            // This is taken before the new width is applied. SetAutoHeight below only changes the
            // height, so the OnSizeChanged it triggers sees an unchanged width and does not
            // recurse.
            bool widthHasChanged = _textBox.Width != width;

            _textBox.Left = left;
            _textBox.Width = width;
            _textBox.Top = top;
            // The inner textbox follows the control height, which is why AutoGrow resizes the
            // control rather than the textbox.
            _textBox.Height = ClientSize.Height - top - bottom;

            Invalidate();

            if (widthHasChanged && _autoGrow)
            {
                SetAutoHeight();
            }
        }
        #region Painting
        /// <summary>
        /// Overrides on painting to draw the surrounding border
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // a little bit taller than textbox
            Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);

            // DrawRectangle with a one-pixel pen covers width+1 by height+1 pixels. The rectangle
            // is therefore one smaller than the control, which keeps the right and bottom edges
            // visible.
            e.Graphics.DrawRectangle(_borderPen, rect);
        }
        #endregion Paintng

        #region Focus

        /// <summary>
        /// Changes the background color to light yellow when the control => textbox gets focus
        /// and formats the output value
        /// </summary>
        /// <param name="e"></param>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            // Read-only boxes keep their gray color and their text when focused.
            if (_readOnly) return;
            BackColor = Color.LightYellow;
            _textBox.BackColor = Color.LightYellow;
            // On entry, dates switch to the editable format; OnLeave turns them back into the long
            // display form.
            if (_type == FlatTextBoxType.Date) { _textBox.Text = NorlaniaToStringConverter.DateToString(_dateValue); }
            if (_type == FlatTextBoxType.Time) { _textBox.Text = DateTools.ToTime(_dateValue); }
        }

        /// <summary>
        /// Restores state when this control => textbox loses focus. Validates that the input makes sense.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            if (_readOnly) return;
            // Formatting runs first, so the edited text is parsed into _dateValue before the
            // display form is written from it.
            FormatTextBox();

            BackColor = Color.White;
            _textBox.BackColor = Color.White;

            if (_type == FlatTextBoxType.Date) { _textBox.Text = DateTools.ToLongDutchDate(_dateValue, false); }
            if (_type == FlatTextBoxType.Time) { _textBox.Text = DateTools.ToTime(_dateValue); }
            // The check runs after formatting, so ValueChanged reports the parsed value. Typing
            // alone never raises it.
            CheckValueChanged();
        }

        /// <summary>
        /// Checks if the value of the current textbox content, according to type, has changed,
        /// and raises the ValueChanged event if it has.
        /// </summary>
        private void CheckValueChanged()
        {
            object newValue;

            switch (_type)
            {
                case FlatTextBoxType.String:
                case FlatTextBoxType.Memo:
                    newValue = Text;
                    break;
                case FlatTextBoxType.Integer:
                    newValue = IntegerValue;
                    break;
                case FlatTextBoxType.Money:
                case FlatTextBoxType.Percentage:
                case FlatTextBoxType.OneDecimal:
                case FlatTextBoxType.Decimal:
                    newValue = DecimalValue;
                    break;
                case FlatTextBoxType.Date:
                case FlatTextBoxType.Time:
                    newValue = DateValue;
                    break;
                default:
                    // Any type not listed, including new enum values, throws here, and every value
                    // setter calls this method.
                    throw new InvalidOperationException();
            }

            // Values are compared with Equals on boxed values. With AutoTrim on, strings are
            // compared trimmed, so adding trailing spaces alone does not count as a change.
            if (!newValue.Equals(_oldValue))
            {
                ValueChanged?.Invoke(this, new ValueChangedEventArgs(_oldValue, newValue));
            }
            _oldValue = newValue;
        }

        /// <summary>
        /// Formats the textbox according to the <see cref="Type"/> property
        /// </summary>
        private void FormatTextBox()
        {
            // An empty box resets the date value for every type, not only for Date and Time.
            if (!HasValue)
            {
                _dateValue = new DateTime(0);
            }
            else switch (_type)
                {
                    case FlatTextBoxType.String:
                        // replaces a newline with a window newline for correct display in multiline textbox
                        if (MultiLine)
                        {
                            // The lookbehind converts only a lone \n, so existing \r\n pairs are
                            // not doubled: "a\nb\r\nc" becomes "a\r\nb\r\nc".
                            _textBox.Text = System.Text.RegularExpressions.Regex.Replace(_textBox.Text, "(?<!\r)\n", "\r\n");
                        }
                        break;
                    case FlatTextBoxType.Integer:
                        _textBox.Text = NorlaniaToStringConverter.FormatInteger(_textBox.Text);
                        break;
                    case FlatTextBoxType.Money:
                        // Reading DecimalValue parses and clamps the text before it is written
                        // back in money format.
                        _textBox.Text = NorlaniaToStringConverter.MoneyToEditableString(DecimalValue);
                        break;
                    case FlatTextBoxType.OneDecimal:
                        _textBox.Text = DecimalValue.ToString(_oneDecimalFormatString);
                        break;
                    case FlatTextBoxType.Decimal:
                        _textBox.Text = DecimalValue.ToString(_decimalFormatString);
                        break;
                    case FlatTextBoxType.Percentage:
                        _textBox.Text = NorlaniaToStringConverter.PercentageToEditableString(DecimalValue);
                        break;
                    case FlatTextBoxType.Date:
                        _dateValue = NorlaniaTypeConverter.ToDateTime(_textBox.Text);
                        // Parsed dates outside the years 1850 to 2300 are reset to DateTime(0)
                        // before the empty-date check below.
                        CheckDateValue();
                        if (NorlaniaTypeConverter.IsDateUnknown(_dateValue))
                        {
                            _textBox.Text = "";
                        }
                        else
                        {
                            if (Focused || _textBox.Focused)
                            {
                                _textBox.Text = NorlaniaToStringConverter.DateToString(_dateValue);
                            }
                            else { _textBox.Text = DateTools.ToLongDutchDate(_dateValue, false); }
                        }
                        break;
                    case FlatTextBoxType.Time:
                        _dateValue = NorlaniaTypeConverter.ToDateTimeFromTime(_textBox.Text);

                        if (NorlaniaTypeConverter.IsDateUnknown(_dateValue))
                        {
                            _textBox.Text = "";
                        }
                        else
                        {
                            _textBox.Text = DateTools.ToTime(_dateValue);
                        }
                        break;
                }
        }

        /// <summary>
        /// Checks whether the current DateValue has a correct value
        /// </summary>
        private void CheckDateValue()
        {
            // The bounds are inclusive: the years 1850 and 2300 themselves are accepted.
            if (_dateValue.Year < 1850 || _dateValue.Year > 2300)
            {
                _dateValue = new DateTime(0);
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            // When the user tabs or clicks on this control, set focus to the embedded textbox
            // this helps to stabilize behaviour of this control when there are other controls
            // that take the focus.
            _textBox.Focus();
        }

        /// <summary>
        /// Gets whether the textbox has focus
        /// </summary>
        public override bool Focused
        {
            // Focus lives in the inner textbox, so the control reports focus from there.
            get { return _textBox.Focused; }
        }

        /// <summary>
        /// Select all text in the textbox
        /// </summary>
        public void SelectAll()
        {
            _textBox.SelectAll();
        }


        /// <summary>
        /// Deselect all selected text in the textbox
        /// </summary>
        public void SelectNone()
        {
            _textBox.SelectionStart = 0;
            _textBox.SelectionLength = 0;
        }

        #endregion Focus

        /// <summary>
        /// Gets or sets a value that indicates whether the text box can display autocomplete suggestions
        /// </summary>
        public bool AutoComplete
        {
            get
            {
                return _autoComplete;
            }
            set
            {
                _autoComplete = value;
                // Suggestions come only from AutoCompleteList. Turning the feature off leaves
                // AutoCompleteSource as it was.
                if (value)
                {
                    _textBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                    _textBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
                }
                else
                {
                    _textBox.AutoCompleteMode = AutoCompleteMode.None;
                }
            }
        }

        /// <summary>
        /// Autocomplete list
        /// </summary>
        public Dictionary<string, Guid> AutoCompleteList
        {
            get
            {
                return _autoCompleteList;
            }
            set
            {
                _autoCompleteList = value;
                // Each assignment replaces all suggestions, and null clears them. Only the keys
                // are offered.
                _textBox.AutoCompleteCustomSource.Clear();
                if (value != null)
                {
                    var sArray = new string[value.Keys.Count];
                    value.Keys.CopyTo(sArray, 0);
                    _textBox.AutoCompleteCustomSource.AddRange(sArray);
                }
            }
        }
        #region Events
        /// <summary>
        /// Passes on the TextChanged event of the embedded textbox as a
        /// separate event via the control.
        /// </summary>
        /// <param name="sender">embedded textbox</param>
        /// <param name="e">EventArgs of the embedded textbox</param>
        private void OnTextBoxTextChanged(object sender, EventArgs e)
        {
            // Height follows every text change when AutoGrow is on; ValueChanged is not raised
            // here.
            if (_autoGrow)
            {
                SetAutoHeight();
            }
            TextChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Pass on keyUp signal of textbox to this object as if it is the textbox itself.
        /// </summary>
        /// <param name="sender"> </param>
        /// <param name="e"></param>
        protected void OnTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            OnKeyUp(e);
        }

        /// <summary>
        /// Pass on keyDown signal of textbox to this object as if it is the textbox itself.
        /// </summary>
        /// <param name="sender"> </param>
        /// <param name="e"></param>
        protected void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            //In each block of code:  relay the event.
            try
            {
                // Ctrl+A is handled before the read-only check, so text stays selectable in
                // read-only mode.
                if (e.Control && e.KeyCode == Keys.A)
                {
                    _textBox.SelectAll();
                }

                if (ReadOnly) { return; }

                if (e.Control && e.KeyCode == Keys.Back)
                {
                    //remove last word   
                    HandleCtrlBackspaceKeyDown(sender, e);
                }
                // Suppressing the key press keeps a box that does not accept Return from inserting
                // a line break, while KeyDown listeners still receive Return.
                if (e.KeyCode == Keys.Return && !_textBox.AcceptsReturn)
                {
                    e.SuppressKeyPress = true;
                }

                if (_type == FlatTextBoxType.Date)
                {
                    bool colonKey = e.KeyValue == 186; // 186 = colon key

                    // Ctrl+Shift must be tested before Ctrl alone, since the plain Ctrl branch
                    // would also match. Ctrl+Shift gives yesterday and Ctrl alone gives today.
                    if (e.Control && e.Shift && colonKey)
                    {
                        DateValue = DateTime.Today.AddDays(-1);
                        // Replacing the arguments makes KeyDown listeners see Return, so a
                        // shortcut date is handled like confirming with Enter.
                        e = new KeyEventArgs(Keys.Return);
                    }
                    else if (e.Control && colonKey)
                    {
                        DateValue = DateTime.Today;
                        e = new KeyEventArgs(Keys.Return);
                    }
                }
            }
            finally
            {
                // This runs on every path, including the read-only return, so KeyDown listeners of
                // this control always see the key.
                OnKeyDown(e);
            }
        }

        private void HandleCtrlBackspaceKeyDown(object sender, KeyEventArgs e)
        {
            // This keeps the key press from reaching the textbox, so this method does all the
            // deleting.
            e.SuppressKeyPress = true;
            // A trailing line break is removed first, wherever the caret is.
            if (_textBox.Text.EndsWith(Environment.NewLine))
            {
                // Remove superfluous newline
                _textBox.Select(_textBox.Text.Length - Environment.NewLine.Length, Environment.NewLine.Length);
                _textBox.SelectedText = string.Empty;
            }
            else
            {
                int start = _textBox.SelectionStart;
                // Spaces before the caret are skipped, then the word before them is removed
                // together with them. With "foo bar  " and the caret at the end, start becomes 7;
                // if the helper reports index 3, the range from 4 to 9 removes "bar  ".
                while (start > 0 && _textBox.Text.Substring(start - 1, 1) == " ") { start--; }
                if (start == 0) { return; }

                // A non-alphanumeric character before the skipped spaces is deleted on its own,
                // and those spaces stay.
                if (!char.IsLetterOrDigit(_textBox.Text, start - 1))
                {
                    _textBox.Select(start - 1, 1);
                    _textBox.SelectedText = string.Empty;
                }
                else
                {
                    int lastIndexOfNonAlphanumericChar = StringTools.LastIndexOfNonAlphanumericChar(_textBox.Text, start - 1);
                    // The selection ends at the caret, because SelectionStart still holds its
                    // original value here.
                    _textBox.Select(lastIndexOfNonAlphanumericChar + 1, _textBox.SelectionStart - lastIndexOfNonAlphanumericChar - 1);
                    _textBox.SelectedText = string.Empty;
                }
            }
        }

        /// <summary>
        /// Pass on keypress signal of textbox to this object as if it is the textbox itself.
        /// </summary>
        /// <param name="sender"> </param>
        /// <param name="e"></param>
        protected void OnTextBoxKeyPress(object sender, KeyPressEventArgs e)
        {
            //In each block of code:  relay the event.
            if (_upperCaseOnly)
            {
                // Only typed characters are uppercased; pasted or assigned text is left as it is.
                if (char.IsLower(e.KeyChar)) e.KeyChar = char.ToUpper(e.KeyChar);
            }
            OnKeyPress(e);
        }
        #endregion Events

        /// <summary>
        /// Unlisted enum values return an empty string.
        /// </summary>
        public static string TypeToString(FlatTextBoxType type)
        {
            switch (type)
            {
                case FlatTextBoxType.Date: return I.T("datum");
                case FlatTextBoxType.Decimal: return I.T("decimaal getal");
                case FlatTextBoxType.Integer: return I.T("geheel getal");
                case FlatTextBoxType.Money: return I.T("bedrag");
                case FlatTextBoxType.OneDecimal: return I.T("getal met één decimaal");
                case FlatTextBoxType.Percentage: return I.T("percentage");
                case FlatTextBoxType.String: return I.T("korte tekst");
                case FlatTextBoxType.Time: return I.T("tijd");
                case FlatTextBoxType.Memo: return I.T("memo");
                default: return string.Empty;
            }
        }

        private void AddCornerButton(string name, SvgIcon icon, string text, EventHandler clickEvent)
        {
            if (Controls.ContainsKey(name)) return;

            int size = DpiAwareY(16);
            // The button is centered on the height at the time it is added, and Anchor Right then
            // keeps it at the right edge as the width changes.
            int top = (Height - size) / 2;
            int left = ClientSize.Width - DpiAwareX(21);

            // Both images are created once; hover and leave only swap between them.
            var iconBlack = icon.GetImageHighRes(Color.Black);
            var iconGray = icon.GetImageHighRes(Color.Gray);
            PictureBox iconBox = new PictureBox()
            {
                Name = name,
                Tag = icon,
                Image = iconGray,
                SizeMode = PictureBoxSizeMode.Zoom,
                Left = left,
                Top = top,
                Height = size,
                Width = DpiAwareX(20),
                Anchor = AnchorStyles.Right
            };
            iconBox.Click += clickEvent;
            iconBox.MouseHover += (sender, e) => { iconBox.Image = iconBlack; };
            iconBox.MouseLeave += (sender, e) => { iconBox.Image = iconGray; };

            if (!string.IsNullOrWhiteSpace(text))
            {
                ToolTip toolTip = new ToolTip();
                toolTip.SetToolTip(iconBox, text);
            }
            Controls.Add(iconBox);

            // Relayout with the button present, so the textbox width gives way to it.
            this.OnSizeChanged(null);
        }

        private void RemoveCornerButton(string name)
        {
            this.Controls.RemoveByKey(name);
        }


        /// <summary>
        /// Displays a calendar with monthly dates when the calendar button is clicked.
        /// </summary>
        private void OnCalendarButtonClick(object sender, EventArgs e)
        {
            MonthCalendar picker = new MonthCalendar();
            picker.Margin = new Padding(0);
            picker.MaxSelectionCount = 1;
            // Focus moves to this control before the popup opens, so a date picked there is
            // written in the focused, editable format.
            Select();

            // Only dates that DateTools.ValidDate accepts are preselected, since
            // MonthCalendar.SetDate throws for dates outside its MinDate to MaxDate range.
            if (DateTools.ValidDate(DateValue)) { picker.SetDate(DateValue); }

            picker.DateSelected += (object s, DateRangeEventArgs arg) =>
            {
                // Assigning DateValue runs the change check, so picking a date raises ValueChanged
                // before the popup closes.
                DateValue = picker.SelectionStart;
                _monthCalendarForm.Close();
            };

            _monthCalendarForm = new Form
            {
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = new Padding(0),
                StartPosition = FormStartPosition.Manual,
                FormBorderStyle = FormBorderStyle.None
            };

            _monthCalendarForm.Controls.Add(picker);

            // Clicking outside deactivates and closes the popup without changing the value.
            _monthCalendarForm.Deactivate += (object s, EventArgs arg) =>
            {
                _monthCalendarForm.Close();
            };

            // The popup is placed after Show, using the auto-sized width and height it has by
            // then.
            _monthCalendarForm.Show();

            // The popup opens beside the control's right edge, level with its top.
            int left = PointToScreen(Point.Empty).X + Width;
            int top = PointToScreen(Point.Empty).Y;
            Rectangle screen = Screen.FromControl(this).WorkingArea;
            // Overflow is pushed back inside the working area: with left at 1800, a popup 230
            // pixels wide and a right edge at 1920, left becomes 1690.
            if (left + _monthCalendarForm.Width > screen.Right)
            {
                left -= (left + _monthCalendarForm.Width - screen.Right);
            }
            if (top + _monthCalendarForm.Height > screen.Bottom)
            {
                top -= (top + _monthCalendarForm.Height - screen.Bottom);
            }
            _monthCalendarForm.Location = new Point(left, top);
        }
    }
    #endregion Methods
}
