/*
 * Resolves "lawyer.*" variables for one or more employees, who are given directly, taken from a
 * case, or found on first use through a final invoice. GetValue first runs
 * InitializeEmployeesEnumerable, which fills the employee set only once, then answers an empty set
 * with a Dutch error text and otherwise merges the chosen property of every employee into one
 * enumeration.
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
    public class LawyerVariables: IPrintingVariableDefinition
	{
		protected IEnumerable<Employee> _employees;
		protected FinalInvoice _invoice;

		public LawyerVariables(Employee e)
		{
			_employees = new List<Employee>{ e };
		}

		public LawyerVariables(IEnumerable<Employee> employees)
		{
			_employees = employees;
		}

		public LawyerVariables(Case caseSelected): this(caseSelected.Employee) { }

		public LawyerVariables(FinalInvoice invoice)
		{
			_invoice = invoice;
		}

		/// <summary>
		/// Fallbacks in order: an existing set wins; with no invoice the set is empty; otherwise
		/// the employees linked to the invoice's cases are read, and the invoice's own EmployeeId
		/// is used only when it has no case ids. Example: an invoice with no cases and an
		/// EmployeeId yields one Employee built from that id.
		/// </summary>
		private void InitializeEmployeesEnumerable()
		{
			if(_employees != null)
			{
				return;
			}
			if(_invoice == null)
			{
				_employees = new List<Employee>();
				return;
			}
			IEnumerable<Guid> caseIds = _invoice.GetAllCaseIds();
			if(caseIds.Any())
			{
				EmployeeList employees = new EmployeeList();
				employees.ReadList(new EmployeeFilter { CaseIds = caseIds });
				_employees = employees;
				return;
			}
			if(!_invoice.EmployeeId.IsNullOrEmpty())
			{
				_employees = new List<Employee>{ new Employee(_invoice.EmployeeId) };
				return;
			}
			_employees = new List<Employee>();
		}

		/// <summary>
		/// True for an empty set, which makes every variable, even an unknown name, return the "Kan
		/// geen advocaat vinden" message.
		/// </summary>
		private bool InvalidState
		{
			get
			{
				return _employees == null || !_employees.Any();
			}
		}

		#region IPrintingVariableDefinition Members

		public virtual string GetValue(string variableName)
		{
			InitializeEmployeesEnumerable();
			if(InvalidState)
			{
				return "FOUT: Kan geen advocaat vinden.";
			}
			// Matching is exact and case-sensitive.
			switch(variableName)
			{
				case "lawyer.bar":
					return GetEnumerationText(e => e.ACode);
				case "lawyer.name":
					return GetEnumerationText(e => e.FullName);
				case "lawyer.name_without_titles":
					return GetEnumerationText(e => e.NameWithoutTitles);
				case "lawyer.code":
					return GetEnumerationText(e => e.ShortName);
				case "lawyer.email":
					return GetEnumerationText(e => e.Email);
				case "lawyer.phone":
					return GetEnumerationText(e => e.PhoneNumber);
				default:
					return "ERROR: Unknown variable name '" + variableName + "'.";
			}
		}

		public virtual string Prefix
		{
			get
			{
				return "lawyer";
			}
		}

		#endregion

		private string GetEnumerationText(Func<Employee, string> stringFromEmployee)
		{
			// Duplicates are dropped before blanks are removed; the rest is joined by
			// CreateEnumerationText.
			return _employees.Select(e => stringFromEmployee(e)).Distinct().Where(str => !String.IsNullOrWhiteSpace(str)).CreateEnumerationText("[%t.and%]");
		}
	}
}
