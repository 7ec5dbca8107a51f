/*
 * Extension helpers for WinForms control trees: one collects descendants of a given type by
 * recursing through every child, one tests whether a control lies anywhere below a parent, and one
 * draws a light gray border.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Norlania.GUI
{
    public static class ControlTools
    {
        public static IEnumerable<TControl> GetAllControlsOfType<TControl>(this Control parent) where TControl : Control
        {
            var controls = parent.Controls.OfType<TControl>();
            // Each level yields its own direct matches first, then the matches from each child's
            // subtree in turn; the sequence is built lazily.
            return controls.Concat(parent.Controls.OfType<Control>().SelectMany(control => control.GetAllControlsOfType<TControl>()));
        }

        public static void DrawLightGrayControlBorder(Graphics g, Control control) => ControlPaint.DrawBorder(g, control.ClientRectangle, Color.LightGray, ButtonBorderStyle.Solid);

        /// <summary>
        /// Checks if a certain control exist beneath a control, recursively
        /// </summary>
        public static bool ContainsRecursive(this Control parent, Control control)
        {
            // A control without children returns false before Contains is consulted.
            if (!parent.HasChildren) return false;

            if (parent.Contains(control)) return true;

            foreach (Control subControl in parent.Controls)
            {
                if (ContainsRecursive(subControl, control)) return true;
            }

            return false;
        }
    }

}
