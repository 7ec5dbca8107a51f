using System;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.VariableDefinitions
{
	/// <summary>
	/// Default variable definition class, for a RECOFA report.
	/// </summary>
	public class RecofaReportVariables : IPrintingVariableDefinition
	{
		/// <summary>
		/// The RECOFA report that is being printed
		/// </summary>
		private RecofaReport _report;

		/// <summary>
		/// Default constructor
		/// </summary>
		public RecofaReportVariables()
		{
		}

		/// <summary>
		/// Constructor that sets the RECOFA report being printed
		/// </summary>
		/// <param name="report">The RECOFA report being printed</param>
		public RecofaReportVariables( RecofaReport report )
		{
			_report = report;
		}
		
		/// <summary>
		/// Gets or sets the RECOFA report that is being printed
		/// </summary>
		public RecofaReport Report
		{
			get { return _report; }
			set { _report = value; }
		}

		/// <summary>
		/// Gets the value of a certain variable
		/// </summary>
		/// <param name="variableName">The variable name</param>
		/// <returns>Returns the value</returns>
		public string GetValue(string variableName)
		{
			// Unlike the other definitions, a missing report throws instead of printing an error
			// text.
			if ( _report == null )
			{
				throw new InvalidOperationException( "Report is null" );
			}

			// Names are matched case-sensitively and use Dutch keys.
			switch (variableName) 
			{
				case "recofa.curator":
					// Assumes the case and its employee are set; a missing one fails with a null
					// reference.
					return _report.Case.Employee.FullName;
				case "recofa.faillissementnummer":
					return _report.Case.InsolvencyNumber;
				case "recofa.naam":
					return _report.Case.Name;
				case "recofa.datumuitspraak":
					return DateTools.ToLongDutchDate(_report.Case.DateOfVerdict, false);
				case "recofa.rechtercommissaris":
					return _report.Case.RechterCommissaris;
				case "recofa.rechtbank":
					return _report.Case.Court;
				case "recofa.begindatum":
					return DateTools.ToLongDutchDate(_report.BeginDate, false);
				case "recofa.einddatum":
					return DateTools.ToLongDutchDate(_report.EndDate, false);
				case "recofa.verslagnummer":
					return _report.Number.ToString();
				case "recofa.verslagperiode":
					// The period is printed as the begin date, "t/m" and the end date, both in
					// Dutch long format.
					return DateTools.ToLongDutchDate(_report.BeginDate, false) + " t/m " + DateTools.ToLongDutchDate(_report.EndDate, false);
				default:
					return "ERROR: Unknown variable name '" + variableName + "'.";
			}
		}

		/// <summary>
		/// Gets the prefix that the variables from this class will have
		/// </summary>
		public string Prefix
		{
			get
			{
				return "recofa";
			}
		}
	}
}
