/*
 * Resolves "case.*" template variables to text built from one or more cases, which are either
 * given directly or read on first use from the cases behind a final invoice. GetValue first makes
 * sure a case set exists, then picks a selector for the variable name and hands it to
 * GetEnumerationText, which merges the values of all cases into one enumeration. Names not in the
 * fixed list fall back to the extra fields known to CaseLogic.
 */
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using System;
using System.Collections.Generic;
using System.Linq;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataFilters;

namespace SolneTec.BusinessLayer.VariableDefinitions
{
    public class CaseVariables : IPrintingVariableDefinition
	{
		/// <summary>
		/// Null only when the instance was built from an invoice; the first GetValue call fills it
		/// and later calls reuse it, so the cases are read at most once per instance.
		/// </summary>
		protected IEnumerable<Case> _cases;
		private FinalInvoice _invoice;

		public CaseVariables(Case c)
		{
			_cases = new List<Case>{ c };
		}

		public CaseVariables(IEnumerable<Case> cases)
		{
			_cases = cases;
		}

		public CaseVariables(FinalInvoice invoice)
		{
			_invoice = invoice;
		}

		#region IPrintingVariableDefinition Members

		public virtual string GetValue(string variableName)
		{
			if (_cases == null)
			{
				if (_invoice != null)
				{
					_cases = ReadCases(_invoice.GetAllCaseIds());
				}
				else
				{
					return "ERROR: No case or invoice set.";
				}
			}

			// Matching is exact and case-sensitive, so "Case.Name" is not matched here and falls
			// through to the extra-field lookup.
			switch(variableName)
			{
				case "case.name":
					return GetEnumerationText(c => c.Name);
				case "case.number":
					return GetEnumerationText(c => c.Number);
				case "case.lawyer":
					return GetEnumerationText(c => c.Employee.FullName);
				case "case.legalaidnumber":
					return GetEnumerationText(c => c.LegalAidNumber);
                case "case.archive_number":
                    return GetEnumerationText(c => c.ArchiveNumber);
                case "case.prosecution_number":
                    return GetEnumerationText(c => c.ProsecutionNumber);
                case "case.procedure_number":
                    return GetEnumerationText(c => c.ProcedureNumber);
                case "case.catcode":
                    return GetEnumerationText(c => c.Category?.Code);
                case "case.catname":
                    return GetEnumerationText(c => c.Category?.Name);
                default:
                    // RemoveStart derives the field code from the variable name, and
                    // CaseLogic.ExtraFieldExists must recognise it; an unrecognised code gives an
                    // error string in the document instead of an exception.
                    string fieldCode = variableName.RemoveStart("case.");
                    if (CaseLogic.ExtraFieldExists(fieldCode))
                        return GetEnumerationText(c => c.GetExtraFieldValueAsString(fieldCode));
                    else
				        return "ERROR: Unknown variable name '" + variableName + "'.";
			}
		}

		private string GetEnumerationText(Func<Case, string> stringFromCase)
		{
			// Duplicates are dropped before blanks are filtered out, so three cases named "A", "A"
			// and "" pass only "A" to CreateEnumerationText; Distinct compares ordinally, so "a"
			// and "A" both remain.
			return _cases.Select(c => stringFromCase(c)).Distinct().Where(str => !String.IsNullOrWhiteSpace(str)).CreateEnumerationText("[%t.and%]");
		}

		public virtual string Prefix
		{
			get
			{
				return "case";
			}
		}

		#endregion

		/// <summary>
		/// Reads every case whose id the invoice reports with one filtered list read.
		/// </summary>
		private IEnumerable<Case> ReadCases(IEnumerable<Guid> caseIds)
		{
			var cases = new CaseList();
			cases.ReadList(new CaseFilter { CaseIds = caseIds });
			return cases;
		}
	}
}
