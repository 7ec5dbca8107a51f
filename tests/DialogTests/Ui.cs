using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// WinForms wants one thread at a time, and the tests share one database.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DialogTests
{
    /// <summary>
    /// Drives modal dialogs from timers: each step runs on a tick of its own timer, started before
    /// the previous step runs, so a step that opens a modal window does not hold back the next.
    /// A watchdog closes every window every 15 s, and disposing stops what is left and closes every
    /// window still open, so a test always ends.
    /// </summary>
    internal sealed class Ui : IDisposable
    {
        private static readonly List<Exception> _errors = new List<Exception>();
        private readonly List<Timer> _timers = new List<Timer>();

        static Ui()
        {
            Application.ThreadException += (sender, e) => _errors.Add(e.Exception);
        }

        public Ui(params Action[] steps)
            : this(steps.Select(step => (Func<bool>)(() => { step(); return true; })).ToArray())
        {
        }

        /// <summary>
        /// A step that returns false is tried again on the next tick (it waits for a window).
        /// </summary>
        public Ui(params Func<bool>[] steps)
        {
            var watchdog = new Timer { Interval = 15000 };
            watchdog.Tick += (sender, e) => CloseAll();
            _timers.Add(watchdog);
            watchdog.Start();
            Schedule(steps, 0);
        }

        private Timer Schedule(Func<bool>[] steps, int index)
        {
            if (index >= steps.Length)
                return null;
            var timer = new Timer { Interval = 300 };
            _timers.Add(timer);
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                Timer next = Schedule(steps, index + 1);
                try
                {
                    if (steps[index]())
                        return;
                    next?.Stop();
                    timer.Start();
                }
                catch (Exception ex)
                {
                    _errors.Add(ex);
                    CloseAll();
                }
            };
            timer.Start();
            return timer;
        }

        private static void CloseAll()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Close();
        }

        public static T Open<T>() where T : Form => Application.OpenForms.OfType<T>().Last();

        public static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        public static Button FindButton(Control parent, string text) =>
            parent.Controls.OfType<Button>().SingleOrDefault(button => button.Text == text)
            ?? parent.Controls.Cast<Control>().Select(child => FindButton(child, text)).FirstOrDefault(button => button != null);

        /// <summary>
        /// The open message box; null when none is open.
        /// </summary>
        public static Form OpenMessageBox() => Application.OpenForms.Cast<Form>().LastOrDefault(form => form.GetType().Name.Contains("MessageBox"));

        /// <summary>
        /// The text of a message box (Mono keeps it in a field of its form).
        /// </summary>
        public static string MessageBoxText(Form box) =>
            (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);

        /// <summary>
        /// Closes the open message box; false when none is open.
        /// </summary>
        public static bool CloseMessageBox()
        {
            Form box = OpenMessageBox();
            box?.Close();
            return box != null;
        }

        /// <summary>
        /// Types the file name into the save dialog and saves; false while the dialog is not open.
        /// </summary>
        public static Func<bool> SaveAs(string file) => () =>
        {
            Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(open => open.Text == "Save As");
            if (dialog == null)
                return false;
            dialog.Controls.OfType<ComboBox>().Single(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
            FindButton(dialog, "Save").PerformClick();
            return true;
        };

        /// <summary>
        /// Lets timers and queued paints run, and fails on an exception raised by one of them.
        /// </summary>
        public static void Pump(int milliseconds)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            ThrowErrors();
        }

        public static void ThrowErrors()
        {
            var errors = _errors.ToList();
            _errors.Clear();
            Assert.Empty(errors);
        }

        public void Dispose()
        {
            foreach (var timer in _timers)
            {
                timer.Stop();
                timer.Dispose();
            }
            CloseAll();
            ThrowErrors();
        }
    }
}
