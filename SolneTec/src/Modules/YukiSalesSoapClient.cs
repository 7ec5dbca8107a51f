/*
 * Makes the "SalesSoap"-configured client usable through IYukiAuthenticate, with Authenticate
 * inherited.
 */
using SolneTec.YukiSales;


namespace SolneTec.Modules
{
	public class YukiSalesSoapClient : SalesSoapClient, IYukiAuthenticate
	{
		public YukiSalesSoapClient() : base("SalesSoap")
		{
		}
	}
}
