/*
 * Authenticates either by a key or by user name and password, returning a string.
 */
namespace SolneTec.Modules
{
	public interface IYukiAuthenticate
	{
		string Authenticate(string key);
		string AuthenticateByUserName(string username, string password);
	}
}
