namespace SolneTec.DatabaseLayer.Enumerations
{
	/// <summary>
	/// Enumeration for agenda item types
	/// </summary>
	public enum AgendaType
	{
		/// <summary>
		/// Undefined
		/// </summary>
		Undefined = -1,
		/// <summary>
		/// Deadline
		/// </summary>
		Deadline = 0,
		/// <summary>
		/// Something to do
		/// </summary>
		ToDo = 1,
		/// <summary>
		/// An appointment
		/// </summary>
		Appointment = 2,
		/// <summary>
		/// Assembly
		/// </summary>
		Assembly = 3
	}
}
