namespace SolneTec.DatabaseLayer.Enumerations
{
	/// <summary>
	/// Rights on support code level for persons in the lawyer table.
	/// </summary>
	/// <remarks>
	/// Note: For lawyers, credit notes are only visible to everyone
	/// when their original invoice does not have another lawyer.
	/// </remarks>
	public enum LawyerPermission
	{
		/// <summary>
		/// Undefined
		/// </summary>
		Undefined = -1,

		/// <summary>
		/// Highest permission
		/// </summary>
		AllRights = 0,

		/// <summary>
		/// Can only see activities, disbursements and agenda in cases, where this person is lawyer
		/// </summary>
		OwnActivitiesAndOwnAgenda = 1,

		/// <summary>
		/// For team members with limited rights, can only view activities and disbursements, edit agenda of all,
		/// but they may only edit own activities and disbursements
		/// </summary>
		ActivitiesDisbursementsAndFullAgenda = 2,

		/// <summary>
		/// For team members with limited rights. Can only view activities and disbursements, edit agenda of all,
		/// but they may only edit own activities and disbursements.
		/// Additional rights to view urenoverzicht for all lawyers and offices.
		/// </summary>
		ActivitiesDisbursementsAndFullAgendaAndViewAllHours = 3,

		/// <summary>
		/// Same as 0, but does not have rights to see invoices that are not made by him, or in his cases
		/// and does not have rights to view reminders (herinneringen)
		/// </summary>
		AllRightsOwnInvoicesReminders = 4,

		/// <summary>
		/// Has rights to open cases in read only mode.
		/// Read only mode does not create "laatstbewerkt" stamp.
		/// He can't do anything else.
		/// </summary>
		ReadOnly = 5
	}

	/// <summary>
	/// License status for persons in the lawyer table.
	/// </summary>
	public enum LicenseStatus
	{
		/// <summary>
		/// License is correct and can be used normaly
		/// </summary>
		LicenseIsAllRight = 0,

		/// <summary>
		/// License has expired
		/// </summary>
		LicenseHasExpired = 1,

		/// <summary>
		/// No license
		/// </summary>
		LicenseHasNot = 2,

		/// <summary>
		/// License has just finished
		/// </summary>
		LicenseWarningsJustHasFinished = 3
	}
}
