/*
 * Makes the "AccountingSoap"-configured client usable through IYukiAuthenticate, with Authenticate
 * inherited.
 */
using SolneTec.YukiAccounting;


namespace SolneTec.Modules
{
	public class YukiAccountingSoapClient : AccountingSoapClient, IYukiAuthenticate
	{
		public YukiAccountingSoapClient() : base("AccountingSoap")
		{
		}
	}
}
