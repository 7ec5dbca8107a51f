/*
 * Panel that turns on double buffering when it is constructed.
 */
using System.Windows.Forms;

namespace Norlania.GUI
{
    public class DoubleBufferedPanel : Panel
    {
        public DoubleBufferedPanel()
        {
            DoubleBuffered = true;
        }
    }
}
