/*
 * Reads named options from a raw argument array, where an option is an element equal to "/" plus
 * its name and its value is the element right after it. The presence check, the string lookup and
 * the typed lookups all use the same exact prefix match. Lookups throw
 * CommandLineArgumentsException when the option or its value is absent or can't be parsed.
 */
namespace SolneTec.CommandLineArguments
{
    public class CommandLineArguments
    {
        private const string _optionPrefix = "/";

        protected string[] _arguments;

        public CommandLineArguments( string[] arguments )
        {
            _arguments = arguments;
        }

        public string GetStringValueForOption( string optionName )
        {
            if ( !ContainsOption( optionName ) )
            {
                throw new CommandLineArgumentsException( "Option " + WithPrefix( optionName ) + " not set as command line argument." );
            }
            // IndexOf takes the first match, so a repeated option uses its first value; for
            // {"/windowmode", "2"} the index is 0 and "2" is returned.
            int indexOfArgument = System.Array.IndexOf( _arguments, WithPrefix( optionName ) );
            if ( IsLastElement( indexOfArgument ) )
            {
                throw new CommandLineArgumentsException( "Value for command line option " + WithPrefix( optionName ) + " is not set." );
            }
            // The next element is returned as is, even if it starts with "/", so in {"/start",
            // "/windowmode"} the value of start is "/windowmode".
            return _arguments[indexOfArgument + 1];
        }

        public int GetIntValueForOption( string optionName )
        {
            string optionValue = GetStringValueForOption( optionName );
            // Parses with the current culture: "12" gives 12, while "1.5" or "" falls through to
            // the exception.
            if ( int.TryParse( optionValue, out int result ) )
            {
                return result;
            }
            throw new CommandLineArgumentsException( "Value '" + optionValue + "' for command line option " + WithPrefix( optionName ) + " is not an integer." );
        }

        public System.DateTime GetDateTimeValueForOption( string optionName )
        {
            string optionValue = GetStringValueForOption( optionName );
            // Parsers are tried in order (culture-aware, then ISO 8601, then the converter below),
            // and the first success decides the result.
            if ( System.DateTime.TryParse( optionValue, out System.DateTime result )
                || Norlania.Library.DataTypes.DateTools.TryParseIso8601String( optionValue, out result ) )
            {
                return result;
            }
            result = Norlania.Library.Converters.NorlaniaTypeConverter.ToDateTime( optionValue );
            if ( !Norlania.Library.Converters.NorlaniaTypeConverter.IsDateUnknown( result ) )
            {
                return result;
            }
            throw new CommandLineArgumentsException( "Value '" + optionValue + "' for command line option " + WithPrefix( optionName ) + " is not a valid date." );
        }

        public bool ContainsOption( string optionName )
        {
            // Matching is exact and case-sensitive, so "/Start" does not count as option "start".
            return System.Linq.Enumerable.Contains( _arguments, WithPrefix( optionName ) );
        }

        private string WithPrefix( string optionName )
        {
            return _optionPrefix + optionName;
        }

        private bool IsLastElement( int index )
        {
            return _arguments.GetUpperBound( 0 ) == index;
        }
    }

    public class CommandLineArgumentsException : System.Exception
    {
        public CommandLineArgumentsException( string message )
            : base( message )
        {
        }
    }
}
