/*
 * Loads signed license XML documents from the office configuration table, verifies each one, and
 * answers questions about license status, limits and enabled modules through one shared instance.
 * The list is loaded lazily by Initialize the first time AllLicenses or CheckLicense needs it,
 * then cached. An office configuration change event clears the cache, so the next access reloads
 * it. Most limits and module flags are taken over the licenses still valid today or, when none is
 * valid, over those with the latest expiration date. Adding or removing a license file writes to
 * the table and updates the cache only if the cache is already loaded.
 */
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;
using Internationalization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.License
{
    //retrieve license files -> after the license expires, 14 days period of grace allowed
    //if current date beyond 1 month after expiration -> the license has expired
    //Pertinent months of license are always the ones until the farthest away license expire,
    //checking no. of fee earners ->  highest no. for the longest valid license
    //checking required user -> required by most recent license
    public class LicenseManager
    {
        /// <summary>
        /// Grace days after the official end date before CheckLicense reports the warnings-finished
        /// state.
        /// </summary>
        private const int _maxNumberDayAfterLicense = 14;
        /// <summary>
        /// Null means not loaded. Initialize fills it and the configuration-change handler resets
        /// it to null.
        /// </summary>
        private List<License> _licenses;
        /// <summary>
        /// Created when the type is initialised, so the event subscription in the constructor is in
        /// place from the first use of Instance.
        /// </summary>
        private static LicenseManager _instance = new LicenseManager();

        private LicenseManager()
        {
            // Any office configuration change invalidates the cached licenses.
            DataChangedEventListener.Instance.OfficeConfigurationChanged += OnOfficeConfigurationChanged;
        }

        public static LicenseManager Instance => _instance;

        private void Initialize() {
            // Returns at once when the list is already loaded. Documents that fail the signature
            // or product check are dropped without error.
            if (_licenses != null) return;
            _licenses = new List<License>();
            foreach (var licenseFile in GetAllLicenseFiles())
            {
                if (VerifyLicense(licenseFile.Value))
                {
                    License lic = CreateLicenseObject(licenseFile.Value);
                    // The configuration row GUID becomes the license Id, which RemoveLicenseFile
                    // uses to find the row to mark deleted.
                    lic.SetId(licenseFile.Key);
                    _licenses.Add(lic);
                }
            }
        }

        /// <summary>
        /// A license that expires today still counts as valid, because the comparison is &gt;=
        /// against today's date.
        /// </summary>
        private IEnumerable<License> ValidLicenses => AllLicenses.Where(l => l.ExpirationDate >= DateTime.Today);

        private IEnumerable<License> LatestLicenses
        {
            get
            {
                if (!AllLicenses.Any())  return Enumerable.Empty<License>();
                // Several licenses can share the latest date, and all of them are returned.
                DateTime lastExpirationDate = AllLicenses.Max(lic=>lic.ExpirationDate);
                return AllLicenses.Where(l => l.ExpirationDate == lastExpirationDate);
            }
        }

        private IEnumerable<License> ValidOrLatestLicenses
        {
            get
            {
                var valid = ValidLicenses;
                // Example: with one license expired last year and one expiring next month, only
                // the latter counts. If both have expired, only the one with the later date
                // counts.
                if (valid.Any()) return valid;
                return LatestLicenses;
            }
        }

        /// <summary>
        /// The strict check comes before the grace check. Example with an official end of 1 March:
        /// up to 15 March the license is all right; from 16 March to 1 April the warnings have just
        /// finished; from 2 April it has expired. While any license is still valid, OfficialEndDate
        /// is today or later, so neither date test fires.
        /// </summary>
        public LicenseStatus CheckLicense()
        {
            Initialize();
            // With no verified license, this returns before any date arithmetic, which would
            // otherwise call Max on an empty sequence.
            if (_licenses == null || _licenses.Count == 0) return LicenseStatus.LicenseHasNot;

            if (StrictEndDate < DateTime.Today) return LicenseStatus.LicenseHasExpired;
            if (OfficialEndDate.AddDays(_maxNumberDayAfterLicense) < DateTime.Today) return LicenseStatus.LicenseWarningsJustHasFinished;
            return LicenseStatus.LicenseIsAllRight;
        }

        public bool CheckEmployeeAmount()
        {
            // Compares the live count of active, non-deleted rows in the Lawyers table with the
            // highest fee-earner limit among the counted licenses.
            return CurrentNumberOfEmployees <= MaxNumberOfEmployees;
        }

        public bool CheckRequiredEmployee()
        {
            Initialize();

            // An empty requirement passes, and so does an empty list of active employees.
            // Otherwise at least one active employee's full name must contain the required name,
            // as matched by ContainsIgnoreCaseAndDiacritics.
            if (string.IsNullOrWhiteSpace(RequiredEmployee)) return true;
            EmployeeList employees = new EmployeeList();
            employees.ReadActiveEmployees();
            if (employees.Count == 0) return true;
            return employees.Any(employee => employee.FullName.ContainsIgnoreCaseAndDiacritics(RequiredEmployee));
        }

        /// <summary>
        /// Same test as CheckRequiredEmployee, but against the given license's requirement instead
        /// of the most recent license's, and without loading the license cache.
        /// </summary>
        public bool CheckLicenseForRequiredEmployee(License license)
        {
            if (string.IsNullOrWhiteSpace(license.RequiredEmployee)) return true;
            EmployeeList employees = new EmployeeList();
            employees.ReadActiveEmployees();
            if (employees.Count == 0) return true;
            return employees.Any(employee => employee.FullName.ContainsIgnoreCaseAndDiacritics(license.RequiredEmployee));
        }

        /// <summary>
        /// Returns the cached list itself, so the table is read at most once per cache reset.
        /// </summary>
        public IEnumerable<License> AllLicenses {
            get
            {
                Initialize();
                return _licenses;
            }
        }

        /// <summary>
        /// The license with the latest expiration date, or null when there is none. Ties go to the
        /// first in load order, because OrderByDescending is a stable sort.
        /// </summary>
        public License MostRecentLicense => AllLicenses.OrderByDescending(x => x.ExpirationDate).FirstOrDefault();

        public License GetLicense(Guid id)
        {
            return AllLicenses.FirstOrDefault(license => license.Id == id);
        }

        private void OnOfficeConfigurationChanged(object sender, Norlania.DataAccess.AbstractClasses.DataChangedEventArgs e)
        {
            // Clearing the cache makes the next access reread and reverify every license row.
            _licenses = null;
        }

        /// <summary>
        /// The highest limit among the counted licenses. For example, licenses allowing 5 and 8 fee
        /// earners give 8.
        /// </summary>
        public int MaxNumberOfEmployees => ValidOrLatestLicenses.Max(l => l.NumberOfFeeEarners);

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

        public int MaxWebAppUsers => ValidOrLatestLicenses.Max(l => l.MaxWebAppUsers);

        /// <summary>
        /// Taken only from the most recent license, and empty when there are none.
        /// </summary>
        public string RequiredEmployee => MostRecentLicense?.RequiredEmployee ?? string.Empty;

        public string UserOfficeName => MostRecentLicense?.OfficeName ?? string.Empty;

        public bool ModulePlus => ValidOrLatestLicenses.Any(l => l.ModulePlus);

        /// <summary>
        /// A Plus license also enables this module and the document management, agenda, electronic
        /// billing, reports and permissions modules. Trust accounting, subscription fees, incasso
        /// and SharePoint each need their own flag.
        /// </summary>
        public bool ModuleAccountingExport => ValidOrLatestLicenses.Any(l => l.ModulePlus || l.ModuleAccountingExport);

        public bool ModuleDocumentManagement => ValidOrLatestLicenses.Any(l => l.ModulePlus || l.ModuleDocumentManagement);

        public bool ModuleAgenda => ValidOrLatestLicenses.Any(l => l.ModulePlus || l.ModuleAgenda);

        public bool ModuleElectronicBilling => ValidOrLatestLicenses.Any(l => l.ModulePlus || l.ModuleElectronicBilling);

        public bool ModuleSalesReports => ValidOrLatestLicenses.Any(l => l.ModulePlus || l.ModuleSalesReports);

        public bool ModuleUsersAndPermissions => ValidOrLatestLicenses.Any(l => l.ModulePlus || l.ModuleUsersAndPermissions);

        public bool ModuleTrustAccountAdministration => ValidOrLatestLicenses.Any(l => l.ModuleTrustAccountAdministration);

        public bool ModuleSubscriptionFees => ValidOrLatestLicenses.Any(l => l.ModuleSubscriptionFees);

        public bool ModuleLedes => false;

        /// <summary>
        /// Decided by an exact, case-sensitive office name match rather than by a module entry.
        /// </summary>
        public bool PelsaZo => ValidOrLatestLicenses.Any(l => l.OfficeName == "PelsaZo");

        public bool ModuleIncasso => ValidOrLatestLicenses.Any(l => l.ModuleIncasso);

        /// <summary>
        /// Also enabled when the office name contains either of two fixed substrings, compared
        /// case-sensitively.
        /// </summary>
        public bool ModuleSharepoint => ValidOrLatestLicenses.Any(l => l.ModuleSharepoint || l.OfficeName.Contains("Norlania") || l.OfficeName.Contains("Ixmemex"));

        /// <summary>
        /// With at least one valid license this is the latest valid date; otherwise it is the
        /// latest date overall.
        /// </summary>
        public DateTime OfficialEndDate => ValidOrLatestLicenses.Max(l => l.ExpirationDate);

        /// <summary>
        /// One calendar month later. For example, 31 January gives the last day of February,
        /// because AddMonths clamps to the end of the month.
        /// </summary>
        public DateTime StrictEndDate => OfficialEndDate.AddMonths(1);

        /// <summary>
        /// The signature is checked before the product name, so content is only inspected in a
        /// document whose signature verifies.
        /// </summary>
        public bool VerifyLicense(XmlDocument doc)
        {
            if (!CheckSignature(doc)) { return false; }
            if (!CheckProduct(doc)) { return false; }
            return true;
        }

        private bool CheckSignature(XmlDocument doc)
        {
            // The public key is fixed in code, so only documents signed with the matching private
            // key pass.
            DSACryptoServiceProvider csp = new DSACryptoServiceProvider();
            csp.FromXmlString("<DSAKeyValue><P>xpoVpkfahId/1+0auKJD1qW3/ziUtSdbFfE0kGcUQX239QEW8H6gr6pldIs7FvUjWpNYiwVpydQ7rEWJ6RRp28jPxoZxRrv0+/t3umbdLYPGTBm1uEo9imriBO4ltAQAQgFTHuIM836K4KnE31dRnOo/g/sIr3tShaCvSr0BKQU=</P><Q>8Jy81MtaFLeHfkIWb/riR4Z06g8=</Q><G>aEt3sLsMvq35ZQ7qTXC6ac2ad8B1MM/di5hk1JYPcB8ArWZAILdVLcielUx+IPszg6VXdpt+j67Q2ZHYuqm2IRYf/52vDtIpV9KuehKQqg5IJ0pqbZS1qodTnQ0M/SBxkWCVsmw7zzjijF5HjLFmNIOYD0MJUCLe0Z3MriZW6tI=</G><Y>XgbTb2ElsbFXDoHbho0pLqeY3XEQ3m2t9tloo5xl5lGYxpJ7vv4ILFL7da2uegjHs3uRS6HQGxzZ9gXoZ+7zxhBDbqBtBoLtGuwDjxIgAltoJ6BojlOsK1wWOWf5uZ/O6mVyrEAkuHL/xrWmPbcRX4WjqZGOPgLsJPK8zvnzdYc=</Y><J>002Pfh+DNSgpcqe6sRkFuOKOBoaXiWdyZhgYp0Kh4Oi74zNBr6f/m0zWtJIPi9Ne/HN9Jn4N0Yu7RuqziAzoOiiOpe/H6NW7oVVFJLBncSjzn7FkrvlqGUYQFNUU3PgXbxJIyVMQm4gZZFq8</J><Seed>W04foNN2rF7y6YCN4TKY4N2odSA=</Seed><PgenCounter>Gw==</PgenCounter></DSAKeyValue>");
            System.Security.Cryptography.Xml.SignedXml sig = new System.Security.Cryptography.Xml.SignedXml(doc);

            XmlNodeList nodeList = doc.GetElementsByTagName("Signature");
            // Only the first Signature element anywhere in the document is used.
            if (nodeList == null || nodeList.Count == 0) return false;
            sig.LoadXml((XmlElement)nodeList[0]);
            if (sig.SignedInfo.References.Count == 0) return false;
            foreach (System.Security.Cryptography.Xml.Reference reference in sig.SignedInfo.References)
            {
                // Every reference must have an empty URI, which in XML signatures means the whole
                // containing document. References to parts of the document are refused, so a
                // signature over only a fragment is rejected.
                if (reference.Uri != string.Empty) return false;
            }
            return sig.CheckSignature(csp);
        }

        /// <summary>
        /// The product name must start with "Ixmemex" (ordinal comparison is not used here; culture
        /// rules apply).
        /// </summary>
        private bool CheckProduct(XmlDocument doc)
        {
            XmlNode productNode = doc.SelectSingleNode("License/Product/Name");
            bool ixmemex = productNode.InnerText.StartsWith("Ixmemex");
            if (!ixmemex) return false;
            return true;
        }

        /// <summary>
        /// Missing or unparseable elements fall back to defaults: zero fee earners and web users,
        /// the earliest tick date, a fixed office placeholder, no required employee and no modules.
        /// A license whose date cannot be parsed therefore counts as long expired.
        /// </summary>
        public License CreateLicenseObject(XmlDocument doc)
        {

            XmlNode feeEarnersNode = doc.SelectSingleNode("License/License/NumberOfFeeEarners");
            XmlNode expirationNode = doc.SelectSingleNode("License/License/ExpirationDate");
            XmlNode officeNode = doc.SelectSingleNode("License/User/OfficeName");
            XmlNode requiredEmployeeNode = doc.SelectSingleNode("License/License/RequiredEmployee");
            XmlNode maxWebAppUsersNode = doc.SelectSingleNode("License/License/MaxWebAppUsers");
            XmlNodeList modulesNodes = doc.SelectSingleNode("License/License/Modules")?.ChildNodes;

            int feeEarners = 0; int maxWebAppUsers = 0;
            DateTime expiration = new DateTime(1);
            string office = "GEEN";
            string requiredEmployee = string.Empty;
            List<string> modules = new List<string>();

            if (feeEarnersNode != null ) int.TryParse(feeEarnersNode.InnerText, out feeEarners);
            // The expiration is reset explicitly on failure rather than relying on whatever the
            // failed parse left in it.
            if (!DateTools.TryParseIso8601String(expirationNode?.InnerText, out expiration)) expiration = new DateTime(1);
            if (officeNode != null) office = officeNode.InnerText;
            if (maxWebAppUsersNode != null) int.TryParse(maxWebAppUsersNode.InnerText, out maxWebAppUsers);
            if (requiredEmployeeNode != null) requiredEmployee = requiredEmployeeNode.InnerText;
            if (modulesNodes != null)
            {
                foreach (XmlNode moduleNode in modulesNodes)
                {
                    // The inner text of each child element is taken as one module name and passed
                    // to the License constructor.
                    modules.Add(moduleNode.InnerText);
                }
            }

            return new License(officeName: office, expirationDate: expiration, numberOfFeeEarners: feeEarners, modules: modules, requiredEmployee: requiredEmployee, maxWebAppUsers: maxWebAppUsers);
        }

        public void AddLicenseFile(XmlDocument doc)
        {
            if (doc == null) throw new ArgumentNullException("doc");
            // Verification happens before anything is written, so a document that fails the checks
            // is never stored; the failure is thrown with a localised message.
            if (!VerifyLicense(doc)) throw new IxmemexException("Verification of license failed.", I.T("Verificatie van licentiebestand is mislukt."));
            
            var configurationData = OfficeConfigurationCrud.Instance.Create();
            configurationData.Key.Value = "LicenseFile";
            configurationData.Value.Value = Tools.StringFromXmlDocument(doc);
            OfficeConfigurationCrud.Instance.Write(configurationData);
            // When the cache is not loaded, nothing is added here, because the next Initialize
            // reads the new row from the table.
            if (_licenses != null)
            {
                License lic = CreateLicenseObject(doc);
                // The written record's id becomes the license Id, just as Initialize uses the row
                // GUID.
                lic.SetId(configurationData.RecordInformation.Id);
                _licenses.Add(lic);
            }
        }

        public void RemoveLicenseFile(License licenseToRemove)
        {
            // A null license is ignored.
            if (licenseToRemove == null) return;

            // Marks the row deleted instead of removing it, and only the license-file row with
            // this GUID is matched, so other configuration rows are untouched. GetAllLicenseFiles
            // filters out deleted rows.
            using (IDbUpdateCommand command = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                var config = new ConfigurationData();
                string confTableName = OfficeConfigurationCrud.Instance.TableName;
                command.TableName = confTableName;
                command.Where.AddWhere(confTableName + "GUID", licenseToRemove.Id);
                command.Where.AddWhere(confTableName + config.Key.DatabaseField, "LicenseFile");
                command.AddValue(confTableName + "IsDeleted", true);
                command.Execute();
            }
            // The cached list is updated in place, so no reload is needed.
            if (_licenses != null) _licenses.Remove(licenseToRemove);
        }

        private IDictionary<Guid, XmlDocument> GetAllLicenseFiles()
        {
            Dictionary<Guid, XmlDocument> fileList = new Dictionary<Guid, XmlDocument>();

            using (IDbSelectCommand command = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                var config = new ConfigurationData();
                string configTableName = OfficeConfigurationCrud.Instance.TableName;
                command.TableName = configTableName;
                command.AddField(configTableName + "GUID");
                command.AddField(configTableName + config.Value.DatabaseField);
                command.Where.AddWhere(configTableName + "IsDeleted", false);
                command.Where.AddWhere(configTableName + config.Key.DatabaseField, "LicenseFile");
                command.Execute();
                while (command.Read())
                {
                    // A row whose text is not well-formed XML is skipped instead of aborting the
                    // whole load.
                    try 
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(command.GetString(configTableName + config.Value.DatabaseField));
                        fileList.Add(command.GetGuid(configTableName + "GUID"), doc);
                    }
                    catch (XmlException) {
                    }
                }
            }
            return fileList;
        }
    }
}
