using System.Collections.Generic;
using Norlania.Library.Printing;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.VariableDefinitions
{
	/// <summary>
	/// Definition of the 'advocaat' variables, used to set the 'advocaat' placeholders.
	/// This is identical to 'lawyer', but with Dutch names.
	/// </summary>
	public class AdvocaatVariables : LawyerVariables
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="e">Employee to get the information from (lawyer).</param>
		public AdvocaatVariables(Employee e)
			: base(e)
		{

		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="employees">Employees to get the information from (lawyers).</param>
		public AdvocaatVariables(IEnumerable<Employee> employees)
			: base(employees)
		{

		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="c">Case to get the information from. Lawyer will be case lawyer.</param>
		public AdvocaatVariables(Case c)
			: base(c)
		{

		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="invoice">Invoice to get the information for.</param>
		public AdvocaatVariables(FinalInvoice invoice)
			: base(invoice)
		{

		}

		/// <summary>
		/// Gets the variable to go with this definition.
		/// </summary>
		/// <param name="variableName">Variable name (with advocaat. prefix).</param>
		/// <returns>String value for this variable.</returns>
		public override string GetValue(string variableName)
		{
			// Exact, case-sensitive match on the Dutch names, each mapped to its "lawyer." key on
			// the base. Any other name, including the base's own "lawyer." names, gets the error
			// text.
			switch (variableName)
			{
				case "advocaat.bar":
					return base.GetValue("lawyer.bar");

				case "advocaat.naam":
					return base.GetValue("lawyer.name");

				case "advocaat.naam_zonder_titels":
					return base.GetValue("lawyer.name_without_titles");

				case "advocaat.code":
					return base.GetValue("lawyer.code");

				case "advocaat.email":
					return base.GetValue("lawyer.email");

				case "advocaat.telefoon":
					return base.GetValue("lawyer.phone");
			}

			return "ERROR: Unknown variable name '" + variableName + "'.";
		}

		/// <summary>
		/// Gets the prefix that this variable definition uses.
		/// </summary>
		public override string Prefix
		{
			get
			{
				// Must match the prefix used in the case labels above.
				return "advocaat";
			}
		}
	}
}
