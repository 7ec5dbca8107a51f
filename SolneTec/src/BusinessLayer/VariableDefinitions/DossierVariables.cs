using System.Collections.Generic;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.VariableDefinitions
{
	/// <summary>
	/// Definition of the 'dossier' variables, used to set the 'dossier' placeholders.
	/// </summary>
	public class DossierVariables : CaseVariables
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="c">Case to get the information from.</param>
		public DossierVariables(Case c)
			: base(c)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="cases">Cases to get the information from.</param>
		public DossierVariables(IEnumerable<Case> cases)
			: base(cases)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="invoice">Invoice to get the information from.</param>
		public DossierVariables(FinalInvoice invoice)
			: base(invoice)
		{
		}

		/// <summary>
		/// Gets the variable to go with this definition.
		/// </summary>
		/// <param name="variableName">Variable name (with dossier. prefix).</param>
		/// <returns>String value for this variable.</returns>
		public override string GetValue(string variableName)
		{
			// Case-sensitive fixed names are checked first. An extra field whose code equals one
			// of them, such as "naam", is never reached.
			switch (variableName)
			{
				case "dossier.naam":
					return base.GetValue("case.name");

				case "dossier.nummer":
					return base.GetValue("case.number");

				case "dossier.advocaat":
					return base.GetValue("case.lawyer");

				case "dossier.toevnr":
					return base.GetValue("case.legalaidnumber");

				case "dossier.archiefnr":
					return base.GetValue("case.archive_number");

				case "dossier.parketnr":
					return base.GetValue("case.prosecution_number");

				case "dossier.rolnr":
					return base.GetValue("case.procedure_number");

				case "dossier.catcode":
					return base.GetValue("case.catcode");

				case "dossier.catnaam":
					return base.GetValue("case.catname");
			}

			// Maybe it's an extra field of the case.
			string fieldCode = variableName.RemoveStart("dossier.");
			// Only the "dossier." part is stripped; the remaining code is passed to the base under
			// "case.".
			if (CaseLogic.ExtraFieldExists(fieldCode))
			{
				return base.GetValue("case." + fieldCode);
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
				return "dossier";
			}
		}
	}
}
