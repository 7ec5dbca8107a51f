/*
 * Declares the contract for a flat text box: raw text access, typed value access by integer,
 * decimal or date, a default value, layout and selection control, and change events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Norlania.GUI
{
    public interface IFlatTextBox
    {
        string Text { get; set; }
        bool Visible { get; set; }
        bool IsEmptyOrWhiteSpace { get; }
        bool NotEmpty { get; }
        /// <summary>
        /// In FlatTextBox the boxed type follows Type: a string, int, decimal or DateTime.
        /// </summary>
        object Value { get; set; }
        object DefaultValue { get; set; }
        bool IsNullWhiteOrZero();
        bool AutoTrim { get; set; }
        bool IsDefaultValue { get; }
        int TextLength { get; }
        bool MultiLine { get; set; }
        int MaxLength { get; set; }
        bool UpperCaseOnly { get; set; }
        int SelectionStart { get; set; }
        /// <summary>
        /// Write-only; the height is the measured height of one line in the current font times this
        /// count.
        /// </summary>
        int HeightInLines { set; }
        int Height { get; set; }
        FlatTextBoxType Type { get; set; }
        int IntegerValue { get; set; }
        bool HasValue { get; }
        decimal DecimalValue { get; set; }
        DateTime DateValue { get; set; }
        bool ReadOnly { get; set; }
        bool AutoGrow { get; set; }
        TextBox TextBox { get; }
        ScrollBars ScrollBars { get; set; }
        /// <summary>
        /// Raised only when the typed value differs from the last value recorded.
        /// </summary>
        event ValueChangedEventHandler ValueChanged;
        event EventHandler TextChanged;
        event ValueChangedEventHandler AutoGrowSizeChanged;
        void SelectAll();
        void SelectNone();
        bool AutoComplete { get; set; }
        Dictionary<string, Guid> AutoCompleteList { get; set; }
    }
}
