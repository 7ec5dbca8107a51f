/*
 * Draws a strip of rounded tabs along the top and shows the selected tab's panel as the only
 * visible child. Tab items (text, colors, panel) live in a list, and the selected and hovered
 * indexes decide how each tab is painted. Mouse handlers turn an x position into a tab index by
 * dividing by _actualTabWidth, which OnPaint recomputes, so hit testing uses the width from the
 * most recent paint. Selecting a tab repaints the affected areas, swaps the panel through
 * SetPanel, then raises TabChangedEvent with the previous index. The removal methods only adjust
 * the list and the selected index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Norlania.GUI
{
    public class NorlaniaTab : IxmemexControl, IEnumerable<ITabItem>
    {
        /// <summary>
        /// Assigned again in the constructor with the DPI-scaled value, which a readonly field
        /// allows.
        /// </summary>
        private readonly int TabHeight = 25;
        /// <summary>
        /// Stays 0 until the first paint; the mouse handlers test for 0 before dividing by it.
        /// </summary>
        private int _actualTabWidth;
        private int _selectedTab;
        /// <summary>
        /// -1 means the pointer is over no tab.
        /// </summary>
        private int _hoveredTab;
        private List<ITabItem> _tabItems;
        private Region _lastPaintedLinesRegion = null;

        public event TabChangedEventHandler TabChangedEvent;

        public NorlaniaTab()
        {
            DoubleBuffered = true;
            _tabItems = new List<ITabItem>();
            // A placeholder tab, so index 0 is valid before any AddTab call. Tabs added later come
            // after it unless Clear is called first.
            _tabItems.Add(new TabItem());
            _selectedTab = 0;
            _hoveredTab = -1;
            TabWidth = DpiAwareY(200);
            TabHeight = DpiAwareX(25);
        }

        SolidBrush _solidBlack = new SolidBrush(Color.Black);
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if(this._tabItems.Count == 0 || this._selectedTab >= _tabItems.Count)
                return;
            Pen linesPen = new Pen(Color.LightGray, 1f);

            e.Graphics.SmoothingMode = SmoothingMode.HighSpeed;
            
            Brush b;
            Point[] curvePoints = { new Point(), 
                                    new Point(), 
                                    new Point(), 
                                    new Point()
                                  };

            // first, paint the background of the selected tab
            b = new SolidBrush(_tabItems[_selectedTab].BackColor);
            // The body is filled with the selected tab's BackColor, starting one pixel above the
            // strip's bottom, so the selected tab runs into the body.
            e.Graphics.FillRectangle(b, 0, TabHeight - 1, Width, Height);

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            // define how wide we want each tab to be.
            _actualTabWidth = Math.Max(1, Math.Min(TabWidth, ClientSize.Width / _tabItems.Count));
            // Each tab's outline runs up the left edge, curves into the top edge, then curves down
            // the right edge. The outline is copied before CloseFigure, so the drawn border has no
            // bottom line while the fill is closed.
            for (int i = 0; i < _tabItems.Count; i++)
            {
                GraphicsPath path = new GraphicsPath();
                curvePoints[0].X = i*_actualTabWidth;
                curvePoints[0].Y = 5;
                curvePoints[1].X = i*_actualTabWidth + 1;
                curvePoints[1].Y = 2;
                curvePoints[2].X = i*_actualTabWidth + 2;
                curvePoints[2].Y = 1;
                curvePoints[3].X = i*_actualTabWidth + 5;
                curvePoints[3].Y = 0;
                path.AddLine(i*_actualTabWidth, TabHeight, i*_actualTabWidth, 5);
                path.AddCurve(curvePoints);
                path.AddLine(i*_actualTabWidth + 5, 0, (i + 1)*_actualTabWidth - 5, 0);
                curvePoints[0].X = (i + 1)*_actualTabWidth - 5;
                curvePoints[0].Y = 0;
                curvePoints[1].X = (i + 1)*_actualTabWidth - 2;
                curvePoints[1].Y = 1;
                curvePoints[2].X = (i + 1)*_actualTabWidth - 1;
                curvePoints[2].Y = 2;
                curvePoints[3].X = (i + 1)*_actualTabWidth;
                curvePoints[3].Y = 5;
                path.AddCurve(curvePoints);
                path.AddLine((i + 1)*_actualTabWidth, 5, (i + 1)*_actualTabWidth, TabHeight);

                GraphicsPath lines = (GraphicsPath) path.Clone();
                path.CloseFigure();

                // The selected tab fades from white to its BackColor and a hovered tab from white
                // to its TabColor; other tabs are filled solid with TabColor.
                if (i == _selectedTab)
                {
                    b = new LinearGradientBrush(new Rectangle(0, 0, _actualTabWidth, TabHeight + 2), Color.White, _tabItems[i].BackColor, LinearGradientMode.Vertical);
                }
                else if (i == _hoveredTab)
                {
                    b = new LinearGradientBrush(new Rectangle(0, 0, _actualTabWidth, TabHeight + 2), Color.White, _tabItems[i].TabColor, LinearGradientMode.Vertical);
                }
                else
                {
                    b = new SolidBrush(_tabItems[i].TabColor);
                }
                e.Graphics.FillPath(b, path);
                e.Graphics.DrawPath(linesPen, lines);

                // draw text
                RectangleF stringBound = new RectangleF(new PointF(i*_actualTabWidth + 5, 5),
                                                        new SizeF(_actualTabWidth - 10, TabHeight - 5));
                string s = _tabItems[i].Text;
                var font = i == _selectedTab ? IxmemexFonts.SelectedTabFont : IxmemexFonts.TabFont;
                float length = e.Graphics.MeasureString(_tabItems[i].Text, font).Width;
                // While the text is too wide, it drops four characters, trims trailing spaces and
                // dots, and appends "..". For "Settings" this gives "Sett..", then "Se..", then
                // "..", at which point only the first character "S" is drawn.
                while (length > stringBound.Width)
                {
                    s = s.Substring(0, Math.Max(0, s.Length - 4)).TrimEnd(new []{' ', '.'});
                    s += "..";
                    length = e.Graphics.MeasureString(s, font).Width;
                    if (s.Length <= 2)
                    {
                        // last resort
                        s = _tabItems[i].Text.First().ToString();
                        break;
                    }
                }

                e.Graphics.DrawString(s, font, _solidBlack, stringBound);
            }

            // The baseline is drawn on both sides of the selected tab but not under it, which
            // leaves the selected tab open into the body.
            e.Graphics.DrawLine(linesPen, 0, TabHeight, _selectedTab*_actualTabWidth, TabHeight);
            e.Graphics.DrawLine(linesPen, (_selectedTab + 1)*_actualTabWidth,
                                TabHeight, Width, TabHeight);

            // These points trace the body border down the left side, across the bottom and up the
            // right side.
            curvePoints[0].X = 0;
            curvePoints[0].Y = TabHeight;
            curvePoints[1].X = 0;
            curvePoints[1].Y = Height - 1;
            curvePoints[2].X = Width - 1;
            curvePoints[2].Y = Height - 1;
            curvePoints[3].X = Width - 1;
            curvePoints[3].Y = TabHeight;

            // track the parts we paint
            _lastPaintedLinesRegion =
              new Region(new Rectangle(0, Height - 2, Width, 2));
            _lastPaintedLinesRegion.Union(new Rectangle(Width - 2, 0, 2, Height));

            e.Graphics.DrawLines(linesPen, curvePoints);

            // Attaches the selected panel during painting if it has not been added as a child yet.
            if (Controls.Count == 0 && _tabItems[_selectedTab].Panel != null)
                SetPanel();

            linesPen.Dispose();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Invalidate();
            Update();
        }

        /// <summary>
        /// Clicks below the strip are ignored. With tabs 166 wide, x = 400 gives index 2, and
        /// SelectTab clamps indexes to the last tab.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Y > TabHeight || _actualTabWidth == 0)
                return;
            SelectTab(e.X / _actualTabWidth);
        }

        /// <summary>
        /// The index is clamped to the valid range, and reselecting the current tab does nothing.
        /// The old tab, the new tab and the body are repainted before the panel is swapped, and the
        /// event fires last, so handlers already see the new panel.
        /// </summary>
        private void SelectTab(int newSelection)
        {
            var previousTab = _selectedTab;

            if (newSelection >= _tabItems.Count)
                newSelection = _tabItems.Count - 1;

            if (newSelection < 0)
                newSelection = 0;

            if (newSelection == _selectedTab)
                return;

            _selectedTab = newSelection;

            Region invalidRegion = new Region(new Rectangle(previousTab * _actualTabWidth, 0, _actualTabWidth, TabHeight));
            invalidRegion.Union(new Region(new Rectangle(newSelection * _actualTabWidth, 0, _actualTabWidth, TabHeight)));
            invalidRegion.Union(new Region(new Rectangle(0, TabHeight - 1, Width, Height)));
            Invalidate(invalidRegion);
            Update();

            SetPanel();
            TriggerTabChangedEvent(previousTab);
        }

        private void TriggerTabChangedEvent(int previousSelection)
        {
            if (TabChangedEvent != null)
            {
                TabChangedEvent(this, new TabChangedEventArgs(previousSelection));
            }
        }

        /// <summary>
        /// Hides every child, then shows the selected panel, adding it on first use. The panel is
        /// placed 15 pixels below the strip with a 5-pixel margin, anchored to all four sides and
        /// focused. With TabHeight 25 and Height 300, it gets Top 40 and Height 245.
        /// </summary>
        public void SetPanel()
        { 
            foreach (Control oChild in Controls)
                oChild.Visible = false;

            IxmemexControl panel = _tabItems[_selectedTab].Panel;
            if (panel != null)
            {
                if (Controls.Contains(panel))
                    panel.Visible = true;
                else
                    Controls.Add(panel);

                panel.Top = TabHeight + 15;
                panel.Left = 5;
                panel.Width = Width - 10;
                panel.Height = Height - TabHeight - 30;
                panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                panel.Focus();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if(e.Y > TabHeight || _actualTabWidth == 0)
            {
                SetHoveredTab(-1);
                return;
            }
            SetHoveredTab(e.X / _actualTabWidth);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            SetHoveredTab(-1);
        }

        /// <summary>
        /// An index past the last tab counts as no hover. Only the old and new tab rectangles are
        /// repainted.
        /// </summary>
        private void SetHoveredTab(int newHoveredTab)
        {
            if (newHoveredTab >= _tabItems.Count)
                newHoveredTab = -1;

            if (newHoveredTab == _hoveredTab)
                return;
            Region invalidRegion = new Region(new Rectangle(_hoveredTab * _actualTabWidth, 0, _actualTabWidth, TabHeight + 2));
            _hoveredTab = newHoveredTab;
            if (_hoveredTab >= 0)
            {
                invalidRegion.Union(new Region(new Rectangle(_hoveredTab * _actualTabWidth, 0, _actualTabWidth, TabHeight + 2)));
            }
            Invalidate(invalidRegion);
            Update();
        }

        public int SelectedTab
        {
            get { return _selectedTab; }
            set { SelectTab(value); }
        }

        /// <summary>
        /// Matches panels by reference and selects the first tab that holds this panel; if none
        /// holds it, nothing changes.
        /// </summary>
        public void SelectTab(IxmemexControl panel)
        {
            for (int i = 0; i < _tabItems.Count; i++)
            {
                if (_tabItems[i].Panel == panel)
                {
                    SelectTab(i);
                    return;
                }
            }
        }

        public void SelectFirstTab()
        {
            SelectTab(0);
        }

        /// <summary>
        /// Evaluated lazily each time it is enumerated; tabs without a panel yield null.
        /// </summary>
        public IEnumerable<IxmemexControl> Panels
        {
            get { return _tabItems.Select(tabItem => tabItem.Panel); }
        }

        public IxmemexControl GetPanel(int tab)
        {
            if (tab < 0 || tab >= TabCount)
                throw new ArgumentException("NorlaniaTab.GetPanel: Invalid tab number.");

            return _tabItems[tab].Panel;
        }

        public bool IsFirstTabSelected()
        {
            return (_tabItems.Count > 0) && (_selectedTab == 0);
        }

        public bool IsLastTabSelected()
        {
            return (_tabItems.Count > 0) && (_selectedTab == _tabItems.Count - 1);
        }

        public int TabWidth { get; set; }

        /// <summary>
        /// Leaves panels that were already added among the child controls, and does not repaint.
        /// </summary>
        public void Clear()
        {
            _tabItems.Clear();
            _selectedTab = 0;
        }

        /// <summary>
        /// Gives the panel the tab's BackColor, so it matches the body that OnPaint fills.
        /// </summary>
        public void AddTab(ITabItem tab)
        {
            _tabItems.Add(tab);
            if(tab.Panel != null)
                tab.Panel.BackColor = tab.BackColor;
        }

        /// <summary>
        /// Throws when the list is empty, because index 0 is then out of range.
        /// </summary>
        public ITabItem GetTab()
        {
            ITabItem[] items = _tabItems.ToArray();
            return items[_selectedTab];
        }

        public ITabItem this[int index] 
        {
            get { return _tabItems[index]; }
        }

        /// <summary>
        /// Removing the selected tab selects the one before it; removing an earlier tab keeps the
        /// same tab selected.
        /// </summary>
        public void RemoveTab(int index)
        {
            // With tab 3 selected, removing tab 1 selects tab 2. Removing the selected tab 0 keeps
            // index 0.
            if (_selectedTab == index)
            {
                _selectedTab = Math.Max(index - 1, 0);
            }
            else if (index < _selectedTab)
            {
                _selectedTab--;
            }
            _tabItems.RemoveAt(index);
        }

        /// <summary>
        /// The selected index is kept, and the panel's BackColor is not set here as it is in
        /// AddTab.
        /// </summary>
        public void ReplaceTab(int index, ITabItem tab)
        {
            _tabItems.RemoveAt(index);
            _tabItems.Insert(index, tab);
        }

        /// <summary>
        /// Removes the last tab. If it was selected, the new last tab becomes selected. Throws when
        /// the list is empty.
        /// </summary>
        public void RemoveTab()
        {
            if (_selectedTab == _tabItems.Count - 1)
            {
                _selectedTab = Math.Max(_tabItems.Count - 2, 0);
            }
            _tabItems.RemoveAt(_tabItems.Count - 1);
        }

        /// <summary>
        /// Removes count tabs from the end; removing as many as exist, or more, clears the list.
        /// With 5 tabs and tab 4 selected, removing 2 selects tab 2.
        /// </summary>
        public void RemoveTabs(int count)
        {
            if (count >= _tabItems.Count)
            {
                Clear();
            }
            else
            {
                if (_selectedTab >= _tabItems.Count - count)
                {
                    _selectedTab = _tabItems.Count - count - 1;
                }
                _tabItems.RemoveRange(_tabItems.Count - count, count);
            }
        }

        public int TabCount
        {
            get { return _tabItems.Count; }
        }

        public IEnumerator<ITabItem> GetEnumerator()
        {
            return _tabItems.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _tabItems.GetEnumerator();
        }
    }

    /// <summary>
    /// The constructors chain down to the last one, with defaults "Caption", white, and a tab color
    /// equal to the back color. A panel is anchored top-left and undocked here; SetPanel later
    /// anchors it to all sides.
    /// </summary>
    public class TabItem : ITabItem
    {
        public string _text;
        public IxmemexControl _panel;

        public TabItem() : this("Caption")
        {
        }

        public TabItem(string text) : this(text, Color.White)
        {
        }

        public TabItem(string text, Color backColor) : this(text, backColor, null)
        {}

        public TabItem(string text, IxmemexControl panel) : this(text, Color.White, panel)
        {
        }

        public TabItem(string text, Color backColor, IxmemexControl panel) : this(text, backColor, backColor, panel)
        {
        }

        public TabItem(string text, Color backColor, Color tabColor, IxmemexControl panel)
        {
            Text = text;
            BackColor = backColor;
            TabColor = tabColor;
            Panel = panel;

            if (Panel != null)
            {
                Panel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                Panel.Dock = DockStyle.None;
            }
        }

        public string Text { get { return _text; } set { _text = value; } }

        public Color BackColor { get; set; }

        public Color TabColor { get; set; }

        public IxmemexControl Panel
        {
            get { return _panel; }
            set { _panel = value; }
        }
    }

    /// <summary>
    /// Carries only the previous index; the new one is read from SelectedTab on the sender.
    /// </summary>
    public class TabChangedEventArgs : EventArgs
    {
        private readonly int _previousSelectedTab;

        public TabChangedEventArgs(int previousSelectedTab)
        {
            _previousSelectedTab = previousSelectedTab;
        }

        public int PreviousSelectedTab
        {
            get { return _previousSelectedTab; }
        }
    }
}
