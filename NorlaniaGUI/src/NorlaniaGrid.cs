/*
 * Implements a custom-painted Windows Forms grid made of a header panel, a content panel, a
 * vertical scrollbar and a strip of corner buttons. Rows live in _allRows. _showableRows is either
 * that same list or a separate filtered list built by Search. AddRow, UpdateRow and DeleteRow keep
 * both lists in step and restart a half-second timer whose handler sorts, reapplies column
 * visibility and repaints. Painting computes column widths once per invalidation, then draws
 * headers, rows, selection, checkboxes and search highlights. Mouse and keyboard handlers keep
 * either one selected row or a shift/drag range, and the clipboard and print paths read the same
 * showable rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Internationalization;

using Norlania.Library;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;

namespace Norlania.GUI
{
    /// <summary>
    /// Grid state is shared between the paint handlers, the input handlers and the refresh timer.
    /// Row indexes stored in fields such as _topRow and _selectedRow always refer to positions in
    /// _showableRows, never in _allRows.
    /// </summary>
    public class NorlaniaGrid
        : IxmemexControl
    {
        /// <summary>
        /// Its three comma-separated parts have the same types and order as SaveSortOrder's column,
        /// ascending and field parameters, and the first value equals SORT_NO_COLUMN.
        /// </summary>
        public static readonly string DEF_SORT_ORDER = "-2,True,-1";

        /// <summary>
        /// CheckedSelection reserves a left strip _widthCheckBoxColumn wide for per-row checkboxes
        /// and shifts every header and cell right by that width. It also enables toggling with
        /// Space and with clicks in the strip. Default draws no checkbox column.
        /// </summary>
        public enum NorlaniaGridStyle : int
        {
            Default = 0,
            CheckedSelection = 2,
        }

        private const int _penWidth = 2;
        /// <summary>
        /// Sort-column sentinels: -2 means no sorting, and Sort returns without reordering for it.
        /// -1 addresses the checkbox pseudo-column, and real column indexes start at 0.
        /// DetermineColumnIndex returns the same values for header clicks.
        /// </summary>
        protected const int SORT_NO_COLUMN = -2;
        private const int SORT_CHECK_COLUMN = -1;

        private VScrollBar _verticalScrollBar;
        private Panel _panelContent;
        private Panel _panelHead;

        private MultiSelectMode _multiSelection;
        protected List<NorlaniaGridColumn> _columns;
        /// <summary>
        /// Reference equality between _showableRows and _allRows is the test used throughout to
        /// know whether a filter is active. When they are the same object, sorting the showable
        /// rows also reorders _allRows. When they differ, _allRows keeps its own order.
        /// </summary>
        protected List<NorlaniaGridRow> _allRows;
        protected List<NorlaniaGridRow> _showableRows;

        private Font _headerFont;
        private StringFormat _alignRight;
        private Brush _headerForeBrush;
        private Brush _headerBackBrush;
        private Brush _contentBackBrush;
        private Brush _contentAlternatingBrush;
        private Brush _selectedBackBrush;
        private Brush _selectedForeBrush;
        private Brush _triangeBackBrush = new SolidBrush(Color.FromArgb(50, Color.LightGray));

        /// <summary>
        /// _topRow mirrors the scrollbar value and is the first row drawn at the top of the content
        /// panel. _selectedRow is reset to 0 whenever the filtered list is rebuilt, because its old
        /// index would point at a different row.
        /// </summary>
        private int _topRow;
        private int _selectedRow;
        protected bool _sortAscending;
        /// <summary>
        /// Selects which sub-field of a NorlaniaGridMultiValueColumn is compared when that column
        /// is sorted; the comparer does not read it for ordinary columns.
        /// </summary>
        protected int _sortedColumn = SORT_NO_COLUMN;
        protected int _sortedField = 0;

        /// <summary>
        /// _mouseDown is true between MouseDown and MouseUp on the content panel, and it turns
        /// MouseMove into drag selection. _columnWidthsInitialized is cleared by data, size and
        /// visibility changes so that the next paint recomputes widths.
        /// </summary>
        private bool _mouseDown = false;
        private bool _columnWidthsInitialized = false;
        private NorlaniaGridStyle _style = NorlaniaGridStyle.Default;
        /// <summary>
        /// When true, the range between _multiSelection.FirstRow and LastRow is the selection, and
        /// _selectedRow is only its moving end. When false, only _selectedRow is selected.
        /// </summary>
        private bool _multiSelectMode = false;

        public event GridClickedEventHandler RowDoubleClicked;
        public event GridClickedEventHandler RowClicked;
        public event System.EventHandler RowSelectionChanged;
        public event System.EventHandler RowCheckChanged;
        public event System.EventHandler SortComplete;
        public event System.EventHandler GridCleared;

        public event EventHandler<ExportEventArgs> ExportToPdfClicked;
        public event EventHandler<ExportEventArgs> ExportToExcelClicked;
        public event EventHandler<ExportEventArgs> PrintClicked;

        /// <summary>
        /// Passed to PrintClicked, ExportToPdfClicked and ExportToExcelClicked. SelectedRowsOnly is
        /// true for the second item of each corner-button menu, and the handler decides which rows
        /// to output, for example by passing the flag to GeneratePrintableDocument.
        /// </summary>
        public class ExportEventArgs
        {
            public bool SelectedRowsOnly = false;
        }

        public NorlaniaGrid()
        {
            // The DPI-dependent sizes are converted before InitializeComponent runs and before
            // _iconColumnWidth is derived, because both read them. The readonly ones can only be
            // reassigned inside the constructor.
            _cornerButtonWidth = DpiAwareX(22);
            _cornerButtonHeight = DpiAwareY(18);

            // DPI-aware initialisatie van private integer velden
            _widthCheckBoxColumn = DpiAwareX(_widthCheckBoxColumn); // 18 1280x1080
            _rowHeight = DpiAwareY(_rowHeight); //18
            _fitSpace = DpiAwareX(_fitSpace); // 5
            _widthCheckBox = DpiAwareX(_widthCheckBox); // 14
            _heightCheckBox = DpiAwareY(_heightCheckBox); // 14
                                                          // Tot hier

            _fontAwesomeIconSize = DpiAwareX(16);
            // The icon column width is the icon size plus the cell padding, so 16 and 5 give 21.
            _iconColumnWidth = _fontAwesomeIconSize + _fitSpace;

            InitializeComponent();

            // The selection uses system brushes so selected rows follow the Windows highlight
            // colours. Each of the four colour properties below creates its own SolidBrush in its
            // setter, so assigning them here also initialises _headerForeBrush and the three other
            // brushes.
            _selectedBackBrush = SystemBrushes.Highlight;
            _selectedForeBrush = SystemBrushes.HighlightText;

            HeaderForeColor = Color.Black;
            HeaderBackColor = SystemColors.AppWorkspace;
            ContentBackColor = Color.White;
            ContentAlternatingColor = Color.WhiteSmoke;

            _panelContent.BackColor = ContentBackColor;
            _columns = new List<NorlaniaGridColumn>();
            _allRows = new List<NorlaniaGridRow>();
            // The grid starts unfiltered, with both names referring to one list. AddRow,
            // UpdateRow, DeleteRow and Search rely on this to decide whether a second list must be
            // updated.
            _showableRows = _allRows;
            _topRow = 0;
            _selectedRow = 0;
            _textLinesPerRow = 1;

            // Shared by header and cell drawing for every column whose AlignLeft is false.
            _alignRight = new StringFormat();
            _alignRight.Alignment = StringAlignment.Far; //Right aligned
        }


        /// <summary>
        /// Returns the index the new column receives. That index is what row.GetValue, Sort,
        /// SortColumnsTogether and SearchAction.Column use. NewRow sizes each row from the column
        /// count at the moment it is called.
        /// </summary>
        protected int AddColumn(NorlaniaGridColumn column)
        {
            _columns.Add(column);
            return _columns.Count - 1;
        }
        protected int AddColumn(string columnName)
        {
            return AddColumn(new NorlaniaGridColumn(columnName));
        }
        protected int AddColumn(string columnName, int width)
        {
            return AddColumn(new NorlaniaGridColumn(columnName, width));
        }

        /// <summary>
        /// Empties all rows and any search filter, points _showableRows back at _allRows, schedules
        /// a delayed repaint and raises GridCleared. Columns and their widths are kept.
        /// </summary>
        public void Clear()
        {
            _allRows.Clear();
            _showableRows = _allRows;
            _searchAction.Clear();
            StartRefreshTimer();

            if (GridCleared != null)
            {
                GridCleared(this, new EventArgs());
            }
        }

        /// <summary>
        /// Rows and the search are cleared through Clear, which also raises GridCleared, before the
        /// column list is emptied.
        /// </summary>
        public void ClearColumns()
        {
            Clear();
            _columns.Clear();
        }

        /// <summary>
        /// Creates an empty row with one value slot per current column. The row is not part of the
        /// grid until it is passed to AddRow or UpdateOrAddRow.
        /// </summary>
        public NorlaniaGridRow NewRow()
        {
            return new NorlaniaGridRow(_columns.Count);
        }


        /// <summary>
        /// Rows whose Id is Guid.Empty are ignored, and Guid.Empty is also what GetSelectedRowId
        /// returns when nothing is selected. A new row is appended to _allRows and, while a filter
        /// is active, also to the filtered list if it matches. It only reaches its sorted position
        /// when the refresh timer later calls Sort.
        /// </summary>
        public void AddRow(NorlaniaGridRow row)
        {
            if (row.Id == Guid.Empty) return;

            _allRows.Add(row);
            _columnWidthsInitialized = false;

            if (_allRows != _showableRows && IsRowShowable(row))
            {
                _showableRows.Add(row);
            }

            // Grows the row height to fit multi-line values but never beyond MaxTextLinesPerRow.
            // Example: with a maximum of 3 and a current value of 1, a row with 5 lines sets it to
            // 3. A later row with 2 lines leaves it at 3, because this code only grows the value.
            if (_maxTextLinesPerRow > 1 && _textLinesPerRow < _maxTextLinesPerRow && row.GetNumberOfLines() > _textLinesPerRow)
            {
                _textLinesPerRow = Math.Min(_maxTextLinesPerRow, row.GetNumberOfLines());
            }

            StartRefreshTimer();
        }

        /// <summary>
        /// The number of text lines each row is drawn with. CalculatedRowHeight derives the pixel
        /// height from it on every paint, and FitStringInCell keeps at most this many lines of a
        /// cell.
        /// </summary>
        public int TextLinesPerRow
        {
            get
            {
                return _textLinesPerRow;
            }
            set
            {
                _textLinesPerRow = value;
            }
        }


        /// <summary>
        /// Performs a linear search over all rows, including rows hidden by the current filter.
        /// </summary>
        public bool RowExists(Guid id)
        {
            return GetRowIndexFromId(_allRows, id) >= 0;
        }

        /// <summary>
        /// Replaces the row with the same Id if one exists, otherwise appends it. AddRow on its own
        /// does not check for an existing Id.
        /// </summary>
        public void UpdateOrAddRow(NorlaniaGridRow row)
        {
            if (this.RowExists(row.Id))
            {
                this.UpdateRow(row);
            }
            else
            {
                this.AddRow(row);
            }
        }


        /// <summary>
        /// Puts the new row object at the position of the old one, in _allRows and, while filtered,
        /// in the filtered list. The row keeps that position until the next Sort. Ids that are not
        /// present are ignored.
        /// </summary>
        public void UpdateRow(NorlaniaGridRow rowToUpdate)
        {
            int index = GetRowIndexFromId(_allRows, rowToUpdate.Id);
            if (index < 0) return;

            _allRows[index] = rowToUpdate;
            _columnWidthsInitialized = false;

            if (_allRows != _showableRows)
            {
                index = GetRowIndexFromId(_showableRows, rowToUpdate.Id);
                if (index >= 0)
                {
                    _showableRows[index] = rowToUpdate;
                }
            }

            StartRefreshTimer();
        }

        /// <summary>
        /// The lock serialises creation and restarting of _refreshTimer with the work done in its
        /// elapsed handler.
        /// </summary>
        private readonly object _refreshTimerLock = new object();
        private System.Timers.Timer _refreshTimer;
        /// <summary>
        /// Vertraging van de weergave in stappen van halve seconden om te voorkomen bij bulkoperaties een leger van onnodige refreshes te doen uitvoeren.
        /// </summary>
        private void StartRefreshTimer()
        {
            // Stop followed by Start restarts the 500 ms countdown, so a burst of calls produces
            // one refresh 500 ms after the last call. AutoReset false makes each countdown fire
            // once. Setting SynchronizingObject to the control makes the Timer raise Elapsed on
            // the control's thread.
            lock (_refreshTimerLock)
            {
                if (_refreshTimer == null)
                {
                    _refreshTimer = new System.Timers.Timer();
                    _refreshTimer.Interval = 500; // 0,5 seconde
                    _refreshTimer.AutoReset = false;
                    _refreshTimer.SynchronizingObject = this;
                    _refreshTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnRefreshTimerElapsed);
                }
                _refreshTimer.Stop();
                _refreshTimer.Start();
            }
        }


        /// <summary>
        /// Runs on the UI thread through the timer's SynchronizingObject; Sort() and
        /// SetColumnsVisibility() run there while holding the lock.
        /// </summary>
        private void OnRefreshTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (_refreshTimerLock)
            {
                // Sort reorders the showable rows and repaints both panels. SetColumnsVisibility
                // then lets a subclass update the Visible flags, and the final refresh draws the
                // result.
                _refreshTimer.Stop();

                Sort();
                SetColumnsVisibility();
                InvalidateAndRefreshContent();
            }
        }

        private void InvalidateAndRefreshContent()
        {
            InvalidateAndRefreshPanel(_panelContent);
        }

        private void InvalidateAndRefreshHead()
        {
            InvalidateAndRefreshPanel(_panelHead);
        }

        private delegate void InvalidateAndRefreshPanelDelegate(Panel panel);
        /// <summary>
        /// Uses BeginInvoke when called from another thread, returning without waiting. On the
        /// panel's own thread, Refresh invalidates the whole panel and repaints it immediately.
        /// </summary>
        private void InvalidateAndRefreshPanel(Panel panel)
        {
            if (panel.InvokeRequired)
            {
                panel.BeginInvoke(new InvalidateAndRefreshPanelDelegate(InvalidateAndRefreshPanel), new object[] { panel });
            }
            else
                panel.Refresh();
        }

        private delegate void InvalidateAndUpdateContentPanelDelegate(Region updateRegion);
        /// <summary>
        /// Used by selection changes so that only the affected row strips are redrawn. On the UI
        /// thread, Invalidate plus Update paints that region synchronously; from other threads the
        /// call is queued with BeginInvoke.
        /// </summary>
        private void InvalidateAndUpdateContentPanel(Region updateRegion)
        {
            if (_panelContent.InvokeRequired)
            {
                _panelContent.BeginInvoke(new InvalidateAndUpdateContentPanelDelegate(InvalidateAndUpdateContentPanel), new object[] { updateRegion });
            }
            else
            {
                _panelContent.Invalidate(updateRegion);
                _panelContent.Update();
            }
        }



        /// <summary>
        /// Leaves multi-select mode because removing a row shifts the indexes stored in the range.
        /// Unknown Ids are ignored. The row is removed from _allRows and, while filtered, from the
        /// filtered list. _selectedRow keeps its numeric value.
        /// </summary>
        public void DeleteRow(Guid id)
        {
            int index = GetRowIndexFromId(_allRows, id);
            if (index < 0) return;

            _multiSelectMode = false;
            _allRows.RemoveAt(index);

            if (_allRows != _showableRows)
            {
                index = GetRowIndexFromId(_showableRows, id);
                if (index >= 0)
                {
                    _showableRows.RemoveAt(index);
                }
            }

            StartRefreshTimer();
        }

        /// <summary>
        /// Returns the index of the first row with the given Id, or -1. The cost grows linearly
        /// with the list, and each mutation method calls this once or twice.
        /// </summary>
        protected static int GetRowIndexFromId(List<NorlaniaGridRow> list, Guid id)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Id == id)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Creates the loading panel on first use, then shows or hides it. When shown, it is
        /// centred over the content panel's client area and brought to the front. For example, a
        /// 600 x 400 content area and a 200 x 40 panel give left 200 and top 180.
        /// </summary>
        public void ShowBusyLoading(bool show)
        {
            InitializePanelLoadingData();
            _panelLoadingData.Visible = show;
            if (show)
            {
                _panelLoadingData.Left = (_panelContent.ClientSize.Width - _panelLoadingData.Width) / 2;
                _panelLoadingData.Top = (_panelContent.ClientSize.Height - _panelLoadingData.Height) / 2;
                _panelLoadingData.BringToFront();
                _panelLoadingData.Invalidate();
                Invalidate();
            }
        }

        protected Panel _panelLoadingData = null;
        /// <summary>
        /// The early return builds the panel only once, so repeated ShowBusyLoading calls do not
        /// add more panels. The panel is added to the grid's own Controls, although its position is
        /// computed from _panelContent's size.
        /// </summary>
        protected void InitializePanelLoadingData()
        {
            if (_panelLoadingData != null) return;
            _panelLoadingData = new Panel()
            {
                BackColor = Color.LightYellow,
                Width = _x300,
                Height = _y50,
            };

            Label labelLoadingData = new Label()
            {
                Text = I.T("Bezig met laden . . ."),
                AutoSize = false,
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.Fill
            };

            _panelLoadingData.Controls.Add(labelLoadingData);
            Controls.Add(_panelLoadingData);
        }



        /// <summary>
        /// higher dpi values 1536x864 @ 125% --> 125
        /// </summary>
        private readonly int _cornerButtonWidth;
        /// <summary>
        /// higher dpi values 1536x864 @ 125% --> 21
        /// </summary>
        private readonly int _cornerButtonHeight;
        /// <summary>
        /// Wraps a context menu as the click action. The menu opens at the mouse position converted
        /// to the button's client coordinates and drops down to the right.
        /// </summary>
        private void AddCornerButton(SvgIcon icon, int position, string text, string name, ContextMenuStrip contextMenu)
        {
            AddCornerButton(icon, position, text, name, (sender, e) =>
            {
                var senderControl = (Control)sender;
                var point = senderControl.PointToClient(Cursor.Position);
                contextMenu.Visible = true;
                contextMenu.Show(senderControl, point, ToolStripDropDownDirection.BelowRight);
            });
        }
        /// <summary>
        /// Places button number position in the strip beside the scrollbar. Its top is the
        /// scrollbar top plus position times (button height + 2), so a height of 18 and a scrollbar
        /// top of 16 put the buttons at 16, 36, 56 and 76. A control that already has the name is
        /// only moved. Only the first call for a name creates the PictureBox, its hover images and
        /// its tooltip.
        /// </summary>
        private void AddCornerButton(SvgIcon icon, int position, string text, string name, EventHandler clickEvent)
        {
            int top = _verticalScrollBar.Top + position * (_cornerButtonHeight + 2);
            // higher dpi values 1536x864 @ 125% --> top = 35 (deze hoogt hangt van 28 * _fontAwesomeIconSize / 32 = 28 *16/32 af)
            int left = ClientSize.Width - _cornerButtonWidth;
            // Positie van de scroollbar - de corner buttons width // p.m. _verticalScrollBar.Width = 16 = 1280x1024

            ToolTip toolTip;

            if (Controls.ContainsKey(name))
            {
                var control = Controls.Find(name, false);
                if (control.Length > 0)
                {
                    control[0].Top = top;
                    control[0].Left = left;
                    return;
                }
            }

            // Both colour variants are rendered once and swapped on MouseHover and MouseLeave. The
            // Tag keeps the SvgIcon with the control.
            var iconBlack = icon.GetImageHighRes(Color.Black);
            var iconGray = icon.GetImageHighRes(Color.Gray);

            PictureBox iconBox = new PictureBox();

            iconBox.Tag = icon;
            iconBox.Image = iconGray;
            iconBox.SizeMode = PictureBoxSizeMode.Zoom;
            iconBox.Left = left;
            iconBox.Top = top;
            iconBox.Height = _cornerButtonHeight;
            iconBox.Width = _cornerButtonWidth;
            iconBox.Name = name;
            iconBox.Click += clickEvent;

            iconBox.MouseHover += (sender, e) =>
            {
                iconBox.Image = iconBlack;
            };

            iconBox.MouseLeave += (sender, e) =>
            {
                iconBox.Image = iconGray;
            };

            toolTip = new ToolTip();
            toolTip.SetToolTip(iconBox, text);

            Controls.Add(iconBox);
        }

        /// <summary>
        /// _widthCheckBoxColumn = 18;
        /// </summary>
        private readonly int _widthCheckBoxColumn = 18;
        private readonly int _widthCheckBox = 14;
        private readonly int _heightCheckBox = 14;

        /// <summary>
        /// higher dpi values 1536x864 @ 125% --> fontAwesomeIconSize = 16 ; const int fontAwesomeIconSize = 32
        ///                                        dpi = 120; _fontAwesomeIconSize = DpiAwareX(32) = 39
        ///  Deze waarde is afhankelijk van het grid zelf
        /// </summary>
        protected int _fontAwesomeIconSize;
        /// <summary>
        /// higher dpi values 1536x864 @ 125% --> 16 + _fitSpace (5) = 21
        /// </summary>
        protected int _iconColumnWidth;
        /// <summary>
        /// Fills the header background, ensures the four corner buttons exist at their current
        /// positions, then draws each visible column name in its column width minus _fitSpace. The
        /// context menus are built again on every paint. Because AddCornerButton returns early for
        /// existing buttons, only the menus from the first paint are attached.
        /// </summary>
        private void PaintColumnHeaders(Graphics g)
        {
            g.FillRectangle(_headerBackBrush, new Rectangle(0, 0, _panelHead.Width, _panelHead.Height));


            var contextMenuCopyTable = new ContextMenuStrip();
            contextMenuCopyTable.Items.Add(I.T("Alle regels kopiëren")).Click += (b, c) =>
            {
                CopyToClipboard();
            };
            contextMenuCopyTable.Items.Add(I.T("Geselecteerde regels kopiëren")).Click += (b, c) =>
            {
                CopySelectedToClipboard();
            };

            var contextPrintTable = new ContextMenuStrip();
            contextPrintTable.Items.Add(I.T("Alle regels afdrukken")).Click += (b, c) =>
            {
                if (PrintClicked != null)
                {
                    PrintClicked(this, new ExportEventArgs() { SelectedRowsOnly = false });
                }
            };
            contextPrintTable.Items.Add(I.T("Geselecteerde regels afdrukken")).Click += (b, c) =>
            {
                if (PrintClicked != null)
                {
                    PrintClicked(this, new ExportEventArgs() { SelectedRowsOnly = true });
                }
            };

            var contextPdfTable = new ContextMenuStrip();
            contextPdfTable.Items.Add(I.T("Alle regels exporteren")).Click += (b, c) =>
            {
                if (ExportToPdfClicked != null)
                {
                    ExportToPdfClicked(this, new ExportEventArgs() { SelectedRowsOnly = false });
                }
            };
            contextPdfTable.Items.Add(I.T("Geselecteerde regels exporteren")).Click += (b, c) =>
            {
                if (ExportToPdfClicked != null)
                {
                    ExportToPdfClicked(this, new ExportEventArgs() { SelectedRowsOnly = true });
                }
            };

            var contextExcelTable = new ContextMenuStrip();
            contextExcelTable.Items.Add(I.T("Alle regels exporteren")).Click += (b, c) =>
            {
                if (ExportToExcelClicked != null)
                {
                    ExportToExcelClicked(this, new ExportEventArgs() { SelectedRowsOnly = false });
                }
            };
            contextExcelTable.Items.Add(I.T("Geselecteerde regels exporteren")).Click += (b, c) =>
            {
                if (ExportToExcelClicked != null)
                {
                    ExportToExcelClicked(this, new ExportEventArgs() { SelectedRowsOnly = true });
                }
            };

            AddCornerButton(MetroIcons.Copy, 0, I.T("Tabel kopiëren om te plakken in andere applicatie"), "copy", contextMenuCopyTable);
            AddCornerButton(MetroIcons.Print, 1, I.T("Tabel afdrukken"), "print", contextPrintTable);
            AddCornerButton(MetroIcons.ExcelFile, 2, I.T("Tabel opslaan als Microsoft Excel (xlsx) bestand"), "xls", contextExcelTable);
            AddCornerButton(MetroIcons.PdfFile, 3, I.T("Tabel opslaan als pdf-bestand"), "pdf", contextPdfTable);

            // The bold header font is derived from the control font once and then cached, so later
            // changes to Font do not reach the header text.
            if (_headerFont == null)
            {
                _headerFont = new Font(Font, FontStyle.Bold);
            }

            int xLocation = 0;
            // With checkboxes, the header text starts after the checkbox strip, and sorting by
            // checked state shows its triangle inside that narrow strip.
            if (_style == NorlaniaGridStyle.CheckedSelection)
            {
                xLocation += _widthCheckBoxColumn;
                if (_sortedColumn == SORT_CHECK_COLUMN)
                {
                    DrawTriangle(g, DpiAwareX(5)); // higher dpi values 1536x864 @ 125% --> 5 of 6 --> DpiAwareX(5) = 6
                }
            }

            for (int i = 0; i < _columns.Count; i++)
            {
                if (_columns[i].Visible)
                {

                    string text = FitStringInCell(g, i, _columns[i].Name, false);
                    if (_columns[i].AlignLeft)
                    {
                        g.DrawString(text, _headerFont, _headerForeBrush, new RectangleF(new PointF(xLocation, 0),
                            new SizeF(_columns[i].Width - _fitSpace, _rowHeight)));
                    }
                    else
                    {
                        g.DrawString(text, _headerFont, _headerForeBrush, new RectangleF(new PointF(xLocation, 0),
                            new SizeF(_columns[i].Width - _fitSpace, _rowHeight)), _alignRight);
                    }

                    // Any header text containing three dots, including text shortened by
                    // FitStringInCell, gets a transparent overlay that shows the full column name
                    // as a tooltip.
                    if (text.Contains("..."))
                    {
                        SetColumnToolTip(xLocation, i);
                    }

                    // The sort triangle is placed five DPI units after the measured header text,
                    // but pulled back so its ten units stay inside the column. Example: a column
                    // at x 100 that is 80 wide, with text 75 wide, gives 100+75+5 = 180. Since 190
                    // exceeds 180, the triangle moves to 170.
                    if (i == _sortedColumn && (_columns[i].Width > 0))
                    {
                        int ix = xLocation;
                        ix += (int)g.MeasureString(_columns[i].Name, _headerFont).Width;
                        ix += DpiAwareX(5);
                        if (ix + DpiAwareX(10) > xLocation + _columns[i].Width)
                        {
                            ix = xLocation + _columns[i].Width - DpiAwareX(10);
                        }
                        DrawTriangle(g, ix);
                    }

                    xLocation += _columns[i].Width;
                }
            }
        }

        /// <summary>
        /// Tooltip overlays keyed by column name. Each is created once per name and moved by
        /// ResetColumnWidths, so two columns with the same name share one entry.
        /// </summary>
        private Dictionary<string, Panel> _toolTipPanels = new Dictionary<string, Panel>();
        /// <summary>
        /// The overlay's width is fixed at the column width when the overlay is created. Its
        /// MouseClick goes to OnHeadMouseClick, which adds the overlay's Left to the click X so
        /// that sorting and the column menu still work through it.
        /// </summary>
        private void SetColumnToolTip(int columnX, int c)
        {
            if (!_toolTipPanels.ContainsKey(_columns[c].Name))
            {
                var panel = new TransparentPanel();
                panel.Left = columnX;
                panel.Width = _columns[c].Width - _fitSpace;
                panel.MouseClick += OnHeadMouseClick;
                ToolTip toolTip = new ToolTip();
                toolTip.ShowAlways = true;
                toolTip.SetToolTip(panel, _columns[c].Name);
                _panelHead.Controls.Add(panel);
                _toolTipPanels.Add(_columns[c].Name, panel);
            }
        }

        /// <summary>
        /// higher dpi values 1535x864 @ 125% --> _columns[n].MinWidth = 30 + 28 = 58; MaxWidth = 50 + 28 = 78
        /// </summary>
        private readonly int _fitSpace = 5;
        /// <summary>
        /// Set all column width to a useable size
        /// </summary>
        /// <param name="g"></param>
        /// <returns>Returns TRUE is the column widths has been adjusted</returns>
        private bool ResetColumnWidths(Graphics g)
        {
            // Runs from both paint handlers, but the _columnWidthsInitialized flag makes it do the
            // work only once until a data, size or visibility change clears the flag. Only
            // FitWidth and FillWidth columns are resized; all other columns keep the Width they
            // were given.
            if (_columns == null) return false;
            if (_columns.Count == 0) return false;


            //Zodat we dit niet telkens hoeven te doen:
            if (_columnWidthsInitialized) return false;


            // The first pass counts visible FillWidth columns and notes whether any visible
            // FitWidth column exists. When there are neither, the flag is set and the tooltip
            // overlays are left where they are.
            int numberOfColumnsWithVariableWidth = 0;
            bool columnsWithFitWidth = false;
            foreach (NorlaniaGridColumn col in _columns)
            {
                if (!col.Visible) continue;

                if (col.WidthType == NorlaniaGridColumn.ColumnWidthType.FitWidth)
                {
                    columnsWithFitWidth = true;
                }
                else if (col.WidthType == NorlaniaGridColumn.ColumnWidthType.FillWidth)
                {
                    numberOfColumnsWithVariableWidth++;
                }
            }

            if (!columnsWithFitWidth && numberOfColumnsWithVariableWidth == 0)
            {
                _columnWidthsInitialized = true;
                return false;
            }

            //Eerst de kolommen met een fitwidth zetten:
            if (columnsWithFitWidth)
            {
                // FitWidth columns are sized first, because the space left for FillWidth columns
                // is whatever remains after their measured widths.
                for (int i = 0; i < _columns.Count; i++)
                {
                    if (_columns[i].WidthType == NorlaniaGridColumn.ColumnWidthType.FitWidth &&
                        _columns[i].Visible)
                    {
                        SetColumnFitWidth(g, i, _columns[i].MaxWidth, _columns[i].MinWidth);
                    }
                }
            }

            // Example: a 600-wide content panel with an 18-wide checkbox strip and visible other
            // columns of 100 and 80 leaves 402, so two FillWidth columns get 201 each. Integer
            // division drops the remainder. Each fill column gets at least 100, even when that
            // makes the total wider than the panel.
            if (numberOfColumnsWithVariableWidth > 0)
            {
                //Nu de resterende ruimte over delen over de andere kolommen
                int remainigSpace = _panelContent.Width;
                if (GridStyle == NorlaniaGridStyle.CheckedSelection)
                {
                    remainigSpace -= _widthCheckBoxColumn;
                }

                for (int i = 0; i < _columns.Count; i++)
                {
                    if (_columns[i].WidthType != NorlaniaGridColumn.ColumnWidthType.FillWidth &&
                        _columns[i].Visible)
                    {
                        remainigSpace -= _columns[i].Width;
                    }
                }

                remainigSpace = remainigSpace / numberOfColumnsWithVariableWidth;
                if (remainigSpace < 100) remainigSpace = 100;

                for (int i = 0; i < _columns.Count; i++)
                {
                    if (_columns[i].WidthType == NorlaniaGridColumn.ColumnWidthType.FillWidth &&
                        _columns[i].Visible)
                    {
                        _columns[i].Width = remainigSpace;
                    }
                }
            }

            //Nu de correct posities relatief t.o.v. panel en panel.head instellen:
            int x = 0;
            // Recomputes the left edge of each visible column, starting after the checkbox strip,
            // and moves any tooltip overlay to that edge. Returning true tells OnContentPaint to
            // repaint the header with the new widths.
            if (_style == NorlaniaGridStyle.CheckedSelection)
            {
                x += _widthCheckBoxColumn;
            }
            for (int i = 0; i < _columns.Count; i++)
            {
                if (_columns[i].Visible)
                {
                    Panel panel = null;
                    _toolTipPanels.TryGetValue(_columns[i].Name, out panel);
                    if (panel != null)
                    {
                        panel.Left = x;
                    }
                    x += _columns[i].Width;
                }
            }
            _columnWidthsInitialized = true;
            return true;
        }

        /// <summary>
        /// higher dpi values 1535x864 @ 125% --> maxWidth = 50 + 28 = 78
        /// </summary>
        /// <param name="g"></param>
        /// <param name="column"></param>
        /// <param name="maxWidth"></param>
        /// <param name="minWidth"></param>
        private void SetColumnFitWidth(Graphics g, int column, int maxWidth, int minWidth)
        {
            // Measures the widest distinct value of the column across _allRows, so rows hidden by
            // a filter also count. To limit MeasureString calls, only values at most five
            // characters shorter than the longest are measured. If the longest has 30 characters,
            // values of 25 to 30 characters are measured.
            float width = 0.0f;
            if (_allRows.Any())
            {
                IEnumerable<string> values = _allRows.Select(row => row.GetValue(column)).Distinct();

                //We nemen de 5 langste en kijken welke de breedste is:
                int maxChars = values.Max(value => value.Length);
                IEnumerable<string> possibleLongestValues = values.Where(value => value.Length >= maxChars - 5);

                width = possibleLongestValues.Max(value => g.MeasureString(value, this.Font).Width);
            }

            // MaxWidth and MinWidth clamp the width only when they are positive, and padding of
            // _fitSpace + 2 is added afterwards. Example: measured 120 with MaxWidth 78 and
            // _fitSpace 5 gives 85. With no rows, the width starts at 0, becomes MinWidth if set,
            // and the padding is then added.
            if (maxWidth > 0 && width > maxWidth) width = maxWidth;
            else if (minWidth > 0 && width < minWidth) width = minWidth;

            _columns[column].Width = (int)width + _fitSpace + 2;
        }

        /// <summary>
        /// higher dpi values 1535x864 @ 125% --> (branch Dev) x  = 20
        /// </summary>
        /// <param name="g"></param>
        /// <param name="x"></param>
        private void DrawTriangle(Graphics g, int x)
        {
            // Draws an 8-unit triangle starting at x. For ascending order the base is at the lower
            // y and the tip at the top, so it points up; for descending it points down. The shape
            // is filled with the translucent light-grey brush and outlined in grey.
            int triangeWidth = DpiAwareX(8);

            int firstY = DpiAwareY(3);  // higher dpi values 1535x864 @ 125% --> (branch Dev) x  = 4
            int secondY = firstY + triangeWidth;
            int firstX = x;
            int secondX = x + triangeWidth;
            int thirdX = x + triangeWidth / 2;

            Point firstPoint;
            Point secondPoint;
            Point thirdPoint;

            if (_sortAscending)
            {
                firstPoint = new Point(firstX, secondY);
                secondPoint = new Point(secondX, secondY);
                thirdPoint = new Point(thirdX, firstY);
            }
            else
            {
                firstPoint = new Point(firstX, firstY);
                secondPoint = new Point(secondX, firstY);
                thirdPoint = new Point(thirdX, secondY);
            }

            var points = new[] { firstPoint, secondPoint, thirdPoint };
            g.FillPolygon(_triangeBackBrush, points);
            g.DrawPolygon(Pens.Gray, points);
        }

        /// <summary>
        /// higher dpi values 1535x864 @ 125% 
        /// bij 0-op-1-na selected row white  : 
        /// PaintRows Default ColorConverter.FromString("#fff8dc") donkerder geel   highlighted
        /// bij 1-op-2-na selected row grey
        /// Panel --> Font,7.874999999999999pt; Style=Regular), 
        /// Stringformatflags = left-aligned/ center vertical, LineLimit.  
        /// </summary>
        /// <param name="g"></param>
        private void PaintRows(Graphics g)
        {
            // Draws the rows from _topRow up to one past the number of whole rows that fit, so a
            // partly visible last row is also drawn. The row height is recomputed from
            // TextLinesPerRow on every paint, and the scrollbar range is updated from the showable
            // row count.
            Brush backBrush;
            Brush foreBrush;
            // Unselected text uses Control.DefaultForeColor, not the grid's ForeColor property.
            Brush defaultForeBrush = new SolidBrush(DefaultForeColor);

            _rowHeight = this.CalculatedRowHeight; //18 higher dpi values 1535x864 @ 125% --> 18

            int numberOfRowsOnScreen = (_panelContent.Height / _rowHeight);
            // Example: a 360-high panel with 18-high rows holds 20 rows. With 1000 showable rows,
            // LargeChange is max(20, 50) = 50 and Maximum is 1050, so dragging the scrollbar
            // reaches at most Maximum - LargeChange + 1 = 1001.
            _verticalScrollBar.LargeChange = Math.Max(numberOfRowsOnScreen, (_showableRows.Count / 20));
            _verticalScrollBar.Maximum = (_showableRows.Count + _verticalScrollBar.LargeChange);

            // Clamped to the last showable row. With no rows the value is -1, and the loop draws
            // nothing.
            int lastRowTop = Math.Min(_showableRows.Count - 1, (_topRow + numberOfRowsOnScreen));

            try
            {
                for (int r = _topRow; r <= lastRowTop; r++)
                {
                    int yPos = ((r - _topRow) * _rowHeight);
                    // A row counts as selected either as the single _selectedRow or, in
                    // multi-select mode, when it lies between UpperRow and LowerRow inclusive.
                    // Unselected rows alternate by their index in the showable list, so the
                    // striping stays tied to the rows while scrolling.
                    if (((!_multiSelectMode) && (r == _selectedRow)) ||
                        ((_multiSelectMode) && (r >= _multiSelection.UpperRow) && (r <= _multiSelection.LowerRow)))
                    {
                        backBrush = _selectedBackBrush; //3rd from the top background color Light Grey
                        foreBrush = _selectedForeBrush; //3rd from the top background color White
                    }
                    else if ((r % 2) == 0)
                    {
                        backBrush = _contentBackBrush; //1st from the top
                        foreBrush = defaultForeBrush;    //1st from the top
                    }
                    else
                    {
                        backBrush = _contentAlternatingBrush; //2nd
                        foreBrush = defaultForeBrush;       //2nd from the top
                    }

                    // Unselected even rows are not filled, because the content panel was given
                    // ContentBackColor as its BackColor in the constructor.
                    if (backBrush != _contentBackBrush)
                    {
                        g.FillRectangle(backBrush, new Rectangle(0, yPos, _panelContent.Width, _rowHeight));
                    }

                    int xPos = 0;

                    if (_style == NorlaniaGridStyle.CheckedSelection)
                    {
                        // The checkbox square is drawn 2 units in from the row's top-left corner.
                        // The tick uses the row's text brush, so it stays visible on the selection
                        // colour.
                        g.DrawRectangle(Pens.Black, 2, yPos + 2, _widthCheckBox, _heightCheckBox); // higher dpi values 1535x864 @ 125% --> (2, yPos+2) white square
                        if (_showableRows[r].Checked)
                        {
                            DrawCheck(g, foreBrush, yPos); // higher dpi values 1535x864 @ 125% --> 2
                        }
                        xPos += _widthCheckBoxColumn;
                    }

                    for (int col = 0; col < _columns.Count; col++)
                    {
                        // Hidden and zero-width columns are skipped, and xPos advances only for
                        // drawn columns. This matches the header layout and DetermineColumnIndex.
                        if (_columns[col].Width > 0 && _columns[col].Visible)
                        {
                            string cellValue = _showableRows[r].GetValue(col);

                            Brush colorFirstCharBrush = null;
                            // A non-empty first-character colour makes the first character of the
                            // cell be drawn separately in that colour.
                            if (!_showableRows[r].GetColorFirstCharacter(col).IsEmpty) colorFirstCharBrush = new SolidBrush(_showableRows[r].GetColorFirstCharacter(col));

                            // Multi-value cells are first expanded into labelled lines, then
                            // shortened to fit the cell width and the allowed line count.
                            cellValue = CorrectForMultiValueColumn(col, cellValue);
                            cellValue = FitStringInCell(g, col, cellValue);

                            var cellRectangle = new RectangleF(new PointF(xPos, yPos), new SizeF(_columns[col].Width - _fitSpace, _rowHeight));
                            // Search highlights take precedence over per-cell background colours.
                            // A cell that matches the active search gets highlight boxes and no
                            // BackColors fill.
                            if (
                               !string.IsNullOrEmpty(cellValue) &&
                               _searchAction.IsActive && StringTools.ContainsOneOf(cellValue, _searchAction.Text))
                            {
                                DrawHighlight(g, cellValue, cellRectangle, col, backBrush);
                            }
                            else if (!string.IsNullOrEmpty(cellValue) && _showableRows[r].BackColors.Exists(bc => bc.Key == col))
                            {
                                g.FillRectangle(new SolidBrush(_showableRows[r].BackColors.First(bc => bc.Key == col).Value), cellRectangle);
                            }

                            if (_columns[col].AlignLeft)
                            {
                                //WERKLIJST ONDERWERP REKENKRING
                                if (colorFirstCharBrush != null && !string.IsNullOrEmpty(cellValue))
                                {
                                    // The first character gets a box two font-size units wide, and
                                    // the rest of the text starts after it. For example, a 9-point
                                    // font reserves 18 units, so the remaining text gets the
                                    // column width minus _fitSpace minus 18.
                                    g.DrawString(cellValue.Substring(0, 1), this.Font, colorFirstCharBrush, new RectangleF(new PointF(xPos, yPos),
                                        new SizeF((this.Font.SizeInPoints * 2), _rowHeight)));

                                    g.DrawString(cellValue.Substring(1), this.Font, foreBrush, new RectangleF(new PointF(xPos + (this.Font.SizeInPoints * 2), yPos),
                                        new SizeF(_columns[col].Width - _fitSpace - (this.Font.SizeInPoints * 2), _rowHeight)));
                                }
                                else
                                {
                                    g.DrawString(cellValue, this.Font, foreBrush, cellRectangle);
                                }
                            }
                            else
                            {
                                //WERKLIJST ONDERWERP REKENKRING
                                if (colorFirstCharBrush != null && !string.IsNullOrEmpty(cellValue))
                                {
                                    // Both parts are right-aligned within their own boxes. The
                                    // coloured character sits at the right edge of its narrow box,
                                    // and the rest of the text aligns to the column's right edge.
                                    g.DrawString(cellValue.Substring(0, 1), this.Font, colorFirstCharBrush, new RectangleF(new PointF(xPos, yPos),
                                        new SizeF((this.Font.SizeInPoints * 2), _rowHeight)), _alignRight);

                                    g.DrawString(cellValue.Substring(1), this.Font, foreBrush,
                                        new RectangleF(new PointF(xPos + (this.Font.SizeInPoints * 2), yPos),
                                        new SizeF(_columns[col].Width - _fitSpace - (this.Font.SizeInPoints * 2), _rowHeight)), _alignRight);
                                }
                                else
                                {
                                    g.DrawString(cellValue, this.Font, foreBrush,
                                                 cellRectangle,
                                                 _alignRight);
                                }
                            }
                            xPos += _columns[col].Width;
                        }
                    }
                }
            }
            catch (ArgumentOutOfRangeException) //Kan voorkomen als cellValue heel kort wordt tijdens bewerking
            {
                // An ArgumentOutOfRangeException during drawing, such as an index past the end of
                // _showableRows, ends this paint early. Another refresh is then scheduled 500 ms
                // later instead of failing the paint.
                StartRefreshTimer();
            }
        }

        /// <summary>
        /// For each search word, only its first occurrence in the displayed text is highlighted,
        /// found ignoring case and diacritics. The ranges are measured with the same rectangle and
        /// alignment as the text, so the boxes lie under the matching characters. PaintRows draws
        /// the text over them afterwards. The boxes are yellow, or light blue on the selection
        /// colour.
        /// </summary>
        private void DrawHighlight(Graphics g, string cellValue, RectangleF cellRectangle, int column, Brush backBrush)
        {
            if (!_searchAction.IsActive) return;
            if (cellValue == null) return;

            Brush highlightBrush = Brushes.Yellow;
            List<CharacterRange> ranges = new List<CharacterRange>();

            if (backBrush == _selectedBackBrush)
            {
                highlightBrush = Brushes.LightBlue;
            }

            foreach (string searchString in _searchAction.Text)
            {
                int index = StringTools.IndexOfIgnoreCaseAndDiacritics(cellValue, searchString, 0);
                if (index < 0)
                {
                    continue;
                }
                ranges.Add(new CharacterRange(index, searchString.Length));
            }

            StringFormat stringFormat = new StringFormat();
            stringFormat.SetMeasurableCharacterRanges(ranges.ToArray());
            if (!_columns[column].AlignLeft)
            {
                stringFormat.Alignment = StringAlignment.Far;
            }
            var stringRegions = g.MeasureCharacterRanges(cellValue, Font, cellRectangle, stringFormat);
            foreach (Region stringRegion in stringRegions)
            {
                g.FillRectangle(highlightBrush, Rectangle.Round(stringRegion.GetBounds(g)));
            }
        }

        /// <summary>
        /// Antialiasing is switched on only for the tick and then restored, so other drawing keeps
        /// the previous smoothing mode.
        /// </summary>
        private void DrawCheck(Graphics g, Brush foreBrush, int y)
        {
            SmoothingMode previousMode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.FillPath(foreBrush, CreateCheck(2, y + 2, _widthCheckBox)); // higher dpi values 1535x864 @ 125% --> (2, yPos+2)
            g.SmoothingMode = previousMode;
        }

        /// <summary>
        /// Builds a closed five-point tick relative to a size-by-size box at x,y. The third point
        /// lies 0.2·size above y, so one arm rises above the box. Example with size 14 at (2,2):
        /// (4.1,7.6), (8.3,11.8), (16,-0.8), (8.3,15.3), then back to (4.1,7.6).
        /// </summary>
        private GraphicsPath CreateCheck(float x, float y, float size)
        {
            PointF[] points = new PointF[5];
            points[0] = new PointF(x + (size * 0.15f), y + (size * 0.40f));
            points[1] = new PointF(x + (size * 0.45f), y + (size * 0.70f));
            points[2] = new PointF(x + size, y - (size * 0.2f));
            points[3] = new PointF(x + (size * 0.45f), y + (size * 0.95f));
            points[4] = points[0];

            var path = new GraphicsPath();
            path.AddLines(points);

            return path;
        }

        /// <summary>
        /// A null value becomes an empty string for any column. For multi-value columns, the
        /// tab-separated value is rewritten as one line per non-blank field, in the form short
        /// title, colon, value. Fields beyond NumberOfFields are dropped. Example with two fields
        /// titled A and B: "10\t20\t30" gives "A: 10" and "B: 20" on two lines, and "\t20" gives
        /// only "B: 20".
        /// </summary>
        private string CorrectForMultiValueColumn(int col, string cellValue)
        {
            NorlaniaGridMultiValueColumn column = _columns[col] as NorlaniaGridMultiValueColumn;

            if (cellValue == null)
                return string.Empty;
            else if (column == null)
                return cellValue;

            string[] values = cellValue.Split('\t');
            string composeStr = string.Empty;
            for (int f = 0; f < column.NumberOfFields && f < values.Length; f++)
            {
                if (string.IsNullOrWhiteSpace(values[f]))
                {
                    continue;
                }
                composeStr += string.Format("{0}: {1}{2}", column.GetShortTitle(f), values[f], Environment.NewLine);
            }
            return composeStr.Trim();
        }

        /// <summary>
        /// Returns the value unchanged when it fits both the column width minus _fitSpace and the
        /// row height. A column narrower than five times _fitSpace (25 with _fitSpace 5) shows
        /// nothing. With word wrap on, a single-line value in a multi-line row is returned trimmed,
        /// and DrawString wraps it.
        /// </summary>
        private string FitStringInCell(Graphics g, int column, string cellValue, bool useWordWrap = true)
        {
            SizeF size = CalculateContentSize(g, cellValue);
            if ((size.Width < _columns[column].Width - _fitSpace) &&
                (size.Height < _rowHeight))
            {
                return cellValue;
            }
            else if (_columns[column].Width < (5 * _fitSpace))
            {
                return string.Empty;
            }

            // Otherwise, each of the first _textLinesPerRow non-empty lines is shortened until it
            // fits the width. Further lines are dropped, and the kept lines are rejoined with
            // newlines.
            var lines = cellValue.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            if (useWordWrap && lines.Length <= 1 && _textLinesPerRow > 1)
                return cellValue.Trim();

            string newCellValue = string.Empty;
            for (int i = 0; i < Math.Min(lines.Length, _textLinesPerRow); i++)
            {
                while (CalculateContentSize(g, lines[i]).Width > _columns[column].Width - _fitSpace)
                {
                    if (_columns[column].PathShortening)
                    {
                        // Path shortening keeps the first and last 40% (at most (length - 4) / 2
                        // each, so every pass is shorter) and puts "..." between them, then
                        // repeats until the text fits. With 20 characters that keeps 8 + "..." +
                        // 8; once that rounds down to 0, the line becomes just "...".
                        int lengthToRemove = Math.Min((int)Math.Floor(lines[i].Length * 0.4), (lines[i].Length - 4) / 2);
                        if (lengthToRemove <= 0)
                        {
                            lines[i] = "...";
                            break;
                        }

                        string start = lines[i].Substring(0, lengthToRemove).TrimEnd('.');
                        string end = lines[i].Substring(lines[i].Length - lengthToRemove).TrimStart('.');
                        lines[i] = start + "..." + end;
                    }
                    else
                    {
                        // Without path shortening, the end of the line is cut. Trailing dots are
                        // removed, 90% of the rest (rounded down) is kept, and "..." is appended.
                        // Example: 20 characters become 18 plus "..." (21 in total). The next pass
                        // strips the dots and keeps 16 plus "...".
                        lines[i] = lines[i].TrimEnd('.');
                        lines[i] = lines[i].Substring(0, (int)Math.Floor(lines[i].Length * 0.9)) + "...";
                    }
                }
                newCellValue += lines[i];
                newCellValue += Environment.NewLine;
            }
            return newCellValue.Trim();
        }

        /// <summary>
        /// Measures with the control font, the font PaintRows draws cells with. Header text is
        /// drawn bold but is measured through this same method.
        /// </summary>
        protected SizeF CalculateContentSize(Graphics g, string str)
        {
            return g.MeasureString(str, Font);
        }


        /// <summary>
        /// Geef aan of de NorlaniaGrid default gedrag moet vertonen of dat de eerste kolom voor 
        /// selectievakken gebruikt moet worden of dat regels zijn te selecteren.
        /// </summary>
        public NorlaniaGridStyle GridStyle
        {
            get
            {
                return _style;
            }
            // The style is read when painting, hit-testing clicks and laying out widths, so a
            // change shows in the next paint and affects the next click.
            set
            {
                _style = value;
            }
        }

        /// <summary>
        /// The upper bound AddRow uses when growing TextLinesPerRow. A value of 1 or less stops
        /// AddRow from growing it, so rows stay single-line unless TextLinesPerRow is set directly.
        /// </summary>
        public int MaxTextLinesPerRow
        {
            get
            {
                return _maxTextLinesPerRow;
            }
            set
            {
                _maxTextLinesPerRow = value;
            }
        }


        /// <summary>
        /// higher dpi values @ 125% --> 18
        /// </summary>
        private int _rowHeight = 18;
        private int _textLinesPerRow = 1;
        private int _maxTextLinesPerRow = 1;
        private int CalculatedRowHeight
        {
            get //100->12; 125->15; 150->18
            {
                return DpiAwareY(6 + (_textLinesPerRow * 15));
            }
        }


        /// <summary>
        /// Each colour setter also creates the matching brush used by the paint code, so colours
        /// take effect only when set through these properties.
        /// </summary>
        private Color _headerForeColor;
        public Color HeaderForeColor
        {
            get
            {
                return _headerForeColor;
            }
            set
            {
                _headerForeColor = value;
                _headerForeBrush = new SolidBrush(value);
            }
        }

        private Color _headerBackColor;
        public Color HeaderBackColor
        {
            get
            {
                return _headerBackColor;
            }
            set
            {
                _headerBackColor = value;
                _headerBackBrush = new SolidBrush(value);
            }
        }

        private Color _contentBackColor;
        public Color ContentBackColor
        {
            get
            {
                return _contentBackColor;
            }
            set
            {
                _contentBackColor = value;
                _contentBackBrush = new SolidBrush(value);
            }
        }

        private Color _contentAlternatingColor;
        public Color ContentAlternatingColor
        {
            get
            {
                return _contentAlternatingColor;
            }
            set
            {
                _contentAlternatingColor = value;
                _contentAlternatingBrush = new SolidBrush(value);
            }
        }

        /// <summary>
        /// The height of the header panel as set by OnSizeChanged. Subclasses can use it to offset
        /// coordinates into the content area.
        /// </summary>
        protected int HeaderHeight
        {
            get
            {
                return _panelHead.Height;
            }
        }

        #region Events
        // _verticalScrollBar.ValueChanged als eerste
        private void OnVerticalScrollBarValueChanged(object sender, EventArgs e)
        {
            // The scrollbar value is the index of the top showable row, so one scroll step moves
            // the view by one row. Negative values are clamped to 0 before the full repaint.
            _topRow = _verticalScrollBar.Value;
            if (_topRow < 0)
            {
                _topRow = 0;
            }
            InvalidateAndRefreshContent();
        }

        /// <summary>
        /// Extends the range to lastRow while FirstRow stays the anchor. It repaints the old
        /// single-selection row plus every row between the previous and the new moving end, which
        /// covers every row whose selected state can change. Example: anchor 5, previous end 8, new
        /// end 3 repaints rows 3 to 8. A call with the current end returns before clamping.
        /// </summary>
        private void SelectRows(int lastRow)
        {
            if (lastRow == _multiSelection.LastRow) return;
            if (lastRow >= _showableRows.Count)
            {
                lastRow = _showableRows.Count - 1;
            }
            if (lastRow < 0)
            {
                lastRow = 0;
            }

            int lower = Math.Min(lastRow, _multiSelection.LastRow);
            int upper = Math.Max(lastRow, _multiSelection.LastRow);

            var updateRegion = new Region(RowRectangle(_selectedRow));
            for (int r = lower; r <= upper; r++)
            {
                updateRegion.Union(RowRectangle(r));
            }

            _multiSelection.LastRow = lastRow;
            _selectedRow = lastRow;

            InvalidateAndUpdateContentPanel(updateRegion);
        }

        /// <summary>
        /// Selects one row and leaves multi-select mode. The index is clamped into range, and with
        /// no rows it ends at 0. The repaint region covers the previously selected row, any earlier
        /// range and the new row. Selecting the row that is already selected returns early while
        /// FirstRow is non-negative.
        /// </summary>
        private void SelectRow(int row)
        {
            if (row >= _showableRows.Count)
            {
                row = _showableRows.Count - 1;
            }
            if (row < 0)
            {
                row = 0;
            }
            if (row == _selectedRow && _multiSelection.FirstRow >= 0) return;

            var updateRegion = new Region(RowRectangle(_selectedRow));

            if (_multiSelection.FirstRow >= 0)
            {
                for (int r = Math.Max(_multiSelection.UpperRow, 0); r <= Math.Min(_multiSelection.LowerRow, _showableRows.Count - 1); r++)
                {
                    updateRegion.Union(RowRectangle(r));
                }
            }
            _selectedRow = row;
            SetMultiSelectionModeOff(row);

            updateRegion.Union(RowRectangle(_selectedRow));
            InvalidateAndUpdateContentPanel(updateRegion);
        }


        /// <summary>
        /// Selects the row under a y coordinate of the content panel and returns it, or returns
        /// null when there are no showable rows.
        /// </summary>
        protected NorlaniaGridRow SelectRowFromY(int y)
        {
            SelectRow(RowFromY(y));
            if (_showableRows.Count == 0)
            {
                return null;
            }
            return _showableRows[_selectedRow];
        }


        /// <summary>
        /// De rectangle binnen het _panelContent (om te updaten).
        /// higher dpi values 1535x864 @ 125% 
        /// bij 0-op-1-na selected row white  : 
        /// DrawRectanglePanel Default Color.FromArgb(248, 248, 255)    highlighted
        /// bij 1-op-2-na selected row grey
        /// Update region
        /// MouseClick in _panelContent --> row = 0, yPos = 0,  _panelContent.Width =270, rowHeight = 18
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private Rectangle RowRectangle(int row)
        {
            //De rij op het scherm, niet de rij in het geheel
            int yPos = (row - _topRow);
            //Dit is de key
            var rect = new Rectangle(0, yPos * _rowHeight, _panelContent.Width, _rowHeight); //higher dpi values 1535x864 @ 125% 
            // Example: with _topRow 10 and row height 18, row 13 gives y 54. Rows above _topRow
            // give a negative y, and rows below the view lie beyond the panel's height.
            return rect;
        }

        private void OnVerticalScrollBarEnter(object sender, EventArgs e)
        {
            // Focus is handed back to the content panel whenever the scrollbar receives it, so
            // arrow keys keep reaching OnContentPreviewKeyDown.
            _panelContent.Focus();
        }

        private void OnContentPaint(object sender, PaintEventArgs e)
        {
            // Column widths need a paint's Graphics to measure text, so they are computed here. If
            // they changed, the header is repainted too so that header and cells stay aligned.
            if (ResetColumnWidths(e.Graphics))
            {
                InvalidateAndRefreshHead();
            }
            PaintRows(e.Graphics);
        }

        private void OnContentPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Arrow and page keys move the selection, and the view scrolls only when the new row
            // leaves the visible window. Up and Down scroll by a tenth of the visible rows, at
            // least 1, so 20 visible rows scroll by 2. Page Up and Page Down move both selection
            // and view by a whole screen.
            if ((e.KeyCode == Keys.Down) || (e.KeyCode == Keys.Up) || (e.KeyCode == Keys.Next) || e.KeyCode == Keys.Prior)
            {
                int newRow = _selectedRow;
                //Hier staat m.i de hoeveelheid rijen in panelContent die te zien zijn
                int numberOfRowsOnScreen = (_panelContent.Height / _rowHeight);

                int scrollTo = -1;

                if (e.KeyCode == Keys.Down)
                {
                    newRow++;
                    if ((newRow > (_topRow + numberOfRowsOnScreen)) && (_topRow < _showableRows.Count - 1))
                    {
                        scrollTo = Math.Min(_topRow + Math.Max(1, numberOfRowsOnScreen / 10), _showableRows.Count - 1);
                        if (scrollTo < 0) scrollTo = 0;
                    }
                }
                else if (e.KeyCode == Keys.Up)
                {
                    newRow--;
                    if ((newRow < _topRow) && (_topRow > 0))
                    {
                        scrollTo = Math.Max(_topRow - Math.Max(1, numberOfRowsOnScreen / 10), 0);
                    }
                }
                else if (e.KeyCode == Keys.Next) // PAGE DOWN
                {
                    newRow = newRow + numberOfRowsOnScreen;
                    if ((newRow > (_topRow + numberOfRowsOnScreen)) && (_topRow < _showableRows.Count - 1))
                    {
                        scrollTo = Math.Min(_topRow + numberOfRowsOnScreen, _showableRows.Count - 1);
                        if (scrollTo < 0) scrollTo = 0;
                    }
                }
                else if (e.KeyCode == Keys.Prior) // PAGE UP
                {
                    newRow = newRow - numberOfRowsOnScreen;
                    if ((newRow < _topRow) && (_topRow > 0))
                    {
                        scrollTo = Math.Max(_topRow - numberOfRowsOnScreen, 0);
                    }
                }

                // Shift on the first key starts a range anchored at the current row. A later key
                // pressed without Shift ends range mode, and SelectRow then clears the stored
                // range.
                if ((e.Shift) && (!(_multiSelectMode)))
                {
                    _multiSelectMode = true;
                    _multiSelection = new MultiSelectMode();
                    _multiSelection.FirstRow = _selectedRow;
                    _multiSelection.LastRow = _selectedRow;
                }
                else if ((_multiSelectMode) && (!(e.Shift)))
                {
                    _multiSelectMode = false;
                }

                if (_multiSelectMode)
                {
                    // SelectRows and SelectRow clamp newRow, so moving past either end stays on
                    // the first or last row.
                    SelectRows(newRow);
                }
                else
                {
                    SelectRow(newRow);
                }


                // The scroll happens after the selection, so the repaint regions computed by the
                // selection methods are based on the old _topRow. Changing Value then repaints the
                // whole panel.
                if (scrollTo >= 0)
                {
                    _verticalScrollBar.Value = scrollTo;
                }

                TriggerSelectionChangedEvent();
                _panelContent.Focus();
            }

            else if ((_style == NorlaniaGridStyle.CheckedSelection) && (e.KeyCode == Keys.Space))
            {
                // Space toggles the checkbox of the selected row, or of every row in the current
                // range while in multi-select mode, limited to existing rows.
                if (!_multiSelectMode)
                {
                    SwitchCheck(_selectedRow);
                }
                else
                {
                    for (int r = Math.Max(_multiSelection.UpperRow, 0); r <= Math.Min(_multiSelection.LowerRow, _showableRows.Count - 1); r++)
                    {
                        SwitchCheck(r);
                    }
                }
            }
            else
            {
                // Other keys are passed on to the grid's own OnKeyDown, so KeyDown handlers
                // attached to the grid still see them.
                this.OnKeyDown(new KeyEventArgs(e.KeyData));
            }
        }

        /// <summary>
        /// A left click sorts and a right click opens the column visibility menu; other buttons are
        /// ignored. Clicks on the tooltip overlays arrive here with the overlay as sender.
        /// </summary>
        private void OnHeadMouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                HeadMouseButtonLeftClicked(sender, e);
            }
            else if (e.Button == MouseButtons.Right)
            {
                HeadMouseButtonRightClicked(sender, e);
            }
        }

        /// <summary>
        /// Clicking the sorted column again flips the direction, and any other column sorts
        /// ascending. The choice is passed to SaveSortOrder before sorting, with field -1 for
        /// ordinary columns and the checkbox column.
        /// </summary>
        private void HeadMouseButtonLeftClicked(object sender, MouseEventArgs e)
        {
            bool ascending = true;

            int x = e.X;
            var transparentPanel = sender as TransparentPanel;
            if (transparentPanel != null) x += transparentPanel.Left;
            int column = DetermineColumnIndex(x);

            if (column == SORT_NO_COLUMN) return;

            // A multi-value column shows a menu of its fields, with the current sort field ticked.
            // Choosing that field again flips the direction, and choosing a different field starts
            // ascending.
            if (column >= 0 && column < _columns.Count && _columns[column] is NorlaniaGridMultiValueColumn)
            {
                var multiColumn = _columns[column] as NorlaniaGridMultiValueColumn;
                ContextMenuStrip popUpMenu = new ContextMenuStrip();
                for (int iField = 0; iField < multiColumn.NumberOfFields; iField++)
                {
                    var menuItem = new ToolStripMenuItem(multiColumn.GetFullTitle(iField));
                    menuItem.Checked = _sortedColumn == column && iField == _sortedField;
                    menuItem.Tag = new Tuple<int, int>(column, iField);
                    menuItem.Click += (b, c) =>
                    {
                        var id = (Tuple<int, int>)menuItem.Tag;
                        if (_sortedColumn == id.Item1 && _sortedField == id.Item2)
                        {
                            _sortAscending = !_sortAscending;
                        }
                        else
                        {
                            _sortAscending = true;
                        }
                        _sortedColumn = id.Item1;
                        _sortedField = id.Item2;

                        // The parameterless Sort then reapplies the _sortedColumn and
                        // _sortAscending values just set, and raises RowSelectionChanged.
                        SaveSortOrder(_sortedColumn, _sortAscending, _sortedField);
                        //If a user is to see his brand new sort for the duration of the rest of the session
                        //we need to maintain the state between two applications
                        Sort();
                    };
                    popUpMenu.Items.Add(menuItem);
                }

                popUpMenu.Show((Control)sender, new Point(e.X, e.Y));
            }
            else
            {
                if (_sortedColumn == column)
                {
                    ascending = !_sortAscending;
                }
                SaveSortOrder(column, ascending, -1);
                Sort(column, ascending);
            }
        }

        /// <summary>
        /// Lists every column, hidden or not, with a tick on the visible ones. The item's Checked
        /// state is read before anything changes it, so a click inverts that column's visibility.
        /// SaveColumnsVisibility then updates the layout and reruns the filter.
        /// </summary>
        private void HeadMouseButtonRightClicked(object sender, MouseEventArgs e)
        {
            ContextMenuStrip popUpMenu = new ContextMenuStrip();
            foreach (NorlaniaGridColumn column in _columns)
            {
                var menuItem = new ToolStripMenuItem(column.Name);
                menuItem.Checked = column.Visible;
                menuItem.Tag = column;
                menuItem.Click += (b, c) =>
                {
                    NorlaniaGridColumn selectedColumn = (NorlaniaGridColumn)menuItem.Tag;
                    selectedColumn.Visible = !menuItem.Checked;
                    SaveColumnsVisibility();
                };
                popUpMenu.Items.Add(menuItem);
            }

            popUpMenu.Show((Control)sender, new Point(e.X, e.Y));
        }

        /// <summary>
        /// An empty hook, called after each sort choice made by the user, with the column, the
        /// direction and the multi-value field (-1 when there is none).
        /// </summary>
        protected virtual void SaveSortOrder(int column, bool ascending, int field)
        {
            //Bij de maintainers: subClass this methode en save the sort order (door bijvoorbeeld naar InDataStore te schrijven)
            //so that same sort order will kick in at start of a new session
        }

        /// <summary>
        /// An empty hook, called by the refresh timer after sorting and before the repaint.
        /// </summary>
        protected virtual void SetColumnsVisibility()
        {
            //Bij de maintainers: subClass this methode en update hier de 
            //kolompropertie Visible (of _columns[c].Visible)
        }

        /// <summary>
        /// Visibility affects both the layout and the columns a search looks at. So widths are
        /// invalidated, both panels repainted and the current search rerun; an inactive search ends
        /// in ClearSearch.
        /// </summary>
        public virtual void SaveColumnsVisibility()
        {
            _columnWidthsInitialized = false;
            InvalidateAndRefreshHead();
            InvalidateAndRefreshContent();
            Search(_searchAction); //high over maintainers: feed back the currrent state to maintainer of grid
        }

        /// <summary>
        /// Accepts two formats. A value starting with "{" is read as name=bool pairs, and only
        /// columns with matching names change. Anything else is a positional comma list whose n-th
        /// part sets the n-th column; parts that are not bool are skipped, and a list shorter than
        /// the columns stops at its end. Example: "True,False" for three columns shows column 0,
        /// hides column 1 and leaves column 2 as it was.
        /// </summary>
        public void LoadColumnsVisibility(string columnsVisibility)
        {
            if (string.IsNullOrEmpty(columnsVisibility)) return;

            if (columnsVisibility.StartsWith("{")) //new way of encoding
            {
                IDictionary<string, bool> visibilityPerColumn = new Dictionary<string, bool>();
                StringTools.LoadFromString(visibilityPerColumn, columnsVisibility);
                foreach (var column in _columns)
                {
                    if (visibilityPerColumn.ContainsKey(column.Name))
                    {
                        column.Visible = visibilityPerColumn[column.Name];
                    }
                }
            }
            else //historic way of encoding
            {
                try
                {
                    var parts = columnsVisibility.Split(new[] { ',' });
                    int c = 0;
                    foreach (var column in _columns)
                    {
                        bool columnVisible;
                        if (bool.TryParse(parts[c], out columnVisible))
                        {
                            column.Visible = columnVisible;
                        }
                        c++;
                    }
                }
                catch (System.IndexOutOfRangeException)
                {
                    //do nothing
                }
            }

            // Widths are marked stale but nothing is repainted here, so the new visibility appears
            // on the next paint.
            _columnWidthsInitialized = false;
        }

        /// <summary>
        /// Example output for column A (visible) and column B (hidden): {A=True,B=False}, which
        /// LoadColumnsVisibility reads back by name.
        /// </summary>
        public string GetColumnsVisibility()
        {
            string toReturn = "{";
            string separator = string.Empty;
            foreach (var column in _columns)
            {
                toReturn = toReturn + separator + column.Name + "=" + column.Visible.ToString();
                separator = ",";
            }
            toReturn += "}";
            return toReturn;
        }

        /// <summary>
        /// Get the index of the column based on the x mouse location.
        /// </summary>
        /// <param name="x">
        /// The x position where the mouse was clicked
        /// </param>
        /// <returns>
        /// The index of the column clicked or -1 for the check box column
        /// or -2 if an invalid column was determined
        /// </returns>
        private int DetermineColumnIndex(int x)
        {
            // Walks the visible columns left to right, starting after the checkbox strip. Example:
            // an 18-wide checkbox strip, column 0 visible and 100 wide, column 1 hidden, column 2
            // 80 wide. Then x 10 gives -1, x 50 gives 0, x 150 gives 2 (which spans 118 to 197),
            // and x 200 gives -2.
            if (x < 0)
                return SORT_NO_COLUMN;
            int xLocation = 0;
            if (GridStyle == NorlaniaGridStyle.CheckedSelection)
            {
                if (x < _widthCheckBoxColumn)
                    return SORT_CHECK_COLUMN;
                xLocation = _widthCheckBoxColumn;
            }
            for (int i = 0; i < _columns.Count; i++)
            {
                if (_columns[i].Visible)
                {
                    if (x < xLocation + _columns[i].Width)
                    {
                        return i;
                    }
                    xLocation += _columns[i].Width;
                }
            }
            return SORT_NO_COLUMN;
        }

        /// <summary>
        /// Each wheel event moves four rows, whatever the size of Delta. The new value is kept no
        /// lower than Minimum, no more than one screen below the current top row, and no higher
        /// than Maximum - LargeChange. Example: a Maximum of 1050 and a LargeChange of 50 stop
        /// wheel scrolling at 1000.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            int value = _verticalScrollBar.Value;
            if (e.Delta < 0)
            {
                value += 4;
            }
            if (e.Delta > 0)
            {
                value -= 4;
            }
            if (value < _verticalScrollBar.Minimum)
            {
                value = _verticalScrollBar.Minimum;
            }

            int rowsOnScreen = (_panelContent.Height / _rowHeight);
            if (value > _topRow + rowsOnScreen)
            {
                value = _topRow + rowsOnScreen;
            }
            if (value > (_verticalScrollBar.Maximum - _verticalScrollBar.LargeChange))
            {
                value = (_verticalScrollBar.Maximum - _verticalScrollBar.LargeChange);
            }

            if (value < _verticalScrollBar.Minimum)
            {
                _verticalScrollBar.Value = _verticalScrollBar.Minimum;
            }
            else if (value > _verticalScrollBar.Maximum)
            {
                _verticalScrollBar.Value = _verticalScrollBar.Maximum;
            }
            else
            {
                _verticalScrollBar.Value = value;
            }
        }

        /// <summary>
        /// Shift-click starts a new range anchored at the row that was selected before the click. A
        /// plain click in the checkbox strip toggles that row's check, and the row is selected
        /// unless a drag has already switched on multi-select mode. The clicked and
        /// selection-changed events fire in both cases.
        /// </summary>
        private void OnContentMouseClick(object sender, MouseEventArgs e)
        {
            if (ModifierKeys == Keys.Shift)
            {
                _multiSelectMode = true;
                _multiSelection = new MultiSelectMode();
                _multiSelection.FirstRow = _selectedRow;
                _multiSelection.LastRow = _selectedRow;
                SelectRows(RowFromY(e.Y));
                _panelContent.Focus();
            }
            else
            {
                int row = RowFromY(e.Y);
                if (_style == NorlaniaGridStyle.CheckedSelection)
                {
                    //swtich check box when clicked
                    if (e.X < _widthCheckBoxColumn)
                    {
                        SwitchCheck(row);
                    }
                }
                if (!_multiSelectMode)
                {
                    SelectRow(row);
                }
                _panelContent.Focus();
            }
            TriggerClickedEvent(e);
            TriggerSelectionChangedEvent();
        }

        /// <summary>
        /// Widths are computed before the header is drawn, so the header matches the content even
        /// when the header paints first.
        /// </summary>
        private void OnHeadPaint(object sender, PaintEventArgs e)
        {
            ResetColumnWidths(e.Graphics);
            PaintColumnHeaders(e.Graphics);
        }

        #endregion
        #region Sorting and Filtering

        /// <summary>
        /// A Column of -1 searches every visible column, and a non-negative Column restricts the
        /// search to that column. Text holds the search words; null means no search is active.
        /// </summary>
        public class SearchAction
        {
            public int Column;
            public string[] Text;

            public SearchAction()
            {
                Clear();
            }

            public SearchAction(string searchText)
            {
                Column = -1;
                SetSearchText(searchText);
            }

            public void Clear()
            {
                Column = -1;
                Text = null;
            }

            public bool IsActive
            {
                get
                {
                    return Text != null;
                }
            }

            /// <summary>
            /// The word array is cloned, so replacing or changing the copy's array leaves the
            /// original untouched.
            /// </summary>
            public SearchAction Copy()
            {
                return new SearchAction() { Column = this.Column, Text = (string[])Text?.Clone() };
            }

            /// <summary>
            /// Splits on spaces and drops empty entries, so "  foo   bar " gives the two words foo
            /// and bar. Blank input makes the search inactive.
            /// </summary>
            public void SetSearchText(string searchText)
            {
                if (string.IsNullOrWhiteSpace(searchText))
                {
                    Text = null;
                }
                else
                {
                    Text = searchText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }

            /// <summary>
            /// Joins the words with a comma and a space for the printed header. GetHeadText calls
            /// this only while the search is active.
            /// </summary>
            public override string ToString()
            {
                return string.Join(", ", Text);
            }
        }
       

        /// <summary>
        /// ClearSearch clears this object in place rather than replacing it, so RepeatLastSearch
        /// and SaveColumnsVisibility have an action to pass to Search.
        /// </summary>
        private SearchAction _searchAction = new SearchAction();

        /// <summary>
        /// Deze grid function kan toegepast worden bijvoorbeeld wanneer het venster van deze grid wordt geactiveerd.
        /// </summary>
        /// <returns>Aantal rijen na het zoeken</returns>
        public int RepeatLastSearch()
        {
            // Returns the number of showable rows after filtering. With no active search, it
            // removes any filter and returns the full row count.
            return Search(_searchAction);
        }
        /// <summary>
        /// Search for text in the selected columns.
        /// </summary>
        /// <param name="searchText">The find string: no quotes required, many words in the search field are treated as OR statements </param>
        public int Search(string searchText)
        {
            // Builds a SearchAction over all visible columns (Column -1) from the text.
            return Search(new SearchAction(searchText));
        }

        /// <summary>
        /// Stores the action, scrolls to the top and rebuilds the filtered list from _allRows. The
        /// first search replaces the shared list with a new one, so _allRows itself is never
        /// filtered. The result is sorted, the selection moves to the first row, and the panel is
        /// repainted synchronously.
        /// </summary>
        public int Search(SearchAction newSearchAction)
        {
            if (newSearchAction == null || !newSearchAction.IsActive)
            {
                ClearSearch();
                return _showableRows.Count;
            }

            _searchAction = newSearchAction;
            _verticalScrollBar.Value = 0;
            if (_showableRows == _allRows)
            {
                _showableRows = new List<NorlaniaGridRow>();
            }

            _showableRows.Clear();
            foreach (var row in _allRows)
            {
                if (IsRowShowable(row))
                {
                    _showableRows.Add(row);
                }
            }

            Sort();

            _selectedRow = 0;
            _panelContent.Invalidate();
            _panelContent.Update();

            return _showableRows.Count;
        }

        /// <summary>
        /// Across all columns, a row is shown when at least one visible, non-empty cell satisfies
        /// StringTools.ContainsAllOf for the words. A specific Column is tested whether or not it
        /// is visible. Null rows are never shown, and every non-null row is shown while no search
        /// is active.
        /// </summary>
        private bool IsRowShowable(NorlaniaGridRow row)
        {
            if (row == null) return false;
            if (!_searchAction.IsActive) return true;

            if (_searchAction.Column < 0)
            {
                for (int c = 0; c < _columns.Count; c++)
                {
                    string value = row.GetValue(c);
                    if (_columns[c].Visible && !string.IsNullOrEmpty(value) && StringTools.ContainsAllOf(value, _searchAction.Text))
                    {
                        return true;
                    }
                }

                return false;
            }

            return StringTools.ContainsAllOf(row.GetValue(_searchAction.Column), _searchAction.Text);
        }

        /// <summary>
        /// Clears the words. When a filtered list exists, it empties that list and points
        /// _showableRows back at _allRows, then resets selection and scroll and sorts again.
        /// Emptying the filtered list first leaves _allRows untouched, because the two are
        /// different objects at that point.
        /// </summary>
        public void ClearSearch()
        {
            if (_searchAction == null)
                _searchAction = new SearchAction();

            _searchAction.Clear();

            if (_allRows == _showableRows)
                return;

            _showableRows.Clear();
            _selectedRow = 0;
            _showableRows = _allRows;
            _verticalScrollBar.Value = 0;

            Sort();

            _panelContent.Invalidate();
            _panelContent.Update();
        }

        /// <summary>
        /// Reapplies the stored sort and resets scroll and selection when the top row now lies past
        /// the end. It raises RowSelectionChanged because rows may have moved under the selection
        /// index.
        /// </summary>
        public virtual void Sort()
        {
            Sort(_sortedColumn, _sortAscending);
            if (_topRow > _showableRows.Count)
            {
                _verticalScrollBar.Value = 0;
                _selectedRow = 0;
            }
            TriggerSelectionChangedEvent();
        }

        /// <summary>
        /// If number of columns is 5 then column between (-1, ..., 4) where -1 is a pseudo-column with the checkbox
        /// </summary>
        /// <param name="column"></param>
        /// <param name="ascending"></param>
        public void Sort(int column, bool ascending)
        {
            // Sorting by -2, or by an index past the last column, leaves the order, the stored
            // sort state and the header unchanged. List.Sort is not stable, and the final Id
            // comparison gives rows with equal values a fixed relative order.
            if (column < SORT_CHECK_COLUMN) //-2 eg. no sorting
                return;
            if (column >= _columns.Count)
                return;

            _showableRows.Sort(
                (row1, row2) =>
                {
                    // Null rows come first when ascending and last when descending.
                    if (row1 == null && row2 == null)
                        return 0;
                    else if (row1 == null && row2 != null)
                        return ascending ? -1 : 1;
                    else if (row1 != null && row2 == null)
                        return ascending ? 1 : -1;
                    else if (column == SORT_CHECK_COLUMN) ////-1 only check no other columns
                    {
                        // When sorting by the checkbox column, checked rows come before unchecked
                        // rows in ascending order.
                        if (row1.Checked == row2.Checked) return 0;
                        if (row1.Checked) return ascending ? -1 : 1;
                        return ascending ? 1 : -1;
                    }
                    else //actual sorting
                    {
                        int result = 0;

                        int col = column;
                        int sortTogether = -1;

                        // Multi-value columns first compare the chosen sub-field
                        // case-insensitively. The column-level comparison below decides only when
                        // the sub-fields are equal.
                        if (_columns[column] is NorlaniaGridMultiValueColumn)
                        {
                            IComparer comp = StringComparer.CurrentCultureIgnoreCase;
                            string v1 = row1.GetValue(column, _sortedField);
                            string v2 = row2.GetValue(column, _sortedField);

                            result = comp.Compare(v1, v2);
                        }

                        // SortOnColumn redirects the comparison to another column's values.
                        // SortTogetherWith pairs two columns: the lower index is compared first
                        // and the higher breaks ties. Example: with columns 3 and 5 sorted
                        // together, clicking either compares column 3, then column 5, then the Id.
                        if (_columns[col].SortOnColumn >= 0)
                        {
                            col = _columns[col].SortOnColumn;
                        }

                        if (_columns[col].SortTogetherWith >= 0)
                        {
                            int col1 = col;
                            col = Math.Min(col1, _columns[col1].SortTogetherWith);
                            sortTogether = Math.Max(col1, _columns[col1].SortTogetherWith);
                        }

                        if (result == 0)
                        {
                            // The column's own Comparer is used when set; otherwise a
                            // current-culture, case-insensitive string comparison is used.
                            IComparer comp = _columns[col].Comparer ?? StringComparer.CurrentCultureIgnoreCase;
                            result = comp.Compare(row1.GetValue(col), row2.GetValue(col));
                        }

                        if ((result == 0) && (sortTogether >= 0))
                        {
                            IComparer comp = _columns[sortTogether].Comparer ?? StringComparer.CurrentCultureIgnoreCase;
                            result = comp.Compare(row1.GetValue(sortTogether), row2.GetValue(sortTogether));
                        }

                        if (result == 0)
                        {
                            result = row1.Id.CompareTo(row2.Id);
                        }

                        // Descending order negates the whole result, including the Id tie-break.
                        if (!ascending)
                        {
                            result *= -1;
                        }

                        return result;
                    }
                });

            // The stored state is updated only when the column was accepted. SortComplete fires
            // after both panels have been repainted.
            _sortedColumn = column;
            _sortAscending = ascending;

            InvalidateAndRefreshContent();
            InvalidateAndRefreshHead();

            if (SortComplete != null)
            {
                SortComplete(this, new EventArgs());
            }
        }

        /// <summary>
        /// Links the two columns both ways, so sorting by either one uses the pair. Both arguments
        /// must be valid indexes into _columns.
        /// </summary>
        public void SortColumnsTogether(int col1, int col2)
        {
            _columns[col1].SortTogetherWith = col2;
            _columns[col2].SortTogetherWith = col1;
        }

        #endregion
        #region Access

        /// <summary>
        /// Returns Guid.Empty when there are no showable rows or the index is out of range. AddRow
        /// refuses rows with that Id, so Guid.Empty never matches a row in the grid.
        /// </summary>
        public Guid GetSelectedRowId()
        {
            if ((_showableRows.Count > 0) && (_selectedRow >= 0) && (_selectedRow < _showableRows.Count))
            {
                return _showableRows[_selectedRow].Id;
            }
            else
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// In multi-select mode, returns the Ids of the range limited to the showable rows;
        /// otherwise returns at most the single selected Id.
        /// </summary>
        public ICollection<Guid> GetSelectedRowIds()
        {
            ICollection<Guid> retVal;
            if (_multiSelectMode)
            {
                retVal = new List<Guid>(_multiSelection.LowerRow - _multiSelection.UpperRow + 1);
                for (int r = Math.Max(_multiSelection.UpperRow, 0); r <= Math.Min(_multiSelection.LowerRow, _showableRows.Count - 1); r++)
                {
                    retVal.Add(_showableRows[r].Id);
                }
            }
            else
            {
                retVal = new List<Guid>(1);
                Guid id = GetSelectedRowId();
                if (id != Guid.Empty)
                {
                    retVal.Add(id);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Clamps the range to the list before calling GetRange. Example with 10 rows: UpperRow -2
        /// with Count 5 becomes index 0, count 3, and UpperRow 8 with Count 5 becomes count 2.
        /// </summary>
        public List<NorlaniaGridRow> GetSelectedRows()
        {
            if (_multiSelectMode)
            {
                int index = _multiSelection.UpperRow;
                int count = _multiSelection.Count;
                if (index < 0)
                {
                    count += index;
                    index = 0;
                }
                if ((index + count) > _showableRows.Count)
                {
                    count = _showableRows.Count - index;
                }
                if (count <= 0) 
                    return new List<NorlaniaGridRow>();
                return _showableRows.GetRange(index, count);
            }
            else if (_selectedRow >= 0 && _selectedRow < _showableRows.Count)
                return new List<NorlaniaGridRow>() { _showableRows[_selectedRow] };
            else
                return new List<NorlaniaGridRow>();
        }

        /// <summary>
        /// Only rows that pass the current filter are considered, whereas CheckAll, CheckNone and
        /// CheckInvert change every row in _allRows.
        /// </summary>
        public ICollection<Guid> GetCheckedRowIds()
        {
            ICollection<Guid> retVal = new List<Guid>();
            foreach (NorlaniaGridRow row in _showableRows)
            {
                if (row.Checked)
                {
                    retVal.Add(row.Id);
                }
            }
            return retVal;
        }

        public ICollection<Guid> GetUncheckedRowIds()
        {
            ICollection<Guid> retVal = new List<Guid>();
            foreach (NorlaniaGridRow row in _showableRows)
            {
                if (!(row.Checked))
                {
                    retVal.Add(row.Id);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Includes rows hidden by the filter, in _allRows order.
        /// </summary>
        public ICollection<Guid> GetAllRowIds()
        {
            ICollection<Guid> retVal = new List<Guid>();
            foreach (NorlaniaGridRow row in _allRows)
            {
                retVal.Add(row.Id);
            }
            return retVal;
        }

        /// <summary>
        /// Does not raise RowCheckChanged, unlike toggling by click or Space. Refresh repaints the
        /// whole control synchronously.
        /// </summary>
        public void CheckAll()
        {
            for (int row = 0; row < _allRows.Count; row++)
            {
                _allRows[row].Checked = true;
            }
            Refresh();
        }

        public void CheckNone()
        {
            for (int row = 0; row < _allRows.Count; row++)
            {
                _allRows[row].Checked = false;
            }
            Refresh();
        }

        public void CheckInvert()
        {
            for (int row = 0; row < _allRows.Count; row++)
            {
                _allRows[row].Checked = !_allRows[row].Checked;
            }
            Refresh();
        }

        /// <summary>
        /// Stops at the first row with the Id. An unknown Id changes nothing but still causes a
        /// repaint.
        /// </summary>
        public void UncheckRow(Guid id)
        {
            for (int row = 0; row < _allRows.Count; row++)
            {
                if (_allRows[row].Id == id)
                {
                    _allRows[row].Checked = false;
                    break;
                }
            }
            Refresh();
        }

        public void CheckRow(Guid id)
        {
            for (int row = 0; row < _allRows.Count; row++)
            {
                if (_allRows[row].Id == id)
                {
                    _allRows[row].Checked = true;
                    break;
                }
            }
            Refresh();
        }

        /// <summary>
        /// Every row whose Id appears in ids is checked, and ids.Contains is evaluated once for
        /// each row of _allRows.
        /// </summary>
        public void CheckRows(IEnumerable<Guid> ids)
        {
            for (int row = 0; row < _allRows.Count; row++)
            {
                if (ids.Contains(_allRows[row].Id))
                {
                    _allRows[row].Checked = true;
                }
            }
            Refresh();
        }

        public void UncheckRows(IEnumerable<Guid> ids)
        {
            for (int row = 0; row < _allRows.Count; row++)
            {
                if (ids.Contains(_allRows[row].Id))
                {
                    _allRows[row].Checked = false;
                }
            }
            Refresh();
        }

        /// <summary>
        /// Counts showable rows, so the value reflects the current filter.
        /// </summary>
        public int RowCount
        {
            get
            {
                return _showableRows.Count;
            }
        }

        /// <summary>
        /// Returns the size of the range in multi-select mode; otherwise 1 whenever rows exist and
        /// _selectedRow is non-negative.
        /// </summary>
        public int SelectedRowCount
        {
            get
            {
                if (_showableRows.Count == 0)
                {
                    return 0;
                }
                else if (_multiSelectMode)
                {
                    return _multiSelection.LowerRow - _multiSelection.UpperRow + 1;
                }
                else if (_selectedRow >= 0)
                {
                    return 1;
                }
                return 0;
            }
        }


        /// <summary>
        /// Exposes the live column list itself, not a copy.
        /// </summary>
        public List<NorlaniaGridColumn> Columns
        {
            get
            {
                return _columns;
            }
        }
        #endregion

        #region Selection routines

        /// <summary>
        /// Runs the single-click handling first, so the selection and click events are current. In
        /// checked style it then toggles the row under the pointer again, and finally raises
        /// RowDoubleClicked for the selected row.
        /// </summary>
        protected virtual void OnContentMouseDoubleClick(object sender, MouseEventArgs e)
        {
            OnContentMouseClick(sender, e);
            if (_style == NorlaniaGridStyle.CheckedSelection)
            {
                int row = RowFromY(e.Y);
                SwitchCheck(row);
            }
            TriggerDoubleClickedEvent(e);
        }

        /// <summary>
        /// Ignores indexes outside the showable rows. It repaints only that row's strip and raises
        /// RowCheckChanged once for each toggled row.
        /// </summary>
        private void SwitchCheck(int row)
        {
            if ((row < 0) || (row >= _showableRows.Count)) return;
            _showableRows[row].Checked = !_showableRows[row].Checked;
            //Top -Bottom
            _panelContent.Invalidate(RowRectangle(row));
            _panelContent.Update();
            RowCheckChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Both click events report the selected row's Id and index. After a shift-click this is
        /// the moving end of the range. Nothing is raised when there are no showable rows.
        /// </summary>
        private void TriggerDoubleClickedEvent(MouseEventArgs e)
        {
            if (RowDoubleClicked != null && _showableRows.Count > 0)
            {
                RowDoubleClicked(this, new GridClickedEventArgs(_showableRows[_selectedRow].Id, _selectedRow));
            }
        }

        private void TriggerClickedEvent(MouseEventArgs e)
        {
            if (RowClicked != null && _showableRows.Count > 0)
            {
                RowClicked(this, new GridClickedEventArgs(_showableRows[_selectedRow].Id, _selectedRow));
            }
        }

        private void TriggerSelectionChangedEvent()
        {
            if (RowSelectionChanged != null)
            {
                RowSelectionChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Places the header across the top at DpiAwareY(16) height, the content below it and the
        /// scrollbar to the right of the content. This leaves a strip _cornerButtonWidth wide at
        /// the right edge for the corner buttons. Example: a client width of 500, a 16-wide
        /// scrollbar and 22-wide buttons leave 462 for header and content.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            _verticalScrollBar.Width = DpiAwareX(16); //16

            int panelContentWidth = ClientSize.Width - _verticalScrollBar.Width - _cornerButtonWidth;

            _panelHead.Top = 0;
            _panelHead.Left = 0;
            _panelHead.Width = panelContentWidth;
            _panelHead.Height = DpiAwareY(16);

            _panelContent.Top = _panelHead.Height;
            _panelContent.Left = 0;
            _panelContent.Width = panelContentWidth;
            _panelContent.Height = ClientSize.Height - _panelHead.Height;

            _verticalScrollBar.Top = _panelHead.Height;
            _verticalScrollBar.Height = (ClientSize.Height - _panelHead.Height);
            _verticalScrollBar.Left = panelContentWidth;

            _columnWidthsInitialized = false;

            InvalidateAndRefreshHead();
            InvalidateAndRefreshContent();
        }

        /// <summary>
        /// Creates the three child controls and wires the content panel's keyboard, mouse and paint
        /// events and the header's paint and click events. Their sizes are set later in
        /// OnSizeChanged.
        /// </summary>
        private void InitializeComponent()
        {
            this._verticalScrollBar = new System.Windows.Forms.VScrollBar();
            this._panelContent = new System.Windows.Forms.Panel();
            this._panelHead = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // verticalScrollBar
            // 
            this._verticalScrollBar.Name = "verticalScrollBar";
            this._verticalScrollBar.TabIndex = 2;
            this._verticalScrollBar.Enter += new System.EventHandler(this.OnVerticalScrollBarEnter);
            this._verticalScrollBar.ValueChanged += new System.EventHandler(this.OnVerticalScrollBarValueChanged);
            // 
            // panelContent
            // 
            this._panelContent.Location = new System.Drawing.Point(0, DpiAwareY(16));
            this._panelContent.Name = "panelContent";
            this._panelContent.TabIndex = 1;
            this._panelContent.TabStop = true;
            this._panelContent.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.OnContentPreviewKeyDown);
            this._panelContent.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnContentMouseDown);
            this._panelContent.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnContentMouseUp);
            this._panelContent.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnContentMouseMove);
            this._panelContent.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnContentMouseClick);
            this._panelContent.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.OnContentMouseDoubleClick);
            this._panelContent.Paint += new System.Windows.Forms.PaintEventHandler(this.OnContentPaint);
            // 
            // panelHead
            // 
            this._panelHead.Name = "panelHead";
            this._panelHead.TabIndex = 3;
            this._panelHead.Paint += new System.Windows.Forms.PaintEventHandler(this.OnHeadPaint);
            this._panelHead.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnHeadMouseClick);


            this.Controls.Add(this._verticalScrollBar);
            this.Controls.Add(this._panelHead);
            this.Controls.Add(this._panelContent);
            this.Name = "NorlaniaGrid";
            this.ResumeLayout(false);
        }


        /// <summary>
        /// While the button is held, moving off the anchor row turns on multi-select and extends
        /// the range. Dragging above the panel scrolls up one row per move event while rows remain
        /// above. Dragging below it scrolls down while rows remain below the view.
        /// </summary>
        private void OnContentMouseMove(object sender, MouseEventArgs e)
        {
            if (_mouseDown)
            {
                int lastClickedRow = RowFromY(e.Y);
                //if we already have a multirow selection --> don't check
                if (_multiSelection.FirstRow != lastClickedRow)
                {
                    _multiSelectMode = true;
                }
                if (_multiSelectMode)
                {
                    SelectRows(lastClickedRow);
                }
                //VerticalScroll
                if ((_multiSelectMode) && (e.Y < 0) && (_topRow > 0))
                {
                    _verticalScrollBar.Value--;
                }
                if ((_multiSelectMode) && (e.Y > _panelContent.Height))
                {
                    int rowsOnScreen = _panelContent.Height / _rowHeight;
                    if ((_topRow + rowsOnScreen) < RowCount)
                    {
                        _verticalScrollBar.Value++;
                    }
                }
            }
        }

        /// <summary>
        /// The end of the range is set from the release point, clamped by RowFromY. After a plain
        /// click, FirstRow and LastRow both sit on the clicked row.
        /// </summary>
        private void OnContentMouseUp(object sender, MouseEventArgs e)
        {
            _mouseDown = false;
            _multiSelection.LastRow = RowFromY(e.Y);
            TriggerSelectionChangedEvent();
        }

        /// <summary>
        /// Repaints the old range so that it disappears, then anchors a fresh single-row state at
        /// the pressed row. MouseClick later selects that row, and MouseMove may extend the range.
        /// </summary>
        private void OnContentMouseDown(object sender, MouseEventArgs e)
        {
            if (_multiSelectMode)
            {
                var updateRegion = new Region(RowRectangle(_multiSelection.LowerRow));
                for (int r = _multiSelection.UpperRow; r <= _multiSelection.LowerRow; r++)
                {
                    updateRegion.Union(RowRectangle(r));
                }
                _panelContent.Invalidate(updateRegion);
            }
            _mouseDown = true;
            SetMultiSelectionModeOff(RowFromY(e.Y));
        }

        /// <summary>
        /// RowFromY is an integral part of selecting a row on mouse press (not on hold), keydown and mouse click events. 
        /// Use multiselect for loading RowFromY on mouseHover event
        /// </summary>
        /// <param name="y"></param>
        /// <returns></returns>
        protected int RowFromY(int y)
        {
            // Example: y 40 with row height 18 and _topRow 10 gives 10 + 2 = 12. A negative y,
            // above the panel during a drag, counts as the top visible row. Results past the end
            // become the last row, or -1 when there are no rows.
            int row = y / _rowHeight;
            if (row < 0) row = 0;
            row = _topRow + row;
            if (row >= _showableRows.Count)
            {
                row = _showableRows.Count - 1;
            }
            return row;
        }


        /// <summary>
        /// Writes every value GetAllValues returns, without consulting column visibility, as quoted
        /// fields each followed by a tab. Embedded quotes are doubled, Environment.NewLine becomes
        /// \n, and a null value becomes two quotes; each row ends with a newline. Example: the
        /// values a"b and null give "a""b", a tab, "", and another tab.
        /// </summary>
        private void CopyToClipboard(List<NorlaniaGridRow> listRows)
        {
            // copy to clipboard
            StringBuilder toClipboard = new StringBuilder();

            foreach (NorlaniaGridRow row in listRows)
            {
                foreach (var cell in row.GetAllValues())
                {
                    if (cell == null)
                    {
                        toClipboard.Append(@""""""); toClipboard.Append('\t');
                    }
                    else
                    {
                        toClipboard.Append('\"');
                        toClipboard.Append(cell.Replace(@"""", @"""""").Replace(Environment.NewLine, "\n"));
                        toClipboard.Append('\"'); toClipboard.Append('\t');
                    }
                }
                toClipboard.AppendLine();
            }
            WindowsClipboard.CopyTextToClipboard(toClipboard.ToString());
        }

        /// <summary>
        /// Collapses the range onto one row, so UpperRow, LowerRow and Count describe only that
        /// row.
        /// </summary>
        private void SetMultiSelectionModeOff(int row)
        {
            _multiSelectMode = false;
            _multiSelection = new MultiSelectMode();
            _multiSelection.FirstRow = row;
            _multiSelection.LastRow = row;
        }
        /// <summary>
        /// FirstRow is the anchor and LastRow the moving end, in either order; UpperRow and
        /// LowerRow put them in order. Example: FirstRow 7 and LastRow 3 give UpperRow 3, LowerRow
        /// 7 and Count 5. Being a struct, it is changed through the _multiSelection field or
        /// replaced whole.
        /// </summary>
        private struct MultiSelectMode
        {
            public int UpperRow
            {
                get
                {
                    return Math.Min(FirstRow, LastRow);
                }
            }

            public int LowerRow
            {
                get
                {
                    return Math.Max(FirstRow, LastRow);
                }
            }

            public int Count
            {
                get
                {
                    return LowerRow - UpperRow + 1;
                }
            }

            public int FirstRow;
            public int LastRow;
        }

        #endregion

        #region public CopyToClipboard methods
        /// <summary>
        /// With any showable rows, the selected rows are copied. With none, the whole table is
        /// copied, and it is empty as well.
        /// </summary>
        public void CopySelectedToClipboard()
        {
            if (_showableRows.Count > 0)
            {
                CopyToClipboard(GetSelectedRows());
            }
            else
            {
                CopyToClipboard(); //whole table
            }
        }

        /// <summary>
        /// Copies the rows that pass the filter, in their current sorted order.
        /// </summary>
        public void CopyToClipboard()
        {
            CopyToClipboard(_showableRows);
        }
        #endregion

        #region Printing

        /// <summary>
        /// Builds the current date and time line and, while a search is active, adds a second line
        /// listing the search words.
        /// </summary>
        protected string GetHeadText()
        {
            DateTime now = DateTime.Now;
            var headText = I.T("Datum: {0}, Tijd: {1}", now.ToShortDateString(), now.ToShortTimeString());
            if (_searchAction.IsActive)
            {
                headText += Environment.NewLine + I.T("Zoekopdracht: {0}", _searchAction.ToString());
            }
            return headText;
        }

        /// <summary>
        /// Splits the rows over tables that each fit cmyHeight. Before a row is added, a table
        /// whose calculated height already reaches the limit gives up its last row, has its new
        /// last row underlined, and is closed. The removed row then starts the next table after its
        /// header. Every fifth row is underlined, each table ends with an empty row bordered left
        /// and right, and no rows give an empty collection.
        /// </summary>
        internal ICollection<PrintableTable> GeneratePrintableTables(StyleDefinitions styleDefinitions, float cmxWidth, float cmyHeight, bool selectedRowsOnly)
        {
            var retVal = new Collection<PrintableTable>();
            List<NorlaniaGridRow> rows = selectedRowsOnly ? GetSelectedRows() : _showableRows;
            if (rows.Count <= 0) return retVal;

            PrintableTable table = CreateTable(cmxWidth);
            int rowCount = 0;

            foreach (NorlaniaGridRow row in rows)
            {
                if (table.CmyCalculateHeight(styleDefinitions, null) >= cmyHeight)
                {
                    //New table and copy of last row from old table
                    PrintableTableCell[] lastRow = table.GetLastRow();
                    table.RemoveRow();
                    table.UnderlineLastRow();

                    retVal.Add(table);
                    table = CreateTable(cmxWidth);
                    table.AddRow(lastRow);

                    // Setting 1 and then incrementing makes the next added row number 2, because
                    // the carried-over row counts as number 1.
                    rowCount = 1;
                }
                rowCount++;

                table.AddRow(row.GetAllValues(), "", PrintableTable.Border.None, 0, int.MaxValue, false);
                if (rowCount % 5 == 0)
                {
                    table.UnderlineLastRow();
                }
            }

            string[] emptyRow = new string[table.ColCount];
            table.AddRow(emptyRow, null, PrintableTable.Border.Left | PrintableTable.Border.Right, 0, int.MaxValue, false);

            retVal.Add(table);

            return retVal;
        }

        /// <summary>
        /// Converts screen widths to print widths by dividing pixels by DpiAwareX(40) and capping
        /// the result at 4; with a divisor of 40, 120 pixels give 3 and 200 give 4. Hidden columns
        /// get width 0, and FillWidth columns share what remains of cmxWidth. The first row holds
        /// the column names, shortened by ShortenName.
        /// </summary>
        private PrintableTable CreateTable(float cmxWidth)
        {
            float drie = DpiAwareX(40); //120%  ->  30
            PrintableTable retVal = new PrintableTable();
            float[] colWidths = new float[_columns.Count];
            TextAlignment[] colAligns = new TextAlignment[_columns.Count];
            int num = 0;
            float remainingWidth = cmxWidth;
            for (int i = 0; i < _columns.Count; i++)
            {
                if (!_columns[i].Visible)
                {
                    colWidths[i] = 0f;
                }
                else if (_columns[i].WidthType == NorlaniaGridColumn.ColumnWidthType.FillWidth)
                {
                    num++;
                }
                else
                {
                    float w = (_columns[i].Width / drie);
                    if (w > 4f) w = 4f;
                    
                    colWidths[i] = w;
                    remainingWidth -= colWidths[i];
                }

                if (_columns[i].AlignLeft)
                {
                    colAligns[i] = TextAlignment.Left;
                }
                else
                {
                    colAligns[i] = TextAlignment.Right;
                }
            }

            // Example: with cmxWidth 27 and fixed columns using 8, two FillWidth columns get 9.5
            // each. If the fixed columns already use the whole width, the fill columns keep width
            // 0.
            if (num > 0 && remainingWidth > 0)
            {
                float w = remainingWidth / num;
                for (int i = 0; i < _columns.Count; i++)
                {
                    if (_columns[i].WidthType == NorlaniaGridColumn.ColumnWidthType.FillWidth && _columns[i].Visible)
                    {
                        colWidths[i] = w;
                    }
                }
            }

            for (int i = 0; i < _columns.Count; i++)
            {
                retVal.AddColumn(colWidths[i], colAligns[i]);				
            }

            string[] contents = new string[retVal.ColCount];
            for (int i = 0; i < colWidths.Length; i++)
            {
                contents[i] = ShortenName(_columns[i].Name, colWidths[i]);
            }

            retVal.AddRow(contents, null, PrintableTable.Border.Above | PrintableTable.Border.Below, 0, int.MaxValue, false);

            return retVal;
        }

        /// <summary>
        /// Uses an 8-point Arial default style and splits the rows into tables 27 wide and 17 high,
        /// one page per table. Each page places its table 2 down and 1 in, a right-aligned page
        /// number at 19, and the optional head text at 1. totalRow is added only to the last table.
        /// </summary>
        public PrintableDocument GeneratePrintableDocument(string headText, string[] totalRow, bool isPrintSelectedRows)
        {
            var styleDefinitions = new Dictionary<string, StyleDefinition>();
            var styleDefault = new StyleDefinition();
            styleDefault.Name = "default";
            styleDefault.Id = "default";
            styleDefault.Family = "Arial";
            styleDefault.Size = 8;
            styleDefinitions.Add(styleDefault.Name, styleDefault);

            var printableDocument = new PrintableDocument();
            printableDocument.Styles = new StyleDefinitions(styleDefinitions);

            ICollection<PrintableTable> tables = GeneratePrintableTables(printableDocument.Styles, 27, 17, isPrintSelectedRows);

            int page = 0;
            foreach (PrintableTable table in tables)
            {
                page = page + 1;
                table.CmyTop = 2; //20mm
                table.CmxLeft = 1; //10mm

                // page counts from 1, so page == tables.Count identifies the last table.
                if (page == tables.Count && totalRow != null)
                {
                    table.AddRow(totalRow, "", PrintableTable.Border.None, 0, int.MaxValue, false);
                }

                PrintableText paging = new PrintableText();

                paging.Text = I.T("Pagina {0} van {1}", page, tables.Count);
                paging.TextAlignment = TextAlignment.Right;
                paging.CmyTop = 19; //width--> DIN A4-formaat is 210 x 297 mm (21cm x 29,7cm)
                paging.CmxLeft = table.CmxLeft;
                paging.CmxWidth = 27;

                var objects = new Collection<PrintableObject>();
                objects.Add(table);
                objects.Add(paging);

                if (!string.IsNullOrEmpty(headText))
                {
                    PrintableText head = new PrintableText();
                    head.CmyTop = 1; //10mm
                    head.CmxLeft = table.CmxLeft;
                    head.CmxWidth = 27;
                    head.Text = headText;

                    objects.Add(head);
                }
                printableDocument.AddPage(objects);
            }
            return printableDocument;
        }

        /// <summary>
        /// Replaces four specific header names with shorter forms when the print column is narrow,
        /// comparing against the width units CreateTable uses. Example: Medewerker at width 0.8
        /// gives Mw, at 1.5 gives Medew., and from 1.7 keeps the full name. Other names are
        /// returned unchanged.
        /// </summary>
        protected string ShortenName(string colHead, float cmxWidth)
        {
            if ("Medewerker".Equals(colHead))
            {
                if (cmxWidth < 1)
                    return "Mw";
                if (cmxWidth < 1.7f)
                    return "Medew.";
            }

            if ("Gedeclareerd".Equals(colHead))
            {
                if (cmxWidth < 1)
                    return "Decl.";
                if (cmxWidth < 2)
                    return "Gedecl.";
            }

            if ("Advocaat".Equals(colHead))
            {
                if (cmxWidth < 1.7f)
                    return "Adv.";
            }

            if ("Onderneming".Equals(colHead))
            {
                if (cmxWidth < 2f)
                    return "Ond.";
            }

            return colHead;
        }
        #endregion
    }

}
