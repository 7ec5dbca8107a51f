// The window of the product's stopwatch program, written from its callers: a small window with
// the running time, the description and one start/stop button. Stop hands the counted minutes
// (rounded up, at least one) with the case, description and time-writing group of the options to
// the client through GlobalMethods.StartSaveActivity, and closes the window.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Internationalization;
using SolneTec;
using SolneTec.CommandLineArguments;

namespace IxmemexStopwatch
{
    public class StopwatchForm : Form
    {
        private readonly StopwatchCommandLineArguments _arguments;
        /// <summary>
        /// Measures the counted time on its own; the timer below only redraws the label, so a late
        /// tick changes the display, not the minutes.
        /// </summary>
        private readonly Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// A Windows Forms timer, so its Tick runs on the window's thread and may set the label
        /// directly.
        /// </summary>
        private readonly Timer _timer = new Timer { Interval = 1000 };
        private readonly Label _labelTime = new Label { Name = "_labelTime", Font = new Font(FontFamily.GenericMonospace, 20F), AutoSize = true, Location = new Point(10, 10) };
        private readonly Label _labelDescription = new Label { Name = "_labelDescription", AutoSize = true, Location = new Point(12, 50) };
        private readonly Button _buttonStartStop = new Button { Name = "_buttonStartStop", Size = new Size(80, 28) };

        public StopwatchForm(StopwatchCommandLineArguments arguments)
        {
            _arguments = arguments;
            Text = I.T("Stopwatch");
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            TopMost = true;
            _labelDescription.Text = arguments.IsDescriptionSet ? arguments.Description : string.Empty;
            _labelDescription.Visible = arguments.WindowMode != StopwatchFormSizeMode.Min;
            // In Min mode the description is hidden and the window is 50 instead of 110 high,
            // leaving only the time and the button.
            ClientSize = arguments.WindowMode == StopwatchFormSizeMode.Min ? new Size(250, 50) : new Size(250, 110);
            _buttonStartStop.Location = new Point(160, 12);
            _buttonStartStop.Click += OnStartStopClick;
            _timer.Tick += (sender, e) => ShowTime();
            Controls.AddRange(new Control[] { _labelTime, _labelDescription, _buttonStartStop });

            // Shows 0:00:00 at once rather than waiting for the first tick.
            ShowTime();
            if (arguments.StartStopwatch)
            {
                Start();
            }
            else
            {
                _buttonStartStop.Text = I.T("Start");
            }
        }

        private void Start()
        {
            _stopwatch.Start();
            _timer.Start();
            _buttonStartStop.Text = I.T("Stop");
        }

        private void ShowTime()
        {
            // The colons are escaped because a TimeSpan custom format takes them only as literals;
            // 65 minutes 9 seconds shows as 1:05:09.
            _labelTime.Text = _stopwatch.Elapsed.ToString(@"h\:mm\:ss");
        }

        private void OnStartStopClick(object sender, EventArgs e)
        {
            // One button does both: a stopped watch starts, a running one ends the session below.
            if (!_stopwatch.IsRunning)
            {
                Start();
                return;
            }

            _stopwatch.Stop();
            _timer.Stop();
            // For example 90 seconds gives 1.5, rounded up to 2; 20 seconds gives 1; a stop with
            // no time elapsed gives 0, raised to 1 by Math.Max.
            int minutes = Math.Max(1, (int)Math.Ceiling(_stopwatch.Elapsed.TotalMinutes));
            // Options that were not given go on as Guid.Empty for the case and the group and as
            // null for the description.
            GlobalMethods.StartSaveActivity(
                _arguments.IsCaseIdSet ? _arguments.CaseId : Guid.Empty,
                _arguments.IsDescriptionSet ? _arguments.Description : null,
                minutes,
                _arguments.IsInsolvencyTimeWritingGroupSet ? _arguments.InsolvencyTimeWritingGroupId : Guid.Empty);
            Close();
        }
    }
}
