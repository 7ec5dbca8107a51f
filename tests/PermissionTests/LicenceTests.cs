/*
 * Checks that module switches stored as office settings open nothing without a licence, and that a
 * licence whose signed content was changed is refused. The second test signs a licence with a
 * freshly made DSA key and edits it after signing. It expects AddLicenseFile to throw and to store
 * nothing. It then writes the row into the database directly, makes the manager read its rows
 * again and expects the same refusal. The row is deleted in finally, so the shared database goes
 * back to having no licence for the other tests of the collection.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using BusinessLayerTests;
using SolneTec;
using SolneTec.BusinessLayer;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.License;
using Xunit;

namespace PermissionTests
{
    /// <summary>
    /// The licences stored in the database decide the modules; only a file signed with the vendor's key counts.
    /// No such file exists here, so every test stands before the check.
    /// </summary>
    [Collection(Office.Database)]
    public class LicenceTests
    {
        /// <summary>
        /// Kept for the raw SQL that counts, inserts and deletes licence rows.
        /// </summary>
        private readonly SolneTecDatabase _db;

        public LicenceTests(SolneTecDatabase db)
        {
            _db = db;
            db.Connect();
        }

        /// <summary>
        /// Counts the rows under the key 'LicenseFile' in the test database's OfficeConfiguration
        /// table. The scalar from Raw is converted to long so it can be compared with 0 and 1.
        /// </summary>
        private long StoredLicenceRows() =>
            Convert.ToInt64(_db.Raw("SELECT COUNT(*) FROM " + _db.Name + ".OfficeConfiguration WHERE OfficeConfigurationKey = 'LicenseFile'"));

        [Fact]
        public void WithoutALicenceTheModuleGatesStayClosed()
        {
            // Each of the nine module switches is turned on first, so a gate that still reads
            // false shows that the missing licence closes it, not the setting.
            foreach (string module in new[] { Configuration.MODULE_DEADLINES, Configuration.MODULE_DOCUMENTMANAGEMENT, Configuration.MODULE_SALES_REPORTS,
                         Configuration.MODULE_USERS_AND_PERMISSIONS, Configuration.MODULE_EXPORT_TO_ACCOUNTING_SOFTWARE, Configuration.MODULE_ELECTRONIC_BILLING,
                         Configuration.MODULE_THIRDPARTYPAYMENTADMINISTRATION, Configuration.MODULE_SUBSCRIPTIONFEES, Configuration.MODULE_INCASSO })
                Configuration.Instance.SetOfficeSetting(module, true);

            // No valid licence is stored at this point, so the check reports LicenseHasNot.
            Assert.Equal(LicenseStatus.LicenseHasNot, LicenseManager.Instance.CheckLicense());
            Configuration office = Configuration.Instance;
            // The switches are joined with OR, so each false assertion means every property in it
            // is false.
            Assert.False(office.ModuleDeadlines || office.ModuleDocumentManagement || office.ModuleSalesReports || office.ModuleUsersAndPermissions);
            Assert.False(office.ModuleExportToAccountingSoftware || office.ModuleElectronicBilling || office.ModuleIncasso);
            Assert.False(office.ModuleThirdPartyPaymentAdministration || office.ModuleSubscriptionFees);
        }

        [Fact]
        public void AnAlteredLicenceIsRefusedAndNotStoredNorReadBack()
        {
            var licence = new XmlDocument();
            // The terms sit in a License element nested inside the root License element. The
            // SelectSingleNode paths below depend on that nesting.
            licence.LoadXml("<License><Product><Name>Ixmemex Client</Name></Product><User><OfficeName>Kantoor Test</OfficeName></User>" +
                            "<License><NumberOfFeeEarners>2</NumberOfFeeEarners><ExpirationDate>2020-12-31</ExpirationDate>" +
                            "<Modules><m>incasso</m></Modules></License></License>");
            // The key is new and is disposed once the signature is computed.
            using (var key = new DSACryptoServiceProvider())
            {
                var signedXml = new SignedXml(licence) { SigningKey = key };
                // An empty URI references the whole document. The enveloped transform leaves the
                // Signature element out of the digest, so the signature can be appended inside the
                // document it signs.
                var reference = new Reference("");
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                signedXml.AddReference(reference);
                signedXml.ComputeSignature();
                // GetXml returns an element owned by another document, so it has to be imported
                // before it can be appended.
                licence.DocumentElement.AppendChild(licence.ImportNode(signedXml.GetXml(), true));
            }
            // Altered after signing: a later end date and the Plus module.
            licence.SelectSingleNode("License/License/ExpirationDate").InnerText = "2099-12-31";
            // These edits come after ComputeSignature, so the stored digest no longer matches the
            // content.
            licence.SelectSingleNode("License/License/Modules").InnerXml = "<m>plus</m>";

            // The refusal surfaces as an IxmemexException from AddLicenseFile.
            Assert.Throws<IxmemexException>(() => LicenseManager.Instance.AddLicenseFile(licence));
            // A refused licence leaves no row behind.
            Assert.Equal(0, StoredLicenceRows());

            // Written into the database around the check: the manager reads it back and refuses it again.
            _db.Raw("INSERT INTO " + _db.Name + ".OfficeConfiguration (OfficeConfigurationGUID, OfficeConfigurationKey, OfficeConfigurationValue) VALUES (UUID(), 'LicenseFile', @p0)", licence.OuterXml);
            try
            {
                // Any office setting written empties the manager's cache, so it reads the rows again.
                Configuration.Instance.SetOfficeSetting("j19", "1");
                // The row is present, so the refusal below comes from the signature check and not
                // from a missing licence.
                Assert.Equal(1, StoredLicenceRows());
                Assert.Equal(LicenseStatus.LicenseHasNot, LicenseManager.Instance.CheckLicense());
                // A refused file adds no entry to AllLicenses, and the modules it names stay
                // closed.
                Assert.Empty(LicenseManager.Instance.AllLicenses);
                Assert.False(LicenseManager.Instance.ModulePlus || LicenseManager.Instance.ModuleIncasso);
            }
            finally
            {
                // Removes every LicenseFile row, whether or not the assertions passed.
                _db.Raw("DELETE FROM " + _db.Name + ".OfficeConfiguration WHERE OfficeConfigurationKey = 'LicenseFile'");
            }
        }
    }
}
