/*
 * Contract for importing payments from a named file and reporting how many imported successfully.
 */
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.Import.Payments
{
	public interface IImportPayments
	{
		string Filename { get; set; }

		void ImportPayments();

		int CountSuccesfulImportedPayments { get; }
	}
}
