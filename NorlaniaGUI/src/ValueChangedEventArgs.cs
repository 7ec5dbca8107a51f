/*
 * Event data that cannot change: both values are fixed by the constructor and only read
 * afterwards, and either may be null since they are plain objects.
 */
using System;

namespace Norlania.GUI
{
    /// <summary>
    /// Carries the value before and after a change.
    /// </summary>
    public class ValueChangedEventArgs : EventArgs
    {
        private readonly object _oldValue;
        private readonly object _newValue;

        public ValueChangedEventArgs(object oldValue, object newValue)
        {
            _oldValue = oldValue;
            _newValue = newValue;
        }

        public object OldValue
        {
            get { return _oldValue; }
        }

        public object NewValue
        {
            get { return _newValue; }
        }
    }
}
