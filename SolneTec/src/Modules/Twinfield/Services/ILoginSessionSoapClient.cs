/*
 * Twinfield logon that returns a session header, with the result, next action and cluster as out
 * parameters.
 */
using SolneTec.TwinfieldLoginSessionService;

namespace SolneTec.Modules.Twinfield.Services
{
	public interface ILoginSessionSoapClient
	{
		Header Logon(string user, string password, string organisation, out LogonResult LogonResult, out LogonAction nextAction, out string cluster);
	}
}
