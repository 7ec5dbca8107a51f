/*
 * A TreeView without expand glyphs or root lines, drawn in a bold font and double-buffered. It
 * highlights the selection itself by setting the selected node's colours, so the highlight stays
 * visible after focus leaves.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace Norlania.GUI
{
    /// <summary>
    /// A TreeView that looks like a ListView
    /// </summary>
    public class GroupView : TreeView
    {
        private TreeNode _lastSelectedNode = null;

        public GroupView()
        {
            ShowPlusMinus = false;
            ShowRootLines = false;
        
            this.Font = IxmemexFonts.BoldFont;

            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            KeepTreeViewSelectionAlsoWhenNotFocussed();
        }

        private void KeepTreeViewSelectionAlsoWhenNotFocussed()
        {
            // Hides the native highlight when focus is lost; the node colours set in HighlightNode
            // take its place.
            HideSelection = true;
            AfterSelect += (object sender, TreeViewEventArgs e) =>
            {
                // The previous node is reset before the new one is highlighted, so reselecting the
                // same node still leaves it highlighted.
                HighlightNode(_lastSelectedNode, false);
                HighlightNode(e.Node);
                _lastSelectedNode = e.Node;
            };
        }

        private void HighlightNode(TreeNode node, bool highlight = true)
        {
            if (node == null)
                return;

            var backColor = highlight ? SystemColors.Highlight : SystemColors.Window;
            var foreColor = highlight ? SystemColors.HighlightText : SystemColors.WindowText;

            node.BackColor = backColor;
            node.ForeColor = foreColor;
        }
    }
}
