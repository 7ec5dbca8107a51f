/*
 * Keeps a lazily built, process-wide cache of license documents stored as configuration records,
 * and answers questions about what the combined licenses allow. On first use Initialize reads
 * every non-deleted record and keeps those whose DSA signature and product name pass. It turns
 * each one into a License, and UpdateCachedProperties then folds the current licenses into maximum
 * counts and module flags. Most public getters call Initialize first, so the cache is rebuilt on
 * demand after OnOfficeConfigurationChanged sets the list to null. AddLicenseFile and
 * RemoveLicenseFile write to the database and, when the cache exists, patch the list and recompute
 * the folded values in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;

using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec
{
	public class LicenseManager
	{
		#region Singleton pattern

		/// <summary>
		/// Created once when the type is first used; the private constructor subscribes this
		/// instance to configuration change events.
		/// </summary>
		private static LicenseManager _instance
			= new LicenseManager();

		public static LicenseManager Instance
		{
			get
			{
				return _instance;
			}
		}

		#endregion Singleton pattern

		#region Help functions

		/// <summary>
		/// A null list means not loaded yet, while an empty list means loaded with no valid
		/// licenses. A database without licenses is therefore read only once until the next
		/// configuration change. Records that fail verification are skipped without error.
		/// </summary>
		private void Initialize()
		{
			if (_licenses != null)
			{
				return;
			}

			_licenses = new List<License>();

			IDictionary<Guid, XmlDocument> dict = GetAllLicenseFiles();
			foreach (KeyValuePair<Guid, XmlDocument> pair in dict)
			{
				if (VerifyLicense(pair.Value))
				{
					License license = CreateLicenseObject(pair.Value);
					// The id is the configuration record GUID, which RemoveLicenseFile later uses
					// to mark that record deleted.
					license.SetId(pair.Key);
					_licenses.Add(license);
				}
			}

			UpdateCachedProperties();
		}

		/// <summary>
		/// Rebuilds every folded value from scratch so that a removed license leaves no trace. With
		/// no licenses, the counts stay 0, every flag is false and the end date is the minimum
		/// DateTime.
		/// </summary>
		private void UpdateCachedProperties()
		{
			// Reset private variables.
			_lastExpirationDate = new DateTime(0);
			_maxNumberOfFeeEarners = 0;
			_maxNumberOfWebAppUsers = 0;
			_modulePlus = false;
			_moduleAccountingExport = false;
			_moduleDocumentManagement = false;
			_moduleAgenda = false;
			_moduleElectronicBilling = false;
			_moduleHuisadvocaat = false;
			_moduleSalesReports = false;
			_moduleDataProtection = false;
			_moduleLedes = false;
			_moduleIncasso = false;
			_technischBureauBouwnijverheid = false;
			_moduleTrustAccountAdministration = false;
			_moduleSubscriptionFees = false;

			if (_licenses == null || _licenses.Count == 0)
			{
				return;
			}

			// Look for the maximum expiration date.
			_lastExpirationDate = _licenses.Max(lic => lic.ExpirationDate);

			// Select everything that has not expired and the one or ones that
			// will expire on the same day as the last expiration date.
			IEnumerable<License> choiceOfLicenses = _licenses.Where(
				lic => lic.ExpirationDate >= DateTime.Today || lic.ExpirationDate == _lastExpirationDate);

			// Example: one license expired last month with 5 fee earners and another runs until
			// next year with 3. The last date is next year's, only the second is chosen, and the
			// maximum becomes 3. If all licenses have expired, only those sharing the latest date
			// count.
			foreach (License license in choiceOfLicenses)
			{
				SetPrivateVariables(license);
			}
		}

		/// <summary>
		/// Uses Math.Max and |= so the order of licenses does not matter: each count becomes the
		/// largest value seen, and each flag is true if any chosen license grants it.
		/// </summary>
		private void SetPrivateVariables(License license)
		{
			// Determine maximum number of fee earners or otherwise
			// set all boolean flags to true.
			_maxNumberOfFeeEarners = Math.Max(_maxNumberOfFeeEarners, license.NumberOfFeeEarners);
			_maxNumberOfWebAppUsers = Math.Max(_maxNumberOfWebAppUsers, license.MaxWebAppUsers);
			_modulePlus |= license.ModulePlus;
			_moduleAccountingExport |= license.ModuleAccountingExport;
			_moduleDocumentManagement |= license.ModuleDocumentManagement;
			_moduleAgenda |= license.ModuleAgenda;
			_moduleElectronicBilling |= license.ModuleElectronicBilling;
			_moduleSalesReports |= license.ModuleSalesReports;
			_moduleDataProtection |= license.ModuleDataProtection;
			_moduleTrustAccountAdministration |= license.ModuleTrustAccountAdministration;
			_moduleSubscriptionFees |= license.ModuleSubscriptionFees;
			_moduleIncasso |= license.ModuleIncasso;

			// To show the HUISADVOCAAT menu we must use some hack. We must check
			// for an office name because we must be backwards compatible
			// and some customers are manually added because of bugs and
			// wrong alterations in the past causing availability of this module.
			_moduleHuisadvocaat |= license.ModuleHuisAdvocaat
				|| license.OfficeName == "Example Legal Office";

			// To show the extensions for a specific office, equally hackish.
			_technischBureauBouwnijverheid |= license.OfficeName == "Example Engineering Office";

			// To show the LEDES export in invoices.
			_moduleLedes |= license.OfficeName == "Sample Law Firm" || license.OfficeName == "Norlania" || license.OfficeName == "Norlania B.V.";
		}

		#endregion Help functions

		#region Methods

		/// <summary>
		/// The checks run from harshest to mildest. With last expiration date D: once today is past
		/// D plus one month, the result is LicenseHasExpired. Once past D plus 14 days, it is
		/// LicenseWarningsJustHasFinished. Otherwise it is LicenseIsAllRight, including while D is
		/// still ahead. Example: D was 20 days ago, so D plus one month is still ahead but D plus
		/// 14 has passed, giving the warning status.
		/// </summary>
		public LicenseStatus CheckLicense()
		{
			Initialize();
			if (_licenses == null || _licenses.Count == 0)
			{
				return LicenseStatus.LicenseHasNot;
			}

			if (StrictEndDate < DateTime.Today)
			{
				return LicenseStatus.LicenseHasExpired;
			}

			if (OfficialEndDate.AddDays(MaxNumberDayAfterLicense) < DateTime.Today)
			{
				return LicenseStatus.LicenseWarningsJustHasFinished;
			}

			return LicenseStatus.LicenseIsAllRight;
		}

		/// <summary>
		/// Compares the live count of active, non-deleted rows in the Lawyers table with the
		/// largest fee-earner count; equal counts pass. Loading happens inside
		/// MaxNumberOfEmployees.
		/// </summary>
		public bool CheckEmployeeAmount()
		{
			return CurrentNumberOfEmployees <= MaxNumberOfEmployees;
		}

		public bool CheckRequiredEmployee()
		{
			// Needed here because RequiredEmployee reads the list without loading it.
			Initialize();
			// The required text comes from the latest-expiring license. It passes when no text is
			// set or there are no active employees; otherwise at least one active employee's full
			// name must contain it, ignoring case and diacritics.
			if (string.IsNullOrWhiteSpace(RequiredEmployee))
			{
				return true;
			}

			// Controleren op verplicht aanwezige medewerker bij opstarten.
			EmployeeList employees = new EmployeeList();
			employees.ReadActiveEmployees();
			if (employees.Count == 0)
			{
				return true;
			}

			return employees.Any(employee =>
				employee.FullName.ContainsIgnoreCaseAndDiacritics(RequiredEmployee));
		}

		/// <summary>
		/// Applies the same rule as CheckRequiredEmployee to the given license instead of the
		/// cached ones, and leaves the cache untouched.
		/// </summary>
		public bool CheckLicenseForRequiredEmployee(License license)
		{
			if (string.IsNullOrWhiteSpace(license.RequiredEmployee))
			{
				return true;
			}

			// Controleren op verplicht aanwezige medewerker bij toevoegen licentiebestand.
			EmployeeList employees = new EmployeeList();
			employees.ReadActiveEmployees();
			if (employees.Count == 0)
			{
				return true;
			}

			return employees.Any(employee =>
				employee.FullName.ContainsIgnoreCaseAndDiacritics(license.RequiredEmployee));
		}

		/// <summary>
		/// Returns the cached list itself: only verified licenses, with expired ones included.
		/// </summary>
		public ICollection<License> GetAllValidLicenses()
		{
			Initialize();
			return _licenses;
		}

		/// <summary>
		/// Linear search by record id; returns null when no cached license has that id.
		/// </summary>
		public License GetLicense(Guid id)
		{
			Initialize();
			foreach (License license in _licenses)
			{
				if (license.Id == id)
				{
					return license;
				}
			}
			return null;
		}

		#region Event handlers

		/// <summary>
		/// Dropping the list makes the next Initialize reload every record from the database and
		/// recompute all folded values.
		/// </summary>
		private void OnOfficeConfigurationChanged(object sender, Norlania.DataAccess.AbstractClasses.DataChangedEventArgs e)
		{
			_licenses = null;
		}

		#endregion Event handlers

		#endregion Methods

		#region  Properties

		/// <summary>
		/// Largest NumberOfFeeEarners among the chosen licenses, or 0 when there are none.
		/// </summary>
		public int MaxNumberOfEmployees
		{
			get
			{
				Initialize();
				return _maxNumberOfFeeEarners;
			}
		}

		/// <summary>
		/// Queried on every access; it is not cached and does not depend on Initialize.
		/// </summary>
		public int CurrentNumberOfEmployees
		{
			get
			{
				using (IDbSelectCommand command = DataCommandFactory.Instance.GetSelectDataCommand())
				{
					command.TableName = "Lawyers";
					command.AddCount("LawyersGUID");
					command.Where.AddWhere("LawyersIsDeleted", false);
					command.Where.AddWhere("LawyersIsActive", true);
					return command.ReadScalarAsInteger();
				}
			}
		}

		public int MaxWebAppUsers
		{
			get
			{
				Initialize();
				return _maxNumberOfWebAppUsers;
			}
		}

		/// <summary>
		/// Taken from the license with the latest expiration date, whatever the other licenses
		/// hold; empty when the list is empty.
		/// </summary>
		public string RequiredEmployee
		{
			get { return _licenses.OrderByDescending(x => x.ExpirationDate).FirstOrDefault()?.RequiredEmployee ?? string.Empty; }
		}

		public string UserOfficeName
		{
			get { return _licenses.OrderByDescending(x => x.ExpirationDate).FirstOrDefault()?.OfficeName ?? string.Empty; }
		}

		/// <summary>
		/// Plus works as a bundle: the getters for accounting export, document management, agenda,
		/// electronic billing, sales reports and data protection also return true when it is set.
		/// The remaining flags stand alone.
		/// </summary>
		public bool ModulePlus
		{
			get
			{
				Initialize();
				return _modulePlus;
			}
		}

		public bool ModuleAccountingExport
		{
			get
			{
				Initialize();
				return _modulePlus || _moduleAccountingExport;
			}
		}

		public bool ModuleDocumentManagement
		{
			get
			{
				Initialize();
				return _modulePlus || _moduleDocumentManagement;
			}
		}

		public bool ModuleAgenda
		{
			get
			{
				Initialize();
				return _modulePlus || _moduleAgenda;
			}
		}

		public bool ModuleElectronicBilling
		{
			get
			{
				Initialize();
				return _modulePlus || _moduleElectronicBilling;
			}
		}

		public bool ModuleSalesReports
		{
			get
			{
				Initialize();
				return _modulePlus || _moduleSalesReports;
			}
		}

		public bool ModuleDataProtection
		{
			get
			{
				Initialize();
				return _modulePlus || _moduleDataProtection;
			}
		}

		public Boolean ModuleTrustAccountAdministration
		{
			get
			{
				Initialize();
				return _moduleTrustAccountAdministration;
			}
		}

		public Boolean ModuleSubscriptionFees
		{
			get
			{
				Initialize();
				return _moduleSubscriptionFees;
			}
		}

		public Boolean ModuleLedes
		{
			get
			{
				Initialize();
				return _moduleLedes;
			}
		}

		public Boolean ModuleHuisAdvocaat
		{
			get
			{
				Initialize();
				return _moduleHuisadvocaat;
			}
		}

		public Boolean TechnischBureauBouwnijverheid
		{
			get
			{
				Initialize();
				return _technischBureauBouwnijverheid;
			}
		}

		public Boolean ModuleIncasso
		{
			get
			{
				Initialize();
				return _moduleIncasso;
			}
		}

		/// <summary>
		/// Latest expiration date over all cached licenses, expired or not; the minimum DateTime
		/// when there are none.
		/// </summary>
		public DateTime OfficialEndDate
		{
			get
			{
				Initialize();
				return _lastExpirationDate;
			}
		}

		/// <summary>
		/// One calendar month after OfficialEndDate; CheckLicense uses it as the hard cutoff.
		/// </summary>
		public DateTime StrictEndDate
		{
			get
			{
				return OfficialEndDate.AddMonths(1);
			}
		}

		#endregion Properties

		#region XML security

		/// <summary>
		/// Both checks must pass, and the signature is tested before the product name.
		/// </summary>
		public bool VerifyLicense(XmlDocument doc)
		{
			if (!CheckSignature(doc))
			{
				return false;
			}

			if (!CheckProduct(doc))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Verifies the document with the embedded DSA key against the first Signature element
		/// found anywhere in it. A document with no such element fails.
		/// </summary>
		private bool CheckSignature(XmlDocument doc)
		{
			DSACryptoServiceProvider key = new DSACryptoServiceProvider();
			key.FromXmlString(LicenseKey);

			SignedXml sigXml = new SignedXml(doc);

			XmlNodeList nodeList = doc.GetElementsByTagName("Signature");
			if (nodeList == null || nodeList.Count == 0)
			{
				return false;
			}

			sigXml.LoadXml((XmlElement)nodeList[0]);

			return sigXml.CheckSignature(key);
		}

		/// <summary>
		/// The product name must start with "Ixmemex". A missing node throws instead of returning
		/// false.
		/// </summary>
		private bool CheckProduct(XmlDocument doc)
		{
			if (!doc.SelectSingleNode("License/Product/Name").InnerText.StartsWith("Ixmemex"))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Fills in defaults for absent or unparseable nodes: 0 fee earners and 0 web-app users,
		/// office name "GEEN", an empty required employee, and a date one tick after the minimum.
		/// That date lies in the past, so such a license is chosen only when no other license
		/// expires later.
		/// </summary>
		public License CreateLicenseObject(XmlDocument doc)
		{
			XmlNode nodeNumberOfEmployees = doc.SelectSingleNode("License/License/NumberOfFeeEarners");
			XmlNode nodeDate = doc.SelectSingleNode("License/License/ExpirationDate");
			XmlNode nodeOfficeName = doc.SelectSingleNode("License/User/OfficeName");
			XmlNode nodeRequiredEmployee = doc.SelectSingleNode("License/License/RequiredEmployee");
			XmlNode nodeMaxWebAppUsers = doc.SelectSingleNode("License/License/MaxWebAppUsers");
			XmlNodeList nodesModules = doc.SelectSingleNode("License/License/Modules").ChildNodes;

			int numberOfEmployees = 0;
			int maxWebAppUsers = 0;
			DateTime date = new DateTime(1);
			string officeName = "GEEN";
			string requiredEmployee = string.Empty;

			if (nodeNumberOfEmployees != null)
				int.TryParse(nodeNumberOfEmployees.InnerText, out numberOfEmployees);

			// Receives null when the node is missing; after a failed parse, the default is set
			// again regardless of what the out value holds.
			if (!DateTools.TryParseIso8601String(nodeDate?.InnerText, out date))
			{
				date = new DateTime(1);
			}

			if (nodeOfficeName != null)
				officeName = nodeOfficeName.InnerText;

			if (nodeMaxWebAppUsers != null)
				int.TryParse(nodeMaxWebAppUsers.InnerText, out maxWebAppUsers);

			if (nodeRequiredEmployee != null)
				requiredEmployee = nodeRequiredEmployee.InnerText;

			// Modules
			List<string> modules = new List<string>();
			// Each child's inner text becomes one module name, in document order, with duplicates
			// kept.
			if (nodesModules != null)
			{
				foreach (XmlNode node in nodesModules)
				{
					modules.Add(node.InnerText);
				}
			}

			return new License(officeName, date, numberOfEmployees, modules, requiredEmployee, maxWebAppUsers);
		}

		/// <summary>
		/// Throws on a null or unverifiable document, so nothing that fails verification is
		/// written. When the cache is not built yet, the next Initialize picks up the stored
		/// record.
		/// </summary>
		public void AddLicenseFile(XmlDocument doc)
		{
			if (doc == null)
			{
				throw new ArgumentNullException(nameof(doc));
			}

			if (!VerifyLicense(doc))
			{
				throw new IxmemexException("Verification of license failed.", "Verificatie van licentiebestand is mislukt.");
			}

			// Add (or replace) license using configuration table.
			ConfigurationData data = OfficeConfigurationCrud.Instance.Create();
			data.Key.Value = "LicenseFile";
			data.Value.Value = Tools.StringFromXmlDocument(doc);
			OfficeConfigurationCrud.Instance.Write(data);

			// Add new license to cache if it is already built.
			if (_licenses != null)
			{
				License license = CreateLicenseObject(doc);
				// The id must come from the written record so that a later RemoveLicenseFile can
				// match it.
				license.SetId(data.RecordInformation.Id);
				_licenses.Add(license);
				UpdateCachedProperties();
			}
		}

		/// <summary>
		/// Soft-deletes the record by setting its deleted flag, matching both the record GUID and
		/// the LicenseFile key. A null argument does nothing.
		/// </summary>
		public void RemoveLicenseFile(License licenseToRemove)
		{
			if (licenseToRemove == null)
			{
				return;
			}

			using (IDbUpdateCommand command = DataCommandFactory.Instance.GetUpdateDataCommand())
			{
				ConfigurationData data = new ConfigurationData();
				string table = OfficeConfigurationCrud.Instance.TableName;
				command.TableName = table;
				command.Where.AddWhere(table + "GUID", licenseToRemove.Id);
				command.Where.AddWhere(table + data.Key.DatabaseField, "LicenseFile");
				command.AddValue(table + "IsDeleted", true);
				command.Execute();
			}

			// Remove license from cache if it is already built.
			if (_licenses != null)
			{
				// List.Remove compares references, since License does not override equality, so
				// the argument must be the instance held in the cache.
				_licenses.Remove(licenseToRemove);
				UpdateCachedProperties();
			}
		}

		/// <summary>
		/// Loads all non-deleted LicenseFile records. A record that is not valid XML aborts the
		/// whole load with a IxmemexException.
		/// </summary>
		private IDictionary<Guid, XmlDocument> GetAllLicenseFiles()
		{
			// Keyed by record GUID, which becomes each License's Id.
			Dictionary<Guid, XmlDocument> dict = new Dictionary<Guid, XmlDocument>();
			using (IDbSelectCommand command = DataCommandFactory.Instance.GetSelectDataCommand())
			{
				ConfigurationData data = new ConfigurationData();
				string table = OfficeConfigurationCrud.Instance.TableName;
				command.TableName = table;
				command.AddField(table + "GUID");
				command.AddField(table + data.Value.DatabaseField);
				command.Where.AddWhere(table + "IsDeleted", false);
				command.Where.AddWhere(table + data.Key.DatabaseField, "LicenseFile");
				command.Execute();
				while (command.Read())
				{
					try
					{
						XmlDocument doc = new XmlDocument();
						// Each record's stored text must parse as a complete XML document; a parse
						// failure is rethrown with the original exception attached.
						doc.LoadXml(command.GetString(table + data.Value.DatabaseField));
						dict.Add(command.GetGuid(table + "GUID"), doc);
					}
					catch (XmlException ex)
					{
						throw new IxmemexException(
							ex.Message,
							"Fout bij het lezen van licentiebestand uit database. Het gekozen bestand is geen geldig XML bestand." +
							Environment.NewLine +
							ex.GetType().ToString() +
							": " +
							ex.Message,
							ex);
					}
				}
			}

			return dict;
		}

		#endregion XML security

		#region Constructors

		/// <summary>
		/// Private, so only the static instance exists; the subscription lets configuration changes
		/// clear the cache.
		/// </summary>
		private LicenseManager()
		{
			DataChangedEventListener.Instance.OfficeConfigurationChanged += OnOfficeConfigurationChanged;
		}

		#endregion Constructors

		#region Member fields

		/// <summary>
		/// Grace period in days after OfficialEndDate before CheckLicense stops returning
		/// LicenseIsAllRight.
		/// </summary>
		private const int MaxNumberDayAfterLicense = 14;

		/// <summary>
		/// Key material in the XML format read by FromXmlString; CheckSignature builds a new
		/// provider from it on each call.
		/// </summary>
		private const string LicenseKey = "<DSAKeyValue><P>xpoVpkfahId/1+0auKJD1qW3/ziUtSdbFfE0kGcUQX239QEW8H6gr6pldIs7FvUjWpNYiwVpydQ7rEWJ6RRp28jPxoZxRrv0+/t3umbdLYPGTBm1uEo9imriBO4ltAQAQgFTHuIM836K4KnE31dRnOo/g/sIr3tShaCvSr0BKQU=</P><Q>8Jy81MtaFLeHfkIWb/riR4Z06g8=</Q><G>aEt3sLsMvq35ZQ7qTXC6ac2ad8B1MM/di5hk1JYPcB8ArWZAILdVLcielUx+IPszg6VXdpt+j67Q2ZHYuqm2IRYf/52vDtIpV9KuehKQqg5IJ0pqbZS1qodTnQ0M/SBxkWCVsmw7zzjijF5HjLFmNIOYD0MJUCLe0Z3MriZW6tI=</G><Y>XgbTb2ElsbFXDoHbho0pLqeY3XEQ3m2t9tloo5xl5lGYxpJ7vv4ILFL7da2uegjHs3uRS6HQGxzZ9gXoZ+7zxhBDbqBtBoLtGuwDjxIgAltoJ6BojlOsK1wWOWf5uZ/O6mVyrEAkuHL/xrWmPbcRX4WjqZGOPgLsJPK8zvnzdYc=</Y><J>002Pfh+DNSgpcqe6sRkFuOKOBoaXiWdyZhgYp0Kh4Oi74zNBr6f/m0zWtJIPi9Ne/HN9Jn4N0Yu7RuqziAzoOiiOpe/H6NW7oVVFJLBncSjzn7FkrvlqGUYQFNUU3PgXbxJIyVMQm4gZZFq8</J><Seed>W04foNN2rF7y6YCN4TKY4N2odSA=</Seed><PgenCounter>Gw==</PgenCounter></DSAKeyValue>";

		/// <summary>
		/// Null until Initialize runs, and again after a configuration change;
		/// UpdateCachedProperties derives every folded field below from it.
		/// </summary>
		private List<License> _licenses;
		private DateTime _lastExpirationDate = new DateTime(0);
		/// <summary>
		/// Holds -1 only before the first UpdateCachedProperties; the getters load first, so
		/// callers see 0 or more.
		/// </summary>
		private int _maxNumberOfFeeEarners = -1;
		private int _maxNumberOfWebAppUsers = -1;
		private Boolean _modulePlus;
		private Boolean _moduleAccountingExport;
		private Boolean _moduleDocumentManagement;
		private Boolean _moduleAgenda;
		private Boolean _moduleElectronicBilling;
		private Boolean _moduleHuisadvocaat;
		private Boolean _moduleSalesReports;
		private Boolean _moduleDataProtection;
		private Boolean _technischBureauBouwnijverheid;
		private Boolean _moduleLedes;
		private Boolean _moduleTrustAccountAdministration;
		private Boolean _moduleSubscriptionFees;
		private Boolean _moduleIncasso;

		#endregion Member fields
	}
}
