/*
 * Extension methods for TableLayoutPanel that hide and restore rows, find the row that holds a
 * nested control, and size a panel to its content. HideRow saves a copy of the row's size type and
 * height in a static store keyed by panel and row index. It then hides the row's controls and
 * collapses the row to an absolute height of 0. ShowRow restores from that store, so it does
 * nothing for a row that was never hidden through HideRow. The store is shared by all panels, and
 * its entries are never removed.
 */
using Norlania.Library.DataStructure;
using System.Linq;
using System.Windows.Forms;
using System;
using System.Collections.Generic;

namespace Norlania.GUI
{
    public static class LayoutTools
    {
        public static void SetRowVisibility(this TableLayoutPanel tableLayout, int row, bool visible, int? newRowHeight = null)
        {
            if (visible)
                ShowRow(tableLayout, row, newRowHeight);
            else
                HideRow(tableLayout, row);
        }

        public static void HideRow(this TableLayoutPanel tableLayout, int row)
        {
            var actualRowStyle = tableLayout.RowStyles[row];
            // A row that is already collapsed is skipped, so a second HideRow cannot overwrite the
            // saved style with the zero-height one.
            if (actualRowStyle.Height == 0 && actualRowStyle.SizeType == SizeType.Absolute)
                return;

            // A copy is stored because the live RowStyle object is changed just below.
            _rowStyles.Put(tableLayout, row, new RowStyle(actualRowStyle.SizeType, actualRowStyle.Height));

            SetVisibilityControlsInRow(tableLayout, row, false);

            tableLayout.RowStyles[row].Height = 0;
            tableLayout.RowStyles[row].SizeType = SizeType.Absolute;
        }

        public static void ShowRow(this TableLayoutPanel tableLayout, int row, int? newRowHeight = null)
        {
            // Because entries persist, any later ShowRow keeps restoring the style saved by the
            // first HideRow of that row.
            if (!_rowStyles.Contains(tableLayout, row))
                return;

            SetVisibilityControlsInRow(tableLayout, row, true);

            // An explicit newRowHeight is applied as an absolute height; without one, both the
            // saved height and the saved size type return.
            tableLayout.RowStyles[row].Height = newRowHeight ?? _rowStyles.Get(tableLayout, row).Height;
            tableLayout.RowStyles[row].SizeType = newRowHeight.HasValue ? SizeType.Absolute : _rowStyles.Get(tableLayout, row).SizeType;
        }

        /// <summary>
        /// GetRow returns -1 for a control that is not a direct child. In that case the method
        /// searches the direct children that have children of their own and returns the row of the
        /// first one for which ContainsRecursive is true. It returns -1 when none match.
        /// </summary>
        public static int GetRowRecursive(this TableLayoutPanel tableLayout, Control control)
        {
            int row = tableLayout.GetRow(control);
            if (row >= 0) return row;

            foreach (Control predecessor in tableLayout.GetControlsWithChildren())
            {
                if (predecessor.ContainsRecursive(control))
                    return tableLayout.GetRow(predecessor);
            }

            return -1;
        }

        public static IEnumerable<Control> GetControlsWithChildren(this TableLayoutPanel tableLayout)
        {
            var output = new List<Control>();
            foreach (Control control in tableLayout.Controls)
            {
                if (control.HasChildren)
                    output.Add(control);
            }

            return output;
        }

        /// <summary>
        /// Only direct child controls are matched, by the row index the panel assigns them.
        /// </summary>
        private static void SetVisibilityControlsInRow(TableLayoutPanel tableLayout, int row, bool visible)
        {
            foreach (Control control in tableLayout.Controls)
            {
                if (tableLayout.GetRow(control) == row)
                {
                    control.Visible = visible;
                }
            }
        }

        private static MatrixDictionary<TableLayoutPanel, int, RowStyle> _rowStyles = new MatrixDictionary<TableLayoutPanel, int, RowStyle>();

        public static void SetHeightBasedOnChildren(this TableLayoutPanel tableLayout)
        {
            tableLayout.Height = CalculateNeededHeight(tableLayout);
        }

        /// <summary>
        /// For each row, adds the larger of two heights: the absolute row height rounded up, and
        /// the tallest control plus its top and bottom margins. Percent and AutoSize rows count
        /// only their controls. For example, an absolute 20.5 row becomes 21, and a 23-px control
        /// with 3-px margins makes that row 29. The panel's padding and borders are not added.
        /// </summary>
        public static int CalculateNeededHeight(this TableLayoutPanel tableLayout)
        {
            int neededHeight = 0;

            for (int row = 0; row < tableLayout.RowCount; row++)
            {
                var rowStyle = tableLayout.RowStyles[row];

                int rowHeight = rowStyle.SizeType == SizeType.Absolute ? (int)Math.Ceiling(rowStyle.Height) : 0;

                for (int col = 0; col < tableLayout.ColumnCount; col++)
                {
                    Control control = tableLayout.GetControlFromPosition(col, row);
                    if (control == null)
                        continue;

                    int controlHeight = control.Height + control.Margin.Top + control.Margin.Bottom;
                    if (controlHeight > rowHeight)
                        rowHeight = controlHeight;
                }

                neededHeight += rowHeight;
            }

            return neededHeight;
        }
    }
}
