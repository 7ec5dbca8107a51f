/*
 * Shows a vertical stack of flat check boxes inside a scrollable base panel, each holding a
 * caller-supplied tag object, so callers can read back the tags of the checked boxes instead of
 * their texts. Add places each new box one row below the previous one, using the number of boxes
 * already in _checkBoxes, and attaches it to the content panel. _checkBoxes is the record that the
 * queries and bulk operations use, and Clear empties it together with the content panel so
 * placement restarts at the top. A change on any box is passed on through ItemCheckedChanged, with
 * that box as the sender.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Norlania.GUI
{
    public class CheckBoxList : NorlaniaScrollablePanel
    {
        public event System.EventHandler ItemCheckedChanged = null;

        /// <summary>
        /// Row height used for both placement and auto height; the constructor replaces the initial
        /// value with the base class's _y20.
        /// </summary>
        int _checkBoxHeight = 20;
        /// <summary>
        /// Boxes in insertion order; a box's index here decides its Top when it is added.
        /// </summary>
        List<CheckBox> _checkBoxes = new List<CheckBox>();
        /// <summary>
        /// When true, SetHeight resizes the whole control to fit every row.
        /// </summary>
        bool _autoHeight = false;

        public CheckBoxList()
        {
            _checkBoxHeight = _y20;
        }

        public void Clear()
        {
            ClearContentPanel();
            _checkBoxes.Clear();
        }

        public void Add(string text, object tag)
        {
            // Top is computed before the new box is added to the list, so the first box sits at 0
            // and the third at 2 * row height (40 with a row height of 20); UseMnemonic false
            // shows an ampersand in the text literally.
            var checkBox = new CheckBox()
            {
                UseMnemonic = false,
                Text = text,
                Tag = tag,
                FlatStyle = FlatStyle.Flat,
                Width = ClientSize.Width,
                Top = _checkBoxes.Count * _checkBoxHeight,
                Height = _checkBoxHeight,
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
            };
            checkBox.CheckedChanged += OnCheckBoxCheckedChanged;
            _checkBoxes.Add(checkBox);
            // Runs after the list append so the count used for auto height includes the new box.
            SetHeight();
            AddControl(checkBox);
        }

        private void OnCheckBoxCheckedChanged(object sender, System.EventArgs e)
        {
            // The sender passed on is the individual CheckBox, so handlers can read its Tag or
            // Checked state.
            if (ItemCheckedChanged == null)
                return;

            ItemCheckedChanged(sender, e);
        }

        public List<object> CheckedItems
        {
            get
            {
                // A new list is built on every read, in insertion order; null or repeated tags are
                // returned as stored.
                List<object> items = new List<object>();

                foreach (var checkBox in _checkBoxes)
                {
                    if (checkBox.Checked)
                    {
                        items.Add(checkBox.Tag);
                    }
                }

                return items;
            }
        }

        public ICollection<CheckBox> CheckBoxes
        {
            // Returns the live internal list, not a copy, so changes made through it are seen by
            // every other member.
            get { return _checkBoxes; }
        }

        public bool IsChecked
        {
            get
            {
                // Stops at the first checked box; an empty list gives false.
                foreach (var checkBox in _checkBoxes)
                {
                    if (checkBox.Checked) return true;
                }

                return false;
            }
        }

        public void UncheckAll()
        {
            // Setting Checked raises CheckedChanged only for boxes whose state actually changes,
            // so ItemCheckedChanged fires once per changed box.
            foreach (var checkBox in _checkBoxes)
            {
                checkBox.Checked = false;
            }
        }

        public void CheckAll()
        {
            foreach (var checkBox in _checkBoxes)
            {
                checkBox.Checked = true;
            }
        }
        public void EnableAll()
        {
            foreach (var checkBox in _checkBoxes)
            {
                checkBox.Enabled = true;
            }
        }
        public void DisableAll()
        {
            foreach (var checkBox in _checkBoxes)
            {
                checkBox.Enabled = false;
            }
        }

        public void Check(object tag) => SetChecked(tag, true);

        public void Uncheck(object tag) => SetChecked(tag, false);

        private void SetChecked(object tag, bool value)
        {
            // A null tag does nothing, because Equals is called on the tag itself.
            if (tag == null)
                return;

            // Matches with tag.Equals, so every box with an equal tag is updated, and a tag with
            // no match changes nothing.
            var checkBoxesToBeUpdated = _checkBoxes.Where(checkBox => tag.Equals(checkBox.Tag));
            foreach (var chk in checkBoxesToBeUpdated)
            {
                chk.Checked = value;
            }
        }

        public bool AutoHeight
        {
            get
            {
                return _autoHeight;
            }
            set
            {
                _autoHeight = value;
                // Resizes immediately when switched on; switching off leaves the current height as
                // it is.
                SetHeight();
            }
        }

        private void SetHeight()
        {
            if(_autoHeight)
            {
                // With 3 boxes and a row height of 20 the height becomes 60 plus _y10.
                Height = _checkBoxes.Count * _checkBoxHeight + _y10;
            }
        }
    }
}
