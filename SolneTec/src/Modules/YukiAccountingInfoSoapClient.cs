/*
 * Makes the "AccountingInfoSoap"-configured client usable through IYukiAuthenticate, whose
 * Authenticate the base class supplies.
 */
using SolneTec.YukiAccountingInfo;

namespace SolneTec.Modules
{
	public class YukiAccountingInfoSoapClient : AccountingInfoSoapClient, IYukiAuthenticate
	{
		public YukiAccountingInfoSoapClient() : base("AccountingInfoSoap")
		{
		}
	}
}
