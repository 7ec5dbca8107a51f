/*
 * Twinfield finder search that returns error-code messages and passes the found results out
 * through the data parameter.
 */
using SolneTec.TwinfieldFinderService;

namespace SolneTec.Modules.Twinfield.Services
{
	public interface IFinderSoapClient
	{
		MessageOfErrorCodes[] Search(Header Header, string type, string pattern, int field, int firstRow, int maxRows, string[][] options, out FinderData data);
	}
}
