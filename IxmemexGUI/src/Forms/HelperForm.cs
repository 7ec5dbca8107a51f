/*
 * Shows a side panel next to an input form while a particular text box inside it has focus. The
 * form and the text box are linked through the InputForm and InputBox properties, which unhook the
 * old object's events and hook the new one's. Entering the text box places the panel beside the
 * input form and shows it; leaving hides it; resizing the input form moves it again. Closing the
 * input form hides and disposes the panel, and Dispose drops both links.
 */
using System;
using System.Windows.Forms;
using Norlania.GUI;

namespace Ixmemex.GUI.Forms
{
    /// <summary>
    /// Een helper form is een form gelinkt aan een inputbox, waarbij de helper form naast het invoerformulier wordt getekend.
    /// </summary>
    public class HelperForm : IxmemexForm, IDisposable
    {
        protected Form _inputForm;
        protected FlatTextBox _inputBox;
        /// <summary>
        /// The handlers are kept as fields so the exact same delegate instance can be unsubscribed
        /// when the linked form or text box is replaced.
        /// </summary>
        protected EventHandler _formResizeHandler;
        protected FormClosingEventHandler _formClosingHandler;
        protected EventHandler _textBoxEnterHandler;
        protected EventHandler _textBoxLeaveHandler;
        public IWin32Window WindowOwner;

        public HelperForm()
        {
            ControlBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.Manual;
        }

        public Form InputForm
        {
            get => _inputForm;
            set
            {
                // The previous input form is unhooked first, so swapping forms never leaves this
                // helper listening to an old form; assigning null just disconnects it.
                if (_inputForm != null)
                {
                    _inputForm.ResizeEnd -= _formResizeHandler;
                    _inputForm.FormClosing -= _formClosingHandler;
                }

                _inputForm = value;

                if (_inputForm != null)
                {
                    if (_formResizeHandler == null)
                        _formResizeHandler = OnInputFormResizeEnd;

                    if (_formClosingHandler == null)
                        _formClosingHandler = OnInputFormClosing;

                    _inputForm.ResizeEnd += _formResizeHandler;
                    _inputForm.FormClosing += _formClosingHandler;
                }
            }
        }

        public virtual FlatTextBox InputBox
        {
            get => _inputBox;
            set
            {
                if (_inputBox != null)
                {
                    _inputBox.TextBox.Enter -= _textBoxEnterHandler;
                    _inputBox.TextBox.Leave -= _textBoxLeaveHandler;
                }

                _inputBox = value;

                // Focus events come from the inner TextBox of the FlatTextBox, so they are hooked
                // there rather than on the wrapper control.
                if (_inputBox != null)
                {
                    if (_textBoxEnterHandler == null)
                        _textBoxEnterHandler = OnInputBoxEnter;

                    if (_textBoxLeaveHandler == null)
                        _textBoxLeaveHandler = OnInputBoxLeave;

                    _inputBox.TextBox.Enter += _textBoxEnterHandler;
                    _inputBox.TextBox.Leave += _textBoxLeaveHandler;
                }
            }
        }

        protected virtual void OnInputBoxLeave(object sender, EventArgs e)
        {
            Hide();
        }


        protected virtual void OnInputBoxEnter(object sender, EventArgs e)
        {
            // Nothing is shown once the input form or this helper is gone, or while the text box
            // is read-only.
            if (_inputForm == null || _inputForm.IsDisposed || IsDisposed)
                return;
            else if (_inputBox.ReadOnly)
                return;

            MoveInputForm();

            Visible = false;

            if (WindowOwner == null)
                Show();
            else
                Show(WindowOwner);

            // Focus is handed back to the input form after Show, because showing the helper would
            // otherwise take activation away from the text box the user is typing in.
            _inputForm.Focus();
            _inputForm.Select();
        }


        /// <summary>
        /// The helper lives and dies with its input form: closing that form disposes this one too.
        /// </summary>
        protected void OnInputFormClosing(object sender, FormClosingEventArgs e)
        {
            Hide();
            Dispose();
        }


        protected void OnInputFormResizeEnd(object sender, EventArgs e)
        {
            MoveInputForm();
        }

        /// <summary>
        /// Declared with new, so a call through a Form reference reaches only base.Dispose. Because
        /// the class lists IDisposable again, calls through IDisposable, such as a using block, do
        /// reach this version.
        /// </summary>
        new public void Dispose()
        {
            base.Dispose();

            if (_inputForm != null)
            {
                _inputForm.ResizeEnd -= OnInputFormResizeEnd;
                _inputForm.FormClosing -= OnInputFormClosing;
                _inputForm = null;
            }

            if (_inputBox != null)
            {
                _inputBox.TextBox.Enter -= OnInputBoxEnter;
                _inputBox.TextBox.Leave -= OnInputBoxLeave;
                _inputBox = null;
            }
        }


        /// <summary>
        /// Makes sure that no part of your HelperForm is outside your screen.
        /// </summary>
        private void MoveInputForm()
        {
            // Places the helper to the right of the input form, or on its left when the right side
            // would overflow the screen's working area and there is room on the left. Example: an
            // input form from 800 to 1700 on a screen ending at 1920, with the helper 300 wide:
            // 1700 + 300 > 1920 and 800 - 300 > 0, so Left becomes 500.
            var left = _inputForm.Right;

            // Set new width so it doesn't go off the screen
            Width = _x500;

            var screen = Screen.FromControl(_inputForm).WorkingArea;
            if (_inputForm.Right + Width > screen.Right && _inputForm.Left - Width > screen.Left)
                left = _inputForm.Left - Width;

            Left = left;
            Top = _inputForm.Top;

            // The height follows the input form but never drops below MinHeight, which is 0 unless
            // a caller sets it.
            Height = Math.Max(_inputForm.Height, MinHeight);
        }

        public int MinHeight { get; set; }
    }
}
