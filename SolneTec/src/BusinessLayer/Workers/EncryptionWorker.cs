/*
 * Runs either EncryptAllStrings or DecryptAllStrings over a set of crud objects, by default a
 * fixed list of crud singletons, and processes them in parallel while a progress window is shown.
 * Both public entry points route through DoWork. DoWork serializes runs on the same worker
 * instance and closes the window whether the work ends or fails.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using Norlania.DataAccess.AbstractClasses;
using Norlania.GUI;
using Internationalization;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Workers
{
	/// <summary>
	/// Class to encrypt all encryptable cruds or decrypt all encryptable cruds.
	/// </summary>
	public class EncryptionWorker
	{
		private enum WorkType
			: int
		{
			Encrypt,
			Decrypt
		}

		/// <summary>
		/// Instance-level lock: it keeps two runs on the same EncryptionWorker from overlapping,
		/// but separate instances do not wait for each other.
		/// </summary>
		private readonly object _lock = new object();

		/// <summary>
		/// Start encrypt all model of all <paramref name="crudsToEncrypt"/>.
		/// </summary>
		/// <param name="crudsToEncrypt">Specific cruds to encrypt (optional)</param>
		public void StartEncypt(IEnumerable<ICrud> crudsToEncrypt = null)
		{
			// Passing null, or no argument, means every crud from GetEncryptableCruds; an empty
			// collection from the caller processes nothing.
			IEnumerable<ICrud> locCrudsToEncrypt = crudsToEncrypt ?? GetEncryptableCruds();
			DoWork(WorkType.Encrypt, locCrudsToEncrypt);
		}

		/// <summary>
		/// Start decrypt all model of all <paramref name="crudsToDecrypt"/>.
		/// </summary>
		/// <param name="crudsToDecrypt">Specific cruds to decrypt (optional)</param>
		public void StartDecrypt(IEnumerable<ICrud> crudsToDecrypt = null)
		{
			IEnumerable<ICrud> locCrudsToDecrypt = crudsToDecrypt ?? GetEncryptableCruds();
			DoWork(WorkType.Decrypt, locCrudsToDecrypt);
		}

		/// <summary>
		/// Executes the encrypt or decrypt work
		/// </summary>
		/// <param name="workType">type of work</param>
		/// <param name="cruds">list of crud objects to work with</param>
		private void DoWork(WorkType workType, IEnumerable<ICrud> cruds)
		{
			lock (_lock)
			{
				// The window is created inside the lock, so each run gets its own window, and it
				// is shown before its title is set.
				var form = new OnTopProgressMessage();
				try
				{
					form.Show();
					switch (workType)
					{
						case WorkType.Encrypt:
							form.Text = "Bezig met versleutelen . . .".T();
							break;
						case WorkType.Decrypt:
							form.Text = "Bezig met ontsleutelen . . .".T();
							break;
					}

					// Parallel.ForEach returns only after every crud has been processed; the cruds
					// run in no fixed order, and exceptions thrown by them are collected and
					// rethrown as an AggregateException after the loop.
					Parallel.ForEach(cruds, crud =>
					{
						switch (workType)
						{
							case WorkType.Encrypt:
								crud.EncryptAllStrings();
								break;
							case WorkType.Decrypt:
								crud.DecryptAllStrings();
								break;
						}
					});
				}
				finally
				{
					// This runs even when a crud throws, so the progress window never outlives the
					// work.
					form.Hide();
					form.Close();
					form.Dispose();
				}
			}
		}

		/// <summary>
		/// An iterator, so the crud instances are fetched lazily as Parallel.ForEach enumerates
		/// them; adding a crud here is enough to include it in the default encrypt and decrypt
		/// runs.
		/// </summary>
		private IEnumerable<ICrud> GetEncryptableCruds()
		{
			yield return ActivityAbbreviationCrud.Instance;
			yield return ActivityClientRelationshipCrud.Instance;
			yield return ActivityCrud.Instance;
			yield return ActivityTagCrud.Instance;
			yield return CaseClientRelationshipCrud.Instance;
			yield return CaseCrud.Instance;
			yield return CaseCategoryCrud.Instance;
			yield return ClientCategoryCrud.Instance;
			yield return ClientCrud.Instance;
			yield return ClientInCaseCrud.Instance;
			yield return ClientTagCrud.Instance;
			yield return CompanyCrud.Instance;
			yield return ContactInformationCrud.Instance;
			yield return ContactPersonCrud.Instance;
			yield return DeadlineAbbreviationCrud.Instance;
			yield return DeadlineCrud.Instance;
			yield return DisbursementAbbreviationCrud.Instance;
			yield return DisbursementClientRelationshipCrud.Instance;
			yield return DisbursementCrud.Instance;
			yield return EmailCrud.Instance;
			yield return ExtraAddressCrud.Instance;
			yield return ExtraFieldCrud.Instance;
			yield return ExtraFieldValueCrud.Instance;
			yield return FeePolicyCrud.Instance;
			yield return FixedTurnoverCrud.Instance;
			yield return HourRateCrud.Instance;
			yield return InvoicedActivityCrud.Instance;
			yield return InvoicedDisbursementCrud.Instance;
			yield return InvoiceLineCrud.Instance;
			yield return InvoiceCrud.Instance;
			yield return EmployeeCrud.Instance;
			yield return LegalAidCrud.Instance;
			yield return PaymentCrud.Instance;
			yield return PhaseCrud.Instance;
			yield return RecentActivityCrud.Instance;
			yield return RecofaReportCrud.Instance;
			yield return RecofaRetainerRequestCrud.Instance;
			yield return ReminderCrud.Instance;
			yield return RetainerCrud.Instance;
			yield return RoleCrud.Instance; 
			yield return TagCrud.Instance;
			yield return TijdschrijfgroepCrud.Instance;
			yield return HourAlarmCrud.Instance;
		}

	}
}
