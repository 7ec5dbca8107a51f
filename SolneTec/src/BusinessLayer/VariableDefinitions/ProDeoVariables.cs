/*
 * Supplies "toev.*" template variables from one legal-aid application, which is either passed in
 * or looked up as the most recent one for a case and client. Amounts are formatted as Dutch money
 * text and dates as long Dutch dates. When no application exists, every variable, even an unknown
 * name, returns an empty string instead of an error message.
 */
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using System.Linq;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataFilters;

namespace SolneTec.BusinessLayer.VariableDefinitions
{
	public class ProDeoVariables : IPrintingVariableDefinition
	{
		#region Fields

		private LegalAid _legalAidApplication;

		#endregion

		#region Constructors

		public ProDeoVariables(LegalAid legalAidApplication)
		{
			_legalAidApplication = legalAidApplication;
		}

		public ProDeoVariables(Case c, Client client)
		{
			// Reads every application that matches both the case id and the client id.
			LegalAidList applications = new LegalAidList();
			applications.ReadList(new LegalAidFilter
				{
					CaseId = c.Id,
					ClientId = client.Id
				});

			// The latest ApplicationDate wins; among equal dates the first one read is kept
			// because OrderByDescending is stable, and no match leaves the field null.
			_legalAidApplication = applications
				.OrderByDescending(application => application.ApplicationDate)
				.FirstOrDefault();
		}

		#endregion

		#region Methods

		#region IPrintingVariableDefinition Members

		public string Prefix
		{
			get
			{
				return "toev";
			}
		}

		public string GetValue(string variableName)
		{
			if (_legalAidApplication == null)
			{
				return string.Empty;
			}

			// Matching is exact and case-sensitive.
			switch (variableName)
			{
				case "toev.nummer":
					return _legalAidApplication.Number;
				case "toev.eigenbijdrage":
					return NorlaniaToStringConverter.MoneyToPrintableString(_legalAidApplication.ClientsContribution, Language.Dutch);
				case "toev.totalevergoedingrvr":
					return NorlaniaToStringConverter.MoneyToPrintableString(_legalAidApplication.TotalFee, Language.Dutch);
				case "toev.aftrekvergoedingkostenrechtsbijstand":
					return NorlaniaToStringConverter.MoneyToPrintableString(_legalAidApplication.VergoedingKostenRechtsbijstandSubstractedByRvR, Language.Dutch);
				case "toev.proceskostenveroordelingdoorrechtbank":
					return NorlaniaToStringConverter.MoneyToPrintableString(_legalAidApplication.ProceskostenveroordelingImposedByCourt, Language.Dutch);
				case "toev.datumaanvraag":
					return DateTools.ToLongDutchDate(_legalAidApplication.ApplicationDate);
				case "toev.datumbesluit":
					return DateTools.ToLongDutchDate(_legalAidApplication.DecisionsDate);
				case "toev.besluit":
					// An application without a decision gives an empty string.
					return _legalAidApplication.Decision?.Name ?? string.Empty;
				default:
					return "ERROR: Unknown variable name '" + variableName + "'.";
			}
		}

		#endregion

		#endregion
	}
}
