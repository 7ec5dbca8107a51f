/*
 * Exposes the stopwatch's startup options as typed properties over the inherited option lookup.
 * The presence checks report whether a flag was given at all. The value getters parse the argument
 * that follows it, and the window mode falls back to Basic instead of throwing.
 */
namespace SolneTec.CommandLineArguments
{
    public class StopwatchCommandLineArguments : SharedCommandLineArguments
    {
        private const string _insolvencyTimeWritingGroupOption = "tijdschrijfgroep";
        private const string _startOption = "start";
        private const string _windowMode = "windowmode";

        public StopwatchCommandLineArguments( string[] arguments ) : base( arguments )
        {
        }

        public bool StartStopwatch
        {
            get
            {
                return ContainsOption( _startOption );
            }
        }

        public bool IsInsolvencyTimeWritingGroupSet
        {
            get
            {
                return ContainsOption( _insolvencyTimeWritingGroupOption );
            }
        }

        public System.Guid InsolvencyTimeWritingGroupId
        {
            get
            {
                // Throws CommandLineArgumentsException when the option or its value is missing,
                // and Guid.Parse's FormatException when the text isn't a GUID.
                return System.Guid.Parse( GetStringValueForOption( _insolvencyTimeWritingGroupOption ) );
            }
        }

        public bool IsWindowModeSet
        {
            get
            {
                return ContainsOption( _windowMode );
            }
        }

        public StopwatchFormSizeMode WindowMode
        {
            get
            {
                try
                {
                    // The integer is cast with no range check, so "/windowmode 7" yields mode
                    // value 7 even if no member has that value.
                    return (StopwatchFormSizeMode)GetIntValueForOption( _windowMode );
                }
                catch
                {
                    return StopwatchFormSizeMode.Basic;
                }
            }
        }
    }
}
