/*
 * Answers template variables with the "recofa." prefix for a salary request document. It reads the
 * request and its case and formats money, percentages, dates and hours through
 * NorlaniaToStringConverter and DateTools. A printing engine passes each variable name to GetValue
 * and gets back a string; names are matched exactly, and an unknown name yields an error text
 * rather than an exception. The retainer variables produce parallel multi-line columns, and the
 * numbered verschotten variables pick entries from the disbursement totals kept per VAT rate.
 * SalaryRequest must be set, by constructor or property, before GetValue is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Norlania.Library.DataTypes;
using Norlania.Library.Converters;
using Norlania.Library.Printing;

namespace SolneTec.BusinessLayer.VariableDefinitions
{
	public class RecofaSalaryRequestVariables : IPrintingVariableDefinition
	{
		/// <summary>
		/// Null after the parameterless constructor until the SalaryRequest property is assigned.
		/// </summary>
		private Entities.RecofaSalaryRequest _salaryRequest;

		public RecofaSalaryRequestVariables()
		{
		}

		public RecofaSalaryRequestVariables(Entities.RecofaSalaryRequest salaryRequest)
		{
			_salaryRequest = salaryRequest;
		}

		public Entities.RecofaSalaryRequest SalaryRequest
		{
			get { return _salaryRequest; }
			set { _salaryRequest = value; }
		}

        #region IPrintingVariableDefinition Members

        public string GetValue(string variableName)
		{
            // A fresh enumerator is taken on every call, so each VAT case scans the rates from the
            // start; it is obtained before the switch, so a null salary request fails here
            // whatever the variable name.
            IEnumerator<KeyValuePair<decimal, decimal>> vatEnumerator = _salaryRequest.SpecifiedDisbursementsTotalsPerVatRate.GetEnumerator();
			// Used only by the _2 cases, to remember whether the previous entry had a nonzero
			// rate.
			bool isFirstAvailable = false;

			switch (variableName)
			{
				case "recofa.curator":
					return _salaryRequest.Case.Employee.FullName;        
				case "recofa.faillissementnummer":
					return _salaryRequest.Case.InsolvencyNumber;        
				case "recofa.naam":
					return _salaryRequest.Case.Name;        
				case "recofa.datumuitspraak":
					return DateTools.ToLongDutchDate(_salaryRequest.Case.DateOfVerdict);        
				case "recofa.rechtercommissaris":
					return _salaryRequest.Case.RechterCommissaris;        
				case "recofa.rechtbank":
					return _salaryRequest.Case.Court;        
				case "recofa.begindatum":
					return DateTools.ToLongDutchDate(_salaryRequest.BeginDate);        
				case "recofa.einddatum":
					return DateTools.ToLongDutchDate(_salaryRequest.EndDate);        
				case "recofa.periodeuren":
					return NorlaniaToStringConverter.MinutesToDecimalClock(_salaryRequest.TotalTime);        
				case "recofa.gemiddelduurtarief":
					return NorlaniaToStringConverter.MoneyToPrintableString(_salaryRequest.AverageHourRate);        
				case "recofa.verschottenpercentage":
					return NorlaniaToStringConverter.PercentageToPrintableString (RecofaTools.DisbursementPercentage);        
				case "recofa.voorschot":
					return NorlaniaToStringConverter.MoneyToPrintableString(_salaryRequest.TotalSalary);        
				case "recofa.verschotten":
					return NorlaniaToStringConverter.MoneyToPrintableString(_salaryRequest.UnspecifiedDisbursementsAmount);
				case "recofa.extrahour":
					// Extra hours print with plain ToString only when positive; zero or negative
					// gives an empty string.
					return (_salaryRequest.ExtraHours > 0 ? _salaryRequest.ExtraHours.ToString() : string.Empty);
				case "recofa.hourrate":
					return NorlaniaToStringConverter.MoneyToPrintableString(_salaryRequest.CuratorHourRate);					
				case "recofa.afwikkelingsuren":
					// The settlement amount is the curator hour rate times extra hours, e.g. 150 ×
					// 4 = 600 before formatting.
					return NorlaniaToStringConverter.MoneyToPrintableString(_salaryRequest.CuratorHourRate * _salaryRequest.ExtraHours);
                case "recofa.totalvat":
                    return NorlaniaToStringConverter.MoneyToPrintableString(_salaryRequest.TotalVat);
				case "recofa.totaal":
					return NorlaniaToStringConverter.MoneyToPrintableString(_salaryRequest.TotalAmountMinusRetainers);
				case "recofa.datum":
					return DateTools.ToLongDutchDate(_salaryRequest.Date);
                case "recofa.gerealiseerdactief":
                    return NorlaniaToStringConverter.MoneyToPrintableString(_salaryRequest.GerealiseerdActief);        
                case "recofa.boedelfactor":
                    return NorlaniaToStringConverter.FormatFactor(_salaryRequest.Boedelfactor);        
                case "recofa.beschikbaaractief":
                    // Available estate prints only when it is below the total minus retainers;
                    // e.g. 5000 against 8000 prints 5000, while 9000 against 8000 prints nothing.
                    return (_salaryRequest.BeschikbaarActief < _salaryRequest.TotalAmountMinusRetainers ? NorlaniaToStringConverter.MoneyToPrintableString(_salaryRequest.BeschikbaarActief) : string.Empty);        
				case "recofa.disburrsementdescription":
					// Only the first disbursement's description is shown.
					return (_salaryRequest.Disbursements.Count > 0 ? _salaryRequest.Disbursements.First().Description : string.Empty);
				case "recofa.retainerdescription":
					string description = string.Empty;
					// This case and the next two walk ListRetainers with the same Amount > 0 test,
					// so description, separator and amount each give one line per retainer and
					// line up in the template.
					foreach (Entities.AlreadyBilled retainer in _salaryRequest.ListRetainers)
					{
						if (retainer.Amount > 0)
						{
							description += "af: reeds gefactureerd aan boedel op " + DateTools.ToLongDutchDate(retainer.Date) + " " + Environment.NewLine;
						    
						}
					}
					return description;
				case "recofa.retainerdevider":
					string devider = string.Empty;
					foreach (Entities.AlreadyBilled retainer in _salaryRequest.ListRetainers)
					{
						if (retainer.Amount > 0)
						{
							devider += ":" + Environment.NewLine;
						  
						}
					}
					return devider;
				case "recofa.retaineramount":
					string retaineramount = string.Empty;
					foreach (Entities.AlreadyBilled retainer in _salaryRequest.ListRetainers)
					{
						if (retainer.Amount > 0)
						{
							
							// Amounts are printed negated, matching the deduction that the
							// description line announces.
							retaineramount += NorlaniaToStringConverter.MoneyToPrintableString(-1 * retainer.Amount) + Environment.NewLine;

						}
					}
					return retaineramount;

				// The _1 cases use the first entry with a nonzero rate, in the dictionary's
				// enumeration order.
				case "recofa.verschottenpercentage_1":
					while (vatEnumerator.MoveNext())
					{
						if (vatEnumerator.Current.Key != 0)
						{
							return NorlaniaToStringConverter.PercentageToPrintableString(vatEnumerator.Current.Key);						
						}
					}
					return string.Empty;
				
				case "recofa.verschotten_1":
					while (vatEnumerator.MoveNext())
					{
						if (vatEnumerator.Current.Key != 0)
						{
							return NorlaniaToStringConverter.MoneyToPrintableString(vatEnumerator.Current.Value);						
						}
					}
					return string.Empty;
				// The _2 cases return the first nonzero-rate entry whose immediately preceding
				// entry also had a nonzero rate; e.g. rates 9 then 21 give 21, while a single
				// nonzero rate gives an empty string.
				case "recofa.verschottenpercentage_2":

					while (vatEnumerator.MoveNext())
					{
						if (vatEnumerator.Current.Key != 0 && isFirstAvailable)
						{
							return NorlaniaToStringConverter.PercentageToPrintableString(vatEnumerator.Current.Key);						
						}
                        isFirstAvailable = vatEnumerator.Current.Key != 0;
					}
					return string.Empty;
				case "recofa.verschotten_2":
					while (vatEnumerator.MoveNext())
					{
						if (vatEnumerator.Current.Key != 0 && isFirstAvailable)
						{
							return NorlaniaToStringConverter.MoneyToPrintableString(vatEnumerator.Current.Value);						
						}
                        isFirstAvailable = vatEnumerator.Current.Key != 0;
					}
					return string.Empty;
				// The _zero cases use the zero-rate entry, so the percentage printed is always the
				// formatted zero.
				case "recofa.verschottenpercentage_zero":
					while (vatEnumerator.MoveNext())
					{
						if (vatEnumerator.Current.Key == 0)
						{
							return NorlaniaToStringConverter.PercentageToPrintableString(vatEnumerator.Current.Key);						
						}
					}
					return string.Empty;
				case "recofa.verschotten_zero":
					while (vatEnumerator.MoveNext())
					{
						if (vatEnumerator.Current.Key == 0)
						{
							return NorlaniaToStringConverter.MoneyToPrintableString (vatEnumerator.Current.Value);						
						}
					}
					return string.Empty;

				// Unknown names return an error text instead of throwing.
				default:
					return "ERROR: Unknown variable name '" + variableName + "'.";
			}
		}

		/// <summary>
		/// Matches the leading part of every variable name handled above.
		/// </summary>
		public string Prefix
		{
			get { return "recofa"; }
		}
		#endregion
	}
}
