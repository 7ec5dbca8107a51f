using System.Windows.Forms;

namespace Norlania.GUI
{
    /// <summary>
    /// A Panel subclass that renders with a transparent background.
    /// </summary>
    /// <remarks>
    /// This control overrides <see cref="CreateParams"/> to apply WS_EX_TRANSPARENT and overrides
    /// <see cref="OnPaintBackground"/> to suppress default background painting. The result is a
    /// panel that appears transparent and allows paint updates to show through (useful for
    /// overlay or decorative panels).
    /// </remarks>
    public class TransparentPanel : Panel
    {
        /// <summary>
        /// Initializes a new instance of the TransparentPanel class with transparent background.
        /// </summary>
        public TransparentPanel() : base()
        {
            // no additional initialization required; transparency is handled by CreateParams
        }

        /// <summary>
        /// Adds WS_EX_TRANSPARENT to the extended window style so the panel does not paint its own background.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                // Windows reads CreateParams when the handle is created, so the style is applied
                // only at handle creation.
                CreateParams cp = base.CreateParams;
                // Windows with this style are painted after the siblings beneath them, so those
                // siblings show through wherever nothing is drawn.
                cp.ExStyle |= 0x20; // WS_EX_TRANSPARENT (32)
                return cp;
            }
        }

        /// <summary>
        /// Suppresses the default background painting so underlying controls (or overall form) show through.
        /// </summary>
        /// <param name="e">Paint event arguments (ignored).</param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // intentionally empty to allow transparent background
        }
    }
}
