/*
 * Exception type for this module, holding a message and optionally the exception that caused it.
 */
namespace SolneTec.Modules.Twinfield
{
	public class TwinfieldException : System.Exception
	{
		public TwinfieldException(string message) : base(message)
		{
		}

		public TwinfieldException(string message, System.Exception innerException) : base(message, innerException)
		{
		}
	}
}
