namespace SolneTec.DatabaseLayer.Enumerations
{
	/// <summary>
	/// Line type for invoicing
	/// </summary>
	public enum LineType
	{
		/// <summary>
		/// Undefined
		/// </summary>
		Undefined = 0,
		/// <summary>
		/// Fee, Salaris
		/// </summary>
		Fee = 1,
		/// <summary>
		/// Client contribution, eigen bijdrage
		/// </summary>
		ClientContribution = 2,
		/// <summary>
		/// Salary for trial lawyer
		/// </summary>
		SalaryTrialLawyer = 3,
		/// <summary>
		/// Retainer for the hourly salary, voorschot
		/// </summary>
		Retainer = 4,
		/// <summary>
		/// Office costs
		/// </summary>
		OfficeCosts = 5,
		/// <summary>
		/// RvR total compensation
		/// </summary>
		RvRTotaalVergoeding = 7,
		/// <summary>
		/// Tax-free disbursemtents
		/// </summary>
		DisbursementsNoTax = 9,
		/// <summary>
		/// Taxable disbursements
		/// </summary>
		DisbursementsTaxable = 10,
		/// <summary>
		/// Concepknop aftrek voorschotten, retainer knopje
		/// </summary>
		DeductedRetainer = 11,
		/// <summary>
		/// Concepknop successie, successie knopje
		/// </summary>
		SuccessionFee = 12,
		/// <summary>
		/// Fee, hours
		/// </summary>
		FeeUurbasis = 13,
		/// <summary>
		/// Fee, fixed price
		/// </summary>
		FeeVastePrijs = 14,
		/// <summary>
		/// Fixed fee
		/// </summary>
		VastePrijs = 15,
		/// <summary>
		/// Subtracted client contribution
		/// </summary>
		SubtractedClientContribution = 16,
		/// <summary>
		/// Bedrag te hoog van rechtsbijstand
		/// </summary>
		AfVergoedingKostenRechtsbijstand = 17,
		/// <summary>
		/// Procedure amount for the judge to pay
		/// </summary>
		ProceskostenveroordelingDoorRechtbank = 18,
		/// <summary>
		/// Base amount (RvR)
		/// </summary>
		RvRBasisBedrag = 19,
		/// <summary>
		/// Travel time compensation (RvR)
		/// </summary>
		RvRReistijdvergoeding = 20,
		/// <summary>
		/// Travel expenses compensation (RvR)
		/// </summary>
		RvRReiskostenvergoeding = 21,
		/// <summary>
		/// Compensation for fixed costs (RvR)
		/// </summary>
		RvRVasteKostenvergoeding = 22,
		/// <summary>
		/// Own (client) contribution
		/// </summary>
		EigenBijdrage = 23,
		/// <summary>
		/// Insolvency
		/// </summary>
		Insolvency = 24,
		/// <summary>
		/// Disbursements outside EU
		/// </summary>
		DisbursementsOutsideEU = 25
	}
}
