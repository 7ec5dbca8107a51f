/*
 * Contract for a database import with a file path and a Start call that reports progress messages.
 */
using Norlania.Library;

#pragma warning disable 1591

namespace SolneTec.DatabaseLayer.Import
{
	public interface IDbImport : IProgressMessenger
	{
		string DatabaseFile { get; set; }

		void Start();
	}
}
