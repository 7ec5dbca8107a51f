namespace SolneTec.DatabaseLayer.Enumerations
{
	/// <summary>
	/// Numbers do not match LineType even where the names match. ClientContribution is 1 here but 2
	/// in LineType, and RvRBasisBedrag is 12 versus 19. A numeric cast between the two enums
	/// therefore gives the wrong member.
	/// </summary>
	public enum TurnoverType
	{
		/// <summary>
		/// Undefined
		/// </summary>
		Undefined = 0,
		/// <summary>
		/// Eigen bijdrage
		/// </summary>
		ClientContribution = 1,
		/// <summary>
		/// Vast honorarium
		/// </summary>
		FixedFee = 2,
		/// <summary>
		/// Salary for trial lawyer
		/// </summary>
		SalaryTrialLawyer = 3,
		/// <summary>
		/// RvR total compensation
		/// </summary>
		RvRTotaalVergoeding = 4,
		/// <summary>
		/// Turnover for retainer
		/// </summary>
		Retainer = 5,
		/// <summary>
		/// Turnover for fee addition / mutation on draft invoice
		/// </summary>
		FeeMutation = 6,
		/// <summary>
		/// Turnover for succession
		/// </summary>
		SuccessionFee = 7,
		/// <summary>
		/// Turnover for Insolvency
		/// </summary>
		Insolvency = 8,

		/// <summary>
		/// Subtracted client contribution
		/// </summary>
		SubtractedClientContribution = 9,

		/// <summary>
		/// Af vergoeding kosten rechtsbijstand
		/// </summary>
		AfVergoedingKostenRechtsbijstand = 10,
		/// <summary>
		/// Proceskostenveroordeling door rechtbank
		/// </summary>
		ProceskostenveroordelingDoorRechtbank = 11,
		/// <summary>
		/// RvR basis bedrag
		/// </summary>
		RvRBasisBedrag = 12,
		/// <summary>
		/// RvR Reistijdvergoeding
		/// </summary>
		RvRReistijdvergoeding = 13,
		/// <summary>
		/// RvR Reiskostenvergoeding
		/// </summary>
		RvRReiskostenvergoeding = 14,
		/// <summary>
		/// RvR Vaste kostenvergoeding
		/// </summary>
		RvRVasteKostenvergoeding = 15
	}
}
