/*
 * Produces "recofa.*" template variables from a retainer request for an insolvency case: case
 * details, the request's period and report range, totals, and disbursements split by VAT rate. The
 * request comes from the constructor or the RetainerRequest property and must be set before
 * GetValue, which uses it for every name. Disbursement totals per VAT rate are shown through up to
 * two positive-rate slots, numbered by ascending rate, plus a separate zero-rate slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.VariableDefinitions
{
    public class RecofaRetainerRequestVariables: IPrintingVariableDefinition
	{
		#region Fields

		private RecofaRetainerRequest _retainerRequest;

		#endregion

		#region Constructors

		/// <summary>
		/// Leaves the request unset, so RetainerRequest has to be assigned before any GetValue
		/// call.
		/// </summary>
		public RecofaRetainerRequestVariables() { }

		public RecofaRetainerRequestVariables(RecofaRetainerRequest retainerRequest)
		{
			_retainerRequest = retainerRequest;
		}

		#endregion

		#region Properties

		public RecofaRetainerRequest RetainerRequest
		{
			get
			{
				return _retainerRequest;
			}
			set
			{
				_retainerRequest = value;
			}
		}

		#endregion

		#region Methods

		#region IPrintingVariableDefinition Members

		public string GetValue(string variableName)
		{
			// Built on every call, even for names that do not use it. Example: keys 0, 21 and 9
			// give [9, 21], so slot 1 is rate 9 and slot 2 is rate 21, while key 0 is left to the
			// zero slot; a third positive rate has no slot.
			List<decimal> vatRates = _retainerRequest
				.SpecifiedDisbursementsTotalsPerVatRate
				.Select(kvp => kvp.Key)
				.Where(perc => perc > 0)
				.OrderBy(perc => perc)
				.ToList();
			// Matching is exact and case-sensitive.
			switch (variableName)
			{
				case "recofa.curator":
					return _retainerRequest.Case.Employee.FullName;
				case "recofa.faillissementnummer":
					return _retainerRequest.Case.InsolvencyNumber;
				case "recofa.naam":
					return _retainerRequest.Case.Name;
				case "recofa.datumuitspraak":
					return DateTools.ToLongDutchDate(_retainerRequest.Case.DateOfVerdict);
				case "recofa.rechtercommissaris":
					return _retainerRequest.Case.RechterCommissaris;
				case "recofa.rechtbank":
					return _retainerRequest.Case.Court;
				case "recofa.begindatum":
					return DateTools.ToLongDutchDate(_retainerRequest.BeginDate);
				case "recofa.einddatum":
					return DateTools.ToLongDutchDate(_retainerRequest.EndDate);
				case "recofa.verslagnummer":
                    // A negative number on either end suppresses the value entirely.
                    if (_retainerRequest.FirstReportNumber < 0 || _retainerRequest.LastReportNumber < 0)
                    {
                        return String.Empty;
                    }
                    if (_retainerRequest.FirstReportNumber == _retainerRequest.LastReportNumber)
                    {
                        return _retainerRequest.FirstReportNumber.ToString();
                    }
                    // Reports 3 to 5 give "3 t/m 5", while 4 to 4 gives "4" from the branch above.
                    return _retainerRequest.FirstReportNumber + " t/m " + _retainerRequest.LastReportNumber;
				case "recofa.periodeuren":
					return NorlaniaToStringConverter.MinutesToDecimalClock(_retainerRequest.TotalTime);
				case "recofa.gemiddelduurtarief":
					return NorlaniaToStringConverter.MoneyToPrintableString(_retainerRequest.AverageHourRate);
				case "recofa.verschottenpercentage":
					// The percentage comes from RecofaTools, not from the request, so every
					// request prints the same value.
					return NorlaniaToStringConverter.PercentageToPrintableString(RecofaTools.DisbursementPercentage);
				case "recofa.voorschot":
					return NorlaniaToStringConverter.MoneyToPrintableString(_retainerRequest.TotalSalary);
				case "recofa.verschotten":
					return NorlaniaToStringConverter.MoneyToPrintableString(_retainerRequest.UnspecifiedDisbursementsAmount);
				case "recofa.totaal":
					return NorlaniaToStringConverter.MoneyToPrintableString(_retainerRequest.TotalAmount);
				case "recofa.datum":
					return DateTools.ToLongDutchDate(_retainerRequest.Date);
				case "recofa.gerealiseerdactief":
					return NorlaniaToStringConverter.MoneyToPrintableString(_retainerRequest.GerealiseerdActief);
				case "recofa.boedelfactor":
					return NorlaniaToStringConverter.FormatFactor(_retainerRequest.Boedelfactor);

				case "recofa.verschottenpercentage_1":
					// Empty when the request has no positive rate.
					return vatRates.Any() ? NorlaniaToStringConverter.PercentageToPrintableString(vatRates[0]) : String.Empty;
				case "recofa.verschotten_1":
					return vatRates.Any() ? NorlaniaToStringConverter.MoneyToPrintableString(_retainerRequest.SpecifiedDisbursementsTotalsPerVatRate[vatRates[0]]) : String.Empty;

				case "recofa.verschottenpercentage_2":
					// Empty unless there are at least two positive rates.
					return vatRates.Count() < 2 ? String.Empty : NorlaniaToStringConverter.PercentageToPrintableString(vatRates[1]);
				case "recofa.verschotten_2":
					return vatRates.Count() < 2 ? String.Empty : NorlaniaToStringConverter.MoneyToPrintableString(_retainerRequest.SpecifiedDisbursementsTotalsPerVatRate[vatRates[1]]);

				case "recofa.verschottenpercentage_zero":
					// The zero slot depends only on whether the 0 key is present, so a zero-rate
					// entry prints even when its total is zero.
					return _retainerRequest.SpecifiedDisbursementsTotalsPerVatRate.ContainsKey(0m) ? NorlaniaToStringConverter.PercentageToPrintableString(0m) : String.Empty;
				case "recofa.verschotten_zero":
					return _retainerRequest.SpecifiedDisbursementsTotalsPerVatRate.ContainsKey(0m) ? NorlaniaToStringConverter.MoneyToPrintableString(_retainerRequest.SpecifiedDisbursementsTotalsPerVatRate[0m]) : String.Empty;
				default:
					return "ERROR: Unknown variable name '" + variableName + "'.";
			}
		}

		public string Prefix
		{
			get
			{
				return "recofa";
			}
		}

		#endregion

		#endregion
	}
}
