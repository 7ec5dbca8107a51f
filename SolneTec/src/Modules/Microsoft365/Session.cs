/*
 * Microsoft 365 session; all token and expiry state comes from SessionTokens.
 */
using SolneTec.Modules.OAuth;

namespace SolneTec.Modules.Microsoft365
{
	public class Session : SessionTokens
	{
	}
}
