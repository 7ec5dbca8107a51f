/*
 * Wraps a CheckBoxList and adds two links at the top that check or uncheck every box; most members
 * pass straight through to the inner list. Adding the filling list first and the two top-docked
 * links after it lets the links take a strip at the top while the list fills the rest. Each Add
 * calls SetControlsLayout, which grows the control to fit the rows only when AutoGrow is set.
 */
using Internationalization;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Norlania.GUI
{
    public class CheckBoxListWithCheckAll : IxmemexControl
    {
        protected CheckBoxList _checkBoxList;
        protected LinkLabel _linkCheckAll;
        protected LinkLabel _linkUncheckAll;

        /// <summary>
        /// Read only in SetControlsLayout, so a change takes effect at the next Add.
        /// </summary>
        public bool AutoGrow = false;

        public CheckBoxListWithCheckAll()
        {
            _checkBoxList = new CheckBoxList()
            {
                Dock = DockStyle.Fill
            };
            Controls.Add(_checkBoxList);

            _linkUncheckAll = new LinkLabel()
            {
                Dock = DockStyle.Top,
                Text = "Alles uitvinken".T(),
                AutoSize = true
            };
            _linkUncheckAll.Click += OnLinkUncheckAllClick;
            Controls.Add(_linkUncheckAll);

            _linkCheckAll = new LinkLabel()
            {
                Dock = DockStyle.Top,
                Text = "Alles aanvinken".T(),
                AutoSize = true
            };
            _linkCheckAll.Click += OnLinkCheckAllClick;
            Controls.Add(_linkCheckAll);


            SetControlsLayout();
        }

        protected virtual void SetControlsLayout()
        {
             // Space reserved above the rows for the two links.
             var gap = DpiAwareY(40);

            // Assumes 20 units per row, so 4 boxes give _y5 + DpiAwareY(80), and the new Height is
            // that plus DpiAwareY(40).
            var controlsHeight = _y5 + DpiAwareY(_checkBoxList.CheckBoxes.Count * 20);
            if (AutoGrow)
            {
                Height = gap + controlsHeight;
            }
        }

        private void OnLinkCheckAllClick(object sender, System.EventArgs e)
        {
            CheckAll();
        }

        private void OnLinkUncheckAllClick(object sender, System.EventArgs e)
        {
            UncheckAll();
        }

        public void Clear()
        {
            _checkBoxList.Clear();
        }

        public void Add(string text, object tag)
        {
            _checkBoxList.Add(text, tag);
            SetControlsLayout();
        }

        public List<object> CheckedItems
        {
            get { return _checkBoxList.CheckedItems; }
        }

        public ICollection<CheckBox> CheckBoxes
        {
            get { return _checkBoxList.CheckBoxes; }
        }

        public bool IsChecked
        {
            get { return _checkBoxList.IsChecked; }
        }

        public void DisableAll()
        {
            _checkBoxList.DisableAll();
            // The links are hidden while the boxes are disabled, so the user cannot bulk-check
            // them; code can still call CheckAll.
            _linkCheckAll.Visible = false;
            _linkUncheckAll.Visible = false;
        }

        public void EnableAll()
        {
            _checkBoxList.EnableAll();
            _linkCheckAll.Visible = true;
            _linkUncheckAll.Visible = true;
        }

        public void UncheckAll() => _checkBoxList.UncheckAll();

        public void CheckAll() => _checkBoxList.CheckAll();

        public void Check(object tag) => _checkBoxList.Check(tag);

        public void Uncheck(object tag) => _checkBoxList.Uncheck(tag);
    }
}
