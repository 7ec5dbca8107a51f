/*
 * Keeps an ordered list of form controls and makes the Return key move input focus from one entry
 * to the next. Every IList method that puts a control into the list hooks its key events first,
 * and every method that takes one out unhooks them. A plain Panel counts as one entry whose direct
 * children share its key handling. On Return, the KeyDown handler finds the entry that holds focus
 * and hands focus to the following one. FocusControl skips entries that cannot take focus, and
 * inside a panel it prefers the checked radio button.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;

namespace Norlania.GUI
{
    public class EnterControlList : IList<Control>
    {
        /// <summary>
        /// The order of this list is the order in which Return moves focus.
        /// </summary>
        private readonly List<Control> _list;
        /// <summary>
        /// Created once in the constructor and bound to this instance, so every control is hooked
        /// to the same handler objects.
        /// </summary>
        private readonly KeyEventHandler _keyDownEventHandler;
        private readonly KeyPressEventHandler _keyPressEventHandler;

        public EnterControlList()
        {
            _list = new List<Control>();
            _keyDownEventHandler = OnControlKeyDown;
            _keyPressEventHandler = OnControlKeyPress;
        }

        /// <summary>
        /// KeyDown is always hooked. KeyPress is hooked only on single-line text boxes, so their
        /// Enter and Tab characters can be swallowed. For a control whose exact type is Panel, the
        /// direct children present at the time of the call get KeyDown, because focus sits in a
        /// child and not in the panel.
        /// </summary>
        private void AddKeyEventsToControl(Control control)
        {
            control.KeyDown += _keyDownEventHandler;
            if (IsSingleLineTextBox(control))
            {
                control.KeyPress += _keyPressEventHandler;
            }
            else if (IsPanel(control))
            {
                foreach (Control child in control.Controls)
                {
                    child.KeyDown += _keyDownEventHandler;
                }
            }
        }

        /// <summary>
        /// Mirrors AddKeyEventsToControl branch by branch. A delegate built from the same method on
        /// the same instance compares equal to the one that was added, so it is detached.
        /// </summary>
        private void RemoveKeyEventsFromControl(Control control)
        {
            control.KeyDown -= OnControlKeyDown;
            if (IsSingleLineTextBox(control))
            {
                control.KeyPress -= OnControlKeyPress;
            }
            else if (IsPanel(control))
            {
                foreach (Control child in control.Controls)
                {
                    child.KeyDown -= OnControlKeyDown;
                }
            }
        }

        /// <summary>
        /// Only marks characters as handled so the text box does not act on them; moving focus is
        /// left to OnControlKeyDown.
        /// </summary>
        private void OnControlKeyPress(object sender, KeyPressEventArgs e)
        {
            // swallow graphical enters (see http://social.msdn.microsoft.com/forums/en-US/winforms/thread/7a8c93fd-f911-4f12-901a-548639474192/)
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
            }

            // swallow the annoying tab sound
            if (e.KeyChar == '\t')
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Nothing happens when no entry has focus (-1) or when the focused entry is the last one
        /// (index Count - 1), so Return never wraps around to the start.
        /// </summary>
        private void OnControlKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                int control = GetFocusedControl();
                if (control < 0)
                    return;
                if (control >= Count - 1)
                    return;
                // A text box that accepts Return keeps focus until its text already ends with an
                // empty line. The text is checked as it stands when the key goes down, so
                // "a\r\n\r\n" moves focus on and "a\r\n" does not.
                if (IsMultiLineTextBox(control))
                {
                    if ((this[control] is TextBox && ((TextBox)this[control]).Text.EndsWith("\r\n\r\n")) || 
                        (this[control] is FlatTextBox && ((FlatTextBox)this[control]).Text.EndsWith("\r\n\r\n")))
                    {
                        FocusControl(control + 1);
                    }
                }
                else
                    FocusControl(control + 1);
            }
        }

        public void FocusFirstControl()
        {
            if(_list.Count == 0)
                return;
            FocusControl(0);
        }

        /// <summary>
        /// When nothing is focused, GetFocusedControl returns -1, so this focuses entry 0. Going
        /// past the end is ignored by FocusControl.
        /// </summary>
        public void FocusNextControl()
        {
            FocusControl(GetFocusedControl() + 1);
        }

        /// <summary>
        /// Linear scan that returns the first entry that has focus itself or, for a plain Panel,
        /// has a focused direct child; in the child case the panel's index is returned. Returns -1
        /// when nothing in the list is focused.
        /// </summary>
        private int GetFocusedControl()
        {
            for (int control = 0; control < Count; control++)
            {
                if (this[control].Focused)
                {
                    return control;
                }
                if (IsPanel(control))
                {
                    foreach (Control child in this[control].Controls)
                    {
                        if (child.Focused)
                        {
                            return control;
                        }
                    }
                }
            }
            return -1;
        }

        private bool IsPanel(int index)
        {
            return IsPanel(this[index]);
        }

        /// <summary>
        /// Compares the exact type, so classes derived from Panel are treated as ordinary controls.
        /// </summary>
        private bool IsPanel(Control control)
        {
            return control.GetType() == typeof(Panel);
        }

        private bool IsMultiLineTextBox(int index)
        {
            return IsMultiLineTextBox(this[index]);
        }

        /// <summary>
        /// Decides by AcceptsReturn, not Multiline. FlatTextBox is judged by its inner TextBox, and
        /// any other control gives false.
        /// </summary>
        private bool IsMultiLineTextBox(Control control)
        {
            TextBox txtControl = null;
            if (control is TextBox)
            {
                txtControl = control as TextBox;
            }
            else if (control is FlatTextBox)
            {
                txtControl = (control as FlatTextBox).TextBox;
            }

            return txtControl?.AcceptsReturn ?? false;
        }

        private bool IsSingleLineTextBox(int index)
        {
            return IsSingleLineTextBox(this[index]);
        }

        /// <summary>
        /// Compares exact types and decides by Multiline, while IsMultiLineTextBox uses
        /// AcceptsReturn. A box with Multiline on and AcceptsReturn off is therefore neither: it
        /// gets no KeyPress hook, and Return moves focus out of it straight away. ChoiceTextBox
        /// always counts as single-line.
        /// </summary>
        private bool IsSingleLineTextBox(Control control)
        {
            if (control.GetType() == typeof(TextBox))
            {
                return !((TextBox)control).Multiline;
            }
            else if (control.GetType() == typeof(FlatTextBox))
            {
                return !((FlatTextBox)control).MultiLine;
            }
            else if (control.GetType() == typeof(ChoiceTextBox))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Out-of-range indexes are ignored. Entries that cannot take focus are skipped forward: if
        /// entries 2 and 3 cannot focus, a request for 2 focuses 4. When the end is reached first,
        /// nothing is focused.
        /// </summary>
        private void FocusControl(int control)
        {
            if (control < 0)
                return;
            if (control >= _list.Count)
                return;

            while (!this[control].CanFocus)
            {
                control++;
                if (control == Count)
                    return;
            }

            // Inside a panel, a checked RadioButton among the direct children gets focus.
            // Otherwise the panel selects its next selectable child, searching forward and into
            // nested controls, ignoring tab stops and without wrapping.
            if (IsPanel(control))
            {
                foreach (Control child in this[control].Controls)
                {
                    if (child.GetType().Equals(typeof(RadioButton)) && ((RadioButton) child).Checked)
                    {
                        child.Select();
                        // Select acts at once; Focus is posted to the control's message queue, so
                        // it runs again after the current key event has been processed.
                        child.BeginInvoke(new MethodInvoker(() => child.Focus()));
                        return;
                    }
                }
                this[control].SelectNextControl(this[control], true, false, true, false);
            }
            else
            {
                this[control].Select();
                this[control].BeginInvoke(new MethodInvoker(() => this[control].Focus()));
            }
        }

        #region IList<Control> Members

        /// <summary>
        /// Events are hooked before the control is stored; the insert and the indexer setter do the
        /// same.
        /// </summary>
        public void Add(Control item)
        {
            AddKeyEventsToControl(item);
            _list.Add(item);
        }

        public int IndexOf(Control item)
        {
            return _list.IndexOf(item);
        }

        public void Insert(int index, Control item)
        {
            AddKeyEventsToControl(item);
            _list.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            RemoveKeyEventsFromControl(_list[index]);
            _list.RemoveAt(index);
        }

        public Control this[int index]
        {
            get
            {
                return _list[index];
            }
            set
            {
                // Assigning the instance already at that index does nothing, so its handlers are
                // not attached a second time.
                if(_list[index] != value)
                {
                    RemoveKeyEventsFromControl(_list[index]);
                    AddKeyEventsToControl(value);
                    _list[index] = value;
                }
            }
        }

        public void Clear()
        {
            foreach (Control control in _list)
            {
                RemoveKeyEventsFromControl(control);
            }
            _list.Clear();
        }

        public bool Contains(Control item)
        {
            return _list.Contains(item);
        }

        public void CopyTo(Control[] array, int arrayIndex)
        {
            _list.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Unhooks even when the item is not in the list; removing a handler that was never
        /// attached is a no-op for events.
        /// </summary>
        public bool Remove(Control item)
        {
            RemoveKeyEventsFromControl(item);
            return _list.Remove(item);
        }

        public IEnumerator<Control> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_list).GetEnumerator();
        }

        #endregion
    }
}
