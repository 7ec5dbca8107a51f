namespace SolneTec.DatabaseLayer.Enumerations
{
	/// <summary>
	/// Enumeration of the possible phases a case can have.
	/// Only positive integers can be in table 'cases'.
	/// Values start with 1
	/// </summary>
	public enum CasePhase
	{
		/// <summary>
		/// Only searching the GUI for cases that are not closed, or not archived
		/// This value will never be in the database.
		/// This value will not be shown in the combobox for people selecting search values.
		/// </summary>
		NotClosedOrArchived = -3,
		/// <summary>
		/// Only searching the GUI for cases that are not yet archived
		/// This value will never be in the database.
		/// This value will not be shown in the combobox for people selecting search values.
		/// </summary>
		NotArchived = -2,
		/// <summary>
		/// undefined value
		/// This value will never be in the database.
		/// This value will not be shown in the combobox for people selecting search values.
		/// </summary>
		Undefined = -1,
		/// <summary>
		/// Open phase
		/// </summary>
		PhaseOpen = 0,
		/// <summary>
		/// closed phase
		/// </summary>
		PhaseClosed = 1,
		/// <summary>
		/// archived phase
		/// </summary>
		PhaseArchive = 2
	}
}
