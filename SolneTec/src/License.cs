/*
 * Holds the values read from one verified license document: office name, expiration date, counts
 * of fee earners and web-app users, a required employee text and a list of module names. Instances
 * can only be built inside the assembly, and they get their Id afterwards through SetId, so Id
 * stays Guid.Empty until then. Each Module property is an exact, case-sensitive lookup of one
 * fixed string in the module list.
 */
using System;
using System.Collections.Generic;

namespace SolneTec
{
	public sealed class License
	{
		#region member fields

		private Guid _id;
		private String _officeName;
		private String _requiredEmployee;
		private int _maxWebAppUsers;
		private DateTime _expirationDate;
		private int _numberOfFeeEarners;
		private List<string> _modules;

		#endregion member fields

		#region Constructor

		/// <summary>
		/// The module list is stored by reference as given, so later changes to the caller's list
		/// show through Modules and every Module flag.
		/// </summary>
		internal License(String officeName, DateTime expirationDate, int numberOfFeeEarners, List<string> modules, string requiredEmployee, int maxWebAppUsers)
		{
			_officeName = officeName;
			_expirationDate = expirationDate;
			_numberOfFeeEarners = numberOfFeeEarners;
			_modules = modules;
			_requiredEmployee = requiredEmployee;
			_maxWebAppUsers = maxWebAppUsers;
		}

		#endregion Constructor

		#region Public methods

		/// <summary>
		/// Called right after construction with the GUID of the configuration record the license
		/// came from; Id and LicenseManager.GetLicense rely on it.
		/// </summary>
		internal void SetId(Guid value)
		{
			_id = value;
		}

		#endregion Public methods

		#region Public properties

		public Guid Id
		{
			get { return _id; }
		}

		public String OfficeName
		{
			get { return _officeName; }
		}

		public String RequiredEmployee
		{
			get { return _requiredEmployee; }
		}

		public int MaxWebAppUsers
		{
			get { return _maxWebAppUsers; }
		}

		public DateTime ExpirationDate
		{
			get { return _expirationDate; }
		}

		public int NumberOfFeeEarners
		{
			get { return _numberOfFeeEarners; }
		}

		/// <summary>
		/// Returns the stored list itself, so a caller that changes it also changes the Module
		/// flags below.
		/// </summary>
		public List<string> Modules
		{
			get { return _modules; }
		}

		/// <summary>
		/// Each flag is true only when the list holds that exact string; LicenseManager treats this
		/// one as also granting several other modules.
		/// </summary>
		public Boolean ModulePlus
		{
			get { return _modules.Contains("plus"); }
		}

		public Boolean ModuleAccountingExport
		{
			get { return _modules.Contains("accounting-export"); }
		}

		public Boolean ModuleDocumentManagement
		{
			get { return _modules.Contains("document-management"); }
		}

		public Boolean ModuleAgenda
		{
			get { return _modules.Contains("agenda"); }
		}

		public Boolean ModuleElectronicBilling
		{
			get { return _modules.Contains("electronic-billing"); }
		}

		public Boolean ModuleDebtorManagementPlus
		{
			get { return _modules.Contains("debtor-management-plus"); }
		}

		public Boolean ModuleDemo
		{
			get { return _modules.Contains("demo"); }
		}

		public Boolean ModuleHuisAdvocaat
		{
			get { return _modules.Contains("huisadvocaat"); }
		}

		public Boolean ModuleSalesReports
		{
			get { return _modules.Contains("sales-reports"); }
		}

		public Boolean ModuleDataProtection
		{
			get { return _modules.Contains("data-protection"); }
		}

		public Boolean ModuleSubscriptionFees
		{
			get { return _modules.Contains("subscription-fees"); }
		}

		public Boolean ModuleTrustAccountAdministration
		{
			get { return _modules.Contains("trust-administration"); }
		}

		public Boolean ModuleIncasso
		{
			get { return _modules.Contains("incasso"); }
		}

		#endregion Public properties
	}
}
