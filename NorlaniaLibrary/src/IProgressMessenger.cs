using System;

namespace Norlania.Library
{
    /// <summary>
    /// A long-running process that reports its start, its finish and a progress message (shown by
    /// Norlania.GUI's OnTopProgressMessage).
    /// </summary>
    public interface IProgressMessenger
    {
        event EventHandler ProgressMessageChanged;
        event EventHandler ProcessStarted;
        event EventHandler ProcessFinished;

        string ProgressMessage { get; }
    }
}
