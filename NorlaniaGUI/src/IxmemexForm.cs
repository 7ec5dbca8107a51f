/*
 * A base form that converts a fixed set of layout sizes to the screen's DPI and runs a one-time
 * hook after the first paint. On load it attaches itself to the open form named "MainForm" and
 * moves onto that form's screen. It also has helpers that move or shrink the window to keep it
 * inside the screen's working area. The constructor reads the desktop DPI before it computes the
 * _x and _y fields, because DpiAwareX and DpiAwareY read that DPI. MaximizeAt1200x800 sets a size
 * and then relies on MoveToStayOnScreen to place the window.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Norlania.GUI
{
    public class IxmemexForm : Form
    {
        /// <summary>
        /// Each field holds the logical pixel value in its name, scaled for horizontal DPI in the
        /// constructor; for example, at 144 DPI _x10 is 15 and _x300 is 450.
        /// </summary>
        protected readonly int _x5;
        protected readonly int _x10;
        protected readonly int _x20;
        protected readonly int _x30;
        protected readonly int _x100;
        protected readonly int _x130;
        protected readonly int _x150;
        protected readonly int _x200;
        protected readonly int _x300;
        protected readonly int _x400;
        protected readonly int _x500;
        protected readonly int _x600;
        protected readonly int _x1000;

        /// <summary>
        /// Same scheme as the _x fields, scaled with the vertical DPI.
        /// </summary>
        protected readonly int _y5;
        protected readonly int _y10;
        protected readonly int _y20;
        protected readonly int _y25;
        protected readonly int _y30;
        protected readonly int _y50;
        protected readonly int _y100;
        protected readonly int _y600;

        protected bool _initialized = false;

        /// <summary>
        /// 96 is the baseline DPI at which scaled values equal their inputs; the constructor
        /// overwrites both values with the real screen DPI.
        /// </summary>
        private readonly float _dpiX = 96;
        private readonly float _dpiY = 96;

        public IxmemexForm()
        {
            Font = IxmemexFonts.NormalFont;
            BackColor = System.Drawing.Color.White;

            // A Graphics object made from a zero window handle belongs to the desktop, so its DpiX
            // and DpiY are the screen's; the using block disposes it right after the read.
            using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                _dpiX = graphics.DpiX;
                _dpiY = graphics.DpiY;
            }

            // These must run after the DPI read above; otherwise every value would be scaled with
            // the 96 default.
            _x5 = DpiAwareX(5);
            _x10 = DpiAwareX(10);
            _x20 = DpiAwareX(20);
            _x30 = DpiAwareX(30);
            _x100 = DpiAwareX(100);
            _x130 = DpiAwareX(130);
            _x150 = DpiAwareX(150);
            _x200 = DpiAwareX(200);
            _x300 = DpiAwareX(300);
            _x400 = DpiAwareX(400);
            _x500 = DpiAwareX(500);
            _x600 = DpiAwareX(600);
            _x1000 = DpiAwareX(1000);

            _y5 = DpiAwareY(5);
            _y10 = DpiAwareY(10);
            _y20 = DpiAwareY(20);
            _y25 = DpiAwareY(25);
            _y30 = DpiAwareY(30);
            _y50 = DpiAwareY(50);
            _y100 = DpiAwareY(100);
            _y600 = DpiAwareY(600);
        }

        /// <summary>
        /// Multiplies by DpiX/96 and truncates toward zero. For example, 5 at 120 DPI gives 6.25,
        /// which becomes 6.
        /// </summary>
        public int DpiAwareX(int x)
        {
            return (int)(x * (_dpiX / 96.0f));
        }

        public int DpiAwareY(int y)
        {
            return (int)(y * (_dpiY / 96.0f));
        }

        public override bool Focused
        {
            get
            {
                return base.Focused;
            }
        }

        /// <summary>
        /// Set on the first OnPaint, so OnFirstPaint runs only once for each form instance, however
        /// often the form repaints.
        /// </summary>
        private bool _painted = false;

        protected override void OnPaint(PaintEventArgs e)
        {
            // The base paint and any Paint handlers run on every paint, before the one-time hook.
            base.OnPaint(e);
            if (_painted) return;
            _painted = true;
            OnFirstPaint(e);
        }

        /// <summary>
        /// An empty hook for subclasses, called after the first paint has completed, when the form
        /// has a handle and is on screen.
        /// </summary>
        public virtual void OnFirstPaint(PaintEventArgs e)
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The main window is found by its Name property, not by its type; if no open form has
            // that name, the form keeps its owner and position.
            var mainForm = Application.OpenForms
                .Cast<Form>()
                .FirstOrDefault(form => form.Name == "MainForm");

            if (mainForm != null)
            {
                // if its not a sub dialog => set owner to main window. Window stays on top of the main application
                if (Owner == null && this != mainForm) { Owner = mainForm; }

                // This runs even when Owner was already set, so sub dialogs also move to the main
                // window's screen.
                MoveToScreen(Screen.FromControl(mainForm));
            }
        }

        /// <summary>
        /// If the form's top-left corner already lies in the target working area, nothing changes.
        /// Otherwise the form keeps its offset from its current working area's origin and applies
        /// it to the new one; for example, (100,50) on an area starting at (0,0) becomes (2020,50)
        /// on an area starting at (1920,0).
        /// </summary>
        public void MoveToScreen(Screen screen)
        {
            var newWorkingArea = screen.WorkingArea;
            if (newWorkingArea.Contains(Location)) return;

            var oldScreen = Screen.FromControl(this);
            var oldWorkingArea = oldScreen.WorkingArea;
            Left = newWorkingArea.Left + (Left - oldWorkingArea.Left);
            Top = newWorkingArea.Top + (Top - oldWorkingArea.Top);
        }

        /// <summary>
        /// The right edge, plus an optional reserve of _x300 + _x10 (310 px at 96 DPI), is pulled
        /// back inside the working area first. Only if there is no right overflow is the left edge
        /// clamped. For example, with area Right 1920, form Right 1800 and the reserve, 2110
        /// exceeds 1920, so X moves left by 190. The vertical axis works the same way without a
        /// reserve.
        /// </summary>
        public void MoveToStayOnScreen(bool reserveSpaceForHelperScreen = true)
        {
            var hiddenSpaceForHelper = reserveSpaceForHelperScreen ? _x300 + _x10 : 0;

            var screen = Screen.FromControl(this);
            var workingArea = screen.WorkingArea;

            var newLocation = new System.Drawing.Point(Left, Top);
            if (Right + hiddenSpaceForHelper > workingArea.Right)
            {
                newLocation.X -= Right + hiddenSpaceForHelper - workingArea.Right;
            }
            else if (Left < workingArea.Left)
            {
                newLocation.X = workingArea.Left;
            }

            if (Bottom > workingArea.Bottom)
            {
                newLocation.Y -= Bottom - workingArea.Bottom;
            }
            else if (Top < workingArea.Top)
            {
                newLocation.Y = workingArea.Top;
            }

            Location = newLocation;
        }

        /// <summary>
        /// Uses the same reserve and overflow amounts as MoveToStayOnScreen, but shrinks the width
        /// and height instead of moving the form; overflow past the left or top edge is not
        /// handled.
        /// </summary>
        public void ResizeToStayOnScreen(bool reserveSpaceForHelperScreen = true)
        {
            var hiddenSpaceForHelper = reserveSpaceForHelperScreen ? _x300 + _x10 : 0;

            var screen = Screen.FromControl(this);
            var workingArea = screen.WorkingArea;

            var newSize = new System.Drawing.Size(Width, Height);
            if (Right + hiddenSpaceForHelper > workingArea.Right)
            {
                newSize.Width -= Right + hiddenSpaceForHelper - workingArea.Right;
            }

            if (Bottom > workingArea.Bottom)
            {
                newSize.Height -= Bottom - workingArea.Bottom;
            }

            Size = newSize;
        }

        /// <summary>
        /// Width minus ClientSize.Width is the frame thickness; adding it turns the wanted client
        /// width into an outer width. For example, with Width 416 and client width 400, a value of
        /// 500 sets Width to 516.
        /// </summary>
        public void SetClientSizeWidth(int newWidth)
        {
            var difference = Width - ClientSize.Width;
            Width = newWidth + difference;
        }

        public void SetClientSizeHeight(int newHeight)
        {
            var difference = Height - ClientSize.Height;
            Height = newHeight + difference;
        }

        /// <summary>
        /// When the working area is smaller than 1200x800 scaled to DPI, the form is maximized.
        /// Otherwise it gets exactly that size and is shifted on screen, with the helper space
        /// reserved by default.
        /// </summary>
        public void MaximizeAt1200x800()
        {
            var desiredWidth = DpiAwareX(1200);
            var desiredHeight = DpiAwareY(800);

            var screen = Screen.FromControl(this);
            var workingArea = screen.WorkingArea;

            if(workingArea.Width < desiredWidth || workingArea.Height < desiredHeight)
            {
                WindowState = FormWindowState.Maximized;
            }
            else
            {
                Width = desiredWidth;
                Height = desiredHeight;
                MoveToStayOnScreen();
            }
        }
    }
}
