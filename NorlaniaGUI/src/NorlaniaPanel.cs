/*
 * An auto-scrolling panel whose AddControl appends to its Controls collection.
 */
using System.Windows.Forms;

namespace Norlania.GUI
{
    public class NorlaniaPanel : IxmemexControl
    {
        public NorlaniaPanel()
        {
            this.AutoScroll = true;
        }

        public void AddControl(Control ctrl)
        {
            this.Controls.Add(ctrl);
        }
    }
}
