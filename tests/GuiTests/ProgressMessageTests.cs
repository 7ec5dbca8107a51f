/*
 * Checks that the progress window follows a process through its events. A small IProgressMessenger
 * raises started, message changed and finished in that order, and a callback between the last two
 * checks the window while the process is still running.
 */
using System;
using DialogTests;
using Norlania.GUI;
using Norlania.Library;
using Xunit;

namespace GuiTests
{
    public class ProgressMessageTests
    {
        private class Process : IProgressMessenger
        {
            public event EventHandler ProgressMessageChanged;
            public event EventHandler ProcessStarted;
            public event EventHandler ProcessFinished;
            public string ProgressMessage { get; private set; }

            public void Run(Action<string> duringStep)
            {
                ProcessStarted?.Invoke(this, EventArgs.Empty);
                ProgressMessage = "Stap 1 van 2";
                ProgressMessageChanged?.Invoke(this, EventArgs.Empty);
                // The callback runs after the message change and before the finish, the moment the
                // window must be open and show the message.
                duringStep(ProgressMessage);
                ProcessFinished?.Invoke(this, EventArgs.Empty);
            }
        }

        [Fact]
        public void WindowFollowsTheProcess()
        {
            var window = new OnTopProgressMessage();
            var process = new Process();
            window.ProgressMessenger = process;

            process.Run(message =>
            {
                Ui.Pump(100);
                Assert.True(window.Visible);
                Assert.Equal(message, window.Text);
            });

            // After ProcessFinished the window is disposed, not just hidden.
            Assert.True(window.IsDisposed);
        }
    }
}
