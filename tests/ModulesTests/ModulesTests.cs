/*
 * Checks rules of the licence, whitelist, local configuration, collection cost, subscription
 * periods, bank-statement and mail-reading code without a database. Licences are built from an
 * unsigned XML string, once as is and once signed with a freshly generated key, to show that only
 * the vendor's signature is accepted. The configuration test writes a temporary file, lets
 * LocalConfig read it and inspects what is written back. The subscription tests compare the
 * calculator's periods with periods computed here from the start date with AddMonths. The tests
 * use process-wide instances such as LicenseManager.Instance and LocalConfig.Instance, and the
 * assembly attribute runs them one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;
using SolneTec;
using SolneTec.License;
using SolneTec.Modules.BankImport;
using SolneTec.Modules.Subscriptions;
using SolneTec.Modules.UserPermissions;
using SolneTec.DatabaseLayer.Enumerations;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ModulesTests
{
    /// <summary>
    /// Rules of SolneTec's modules and root files that need no database.
    /// </summary>
    public class ModulesTests
    {
        /// <summary>
        /// The outer License element holds the product and the office; the inner one holds the
        /// number of fee earners, the expiry date and the module names, each in an m element.
        /// </summary>
        private const string LicenseXml =
            "<License><Product><Name>Ixmemex Client</Name></Product><User><OfficeName>Kantoor Test</OfficeName></User>" +
            "<License><NumberOfFeeEarners>3</NumberOfFeeEarners><ExpirationDate>2030-12-31</ExpirationDate>" +
            "<Modules><m>plus</m><m>incasso</m></Modules></License></License>";

        /// <summary>
        /// Returns a new document on every call, because the signature test appends a Signature
        /// element to the one it gets.
        /// </summary>
        private static XmlDocument Licence()
        {
            var doc = new XmlDocument();
            doc.LoadXml(LicenseXml);
            return doc;
        }

        [Fact]
        public void Licence_FileIsRead()
        {
            // CreateLicenseObject reads the fields from an unsigned document; checking the
            // signature is left to VerifyLicense.
            License licence = LicenseManager.Instance.CreateLicenseObject(Licence());

            Assert.Equal("Kantoor Test", licence.OfficeName);
            Assert.Equal(new DateTime(2030, 12, 31), licence.ExpirationDate);
            Assert.Equal(3, licence.NumberOfFeeEarners);
            // Modules listed in the XML become true flags; a module not listed, such as
            // Sharepoint, stays false.
            Assert.True(licence.ModulePlus && licence.ModuleIncasso);
            Assert.False(licence.ModuleSharepoint);
        }

        [Fact]
        public void Licence_NotSignedByTheVendorIsRefused()
        {
            XmlDocument unsigned = Licence();
            Assert.False(LicenseManager.Instance.VerifyLicense(unsigned));
            // Adding an unverified licence does not merely return false but throws
            // IxmemexException.
            Assert.Throws<IxmemexException>(() => LicenseManager.Instance.AddLicenseFile(unsigned));

            // Signed over the whole document, but with a key of our own instead of the vendor's.
            XmlDocument signed = Licence();
            using (var key = new DSACryptoServiceProvider())
            {
                var signedXml = new SignedXml(signed) { SigningKey = key };
                // An empty reference URI signs the whole document; the enveloped transform leaves
                // the Signature element out of the digest, so appending it afterwards does not
                // invalidate the signature.
                var reference = new Reference("");
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                signedXml.AddReference(reference);
                signedXml.ComputeSignature();
                // ImportNode makes the signature element belong to this document before it is
                // appended under the root.
                signed.DocumentElement.AppendChild(signed.ImportNode(signedXml.GetXml(), true));

                // Verifying with the same key shows that the signature itself is valid, so the
                // refusal below can only come from the key not being the vendor's.
                var check = new SignedXml(signed);
                check.LoadXml((XmlElement)signed.GetElementsByTagName("Signature")[0]);
                Assert.True(check.CheckSignature(key));
            }
            Assert.False(LicenseManager.Instance.VerifyLicense(signed));
        }

        [Fact]
        public void WhiteList_DatabaseValueRoundTrip()
        {
            Guid a = Guid.NewGuid(), b = Guid.NewGuid();

            // A null database value means every item is allowed, "OWN" only one's own, and "NONE"
            // round-trips unchanged.
            Assert.Equal(WhiteList.WhiteListType.All, WhiteList.FromDatabaseValue(null).Type);
            Assert.Equal(WhiteList.WhiteListType.Own, WhiteList.FromDatabaseValue("OWN").Type);
            Assert.Equal("NONE", WhiteList.FromDatabaseValue("NONE").ToDatabaseValue());

            // Entries that are not GUIDs are dropped: "a;no-id;b" yields a list of a and b,
            // written back as "a;b".
            WhiteList list = WhiteList.FromDatabaseValue(a + ";no-id;" + b);
            Assert.Equal(WhiteList.WhiteListType.List, list.Type);
            Assert.True(list.IsWhiteListed(b));
            Assert.False(list.IsWhiteListed(Guid.NewGuid()));
            Assert.Equal(a + ";" + b, list.ToDatabaseValue());
        }

        [Fact]
        public void LocalConfig_ReadsFileAndStoresPlainConnectionStringEncrypted()
        {
            // A unique file name keeps runs from overwriting each other's configuration file.
            string file = Path.Combine(Path.GetTempPath(), "mod007-config-" + Guid.NewGuid().ToString("N") + ".xml");
            const string connection = "Server=127.0.0.1;Database=x;Uid=u;Pwd=p";
            File.WriteAllText(file, "<AppConfig><mysqlconnectionstring>" + connection + "</mysqlconnectionstring><log>true</log></AppConfig>");
            try
            {
                // The file is set before Init, which reads it: the assertions show that the
                // backend follows the mysqlconnectionstring key and that Log follows the log
                // element.
                LocalConfig.Instance.ConfigFile = file;
                LocalConfig.Instance.Init(DataCommandFactory.Instance);

                Assert.Equal(DataCommandFactoryBase.DatabaseBackend.MySQL, DataCommandFactory.Instance.Backend);
                // ConnectionString returns the plain text, while the file now stores a value that
                // IsEncrypted recognises.
                Assert.Equal(connection, LocalConfig.Instance.ConnectionString);
                Assert.True(LocalConfig.Instance.Log);
                // The plain connection string was written back encrypted.
                string stored = new XmlDocument { InnerXml = File.ReadAllText(file) }.DocumentElement["mysqlconnectionstring"].InnerText;
                Assert.NotEqual(connection, stored);
                Assert.True(new Norlania.Library.Crypto.StringEncryption().IsEncrypted(stored));

                // A SQL Server key written with capitals goes when the user switches to MySQL.
                File.WriteAllText(file, "<AppConfig><MsSqlConnectionString>Server=s</MsSqlConnectionString></AppConfig>");
                // Saving a MySQL connection string removes the capitalised SQL Server key, so only
                // one backend remains configured.
                LocalConfig.Instance.SetMySqlConnectionString("127.0.0.1", "x", 3306, "u", "p");
                Assert.Null(new XmlDocument { InnerXml = File.ReadAllText(file) }.DocumentElement["MsSqlConnectionString"]);
            }
            finally
            {
                // Runs even when an assertion fails, so the temporary file never stays behind.
                File.Delete(file);
            }
        }

        [Fact]
        public void CollectionCost_FollowsTheBands()
        {
            // The expected costs are fixed values for amounts from 100 up to 5,000,000, one amount
            // per band, and they are not derived here.
            Assert.Equal(40m, Tools.CollectionCost(100m));
            Assert.Equal(375m, Tools.CollectionCost(2500m));
            Assert.Equal(875m, Tools.CollectionCost(10000m));
            Assert.Equal(6775m, Tools.CollectionCost(5000000m));
        }

        [Fact]
        public void Subscription_StartedOnLeapDayHasAPeriodEveryYear()
        {
            var calculator = new SubscriptionsCalculator();
            // 29 February has no anniversary in non-leap years, yet a yearly period must still
            // contain today and start in February.
            var start = new DateTime(2024, 2, 29);

            var period = calculator.GetCurrentPeriod(FeePolicyType.YearlySubscription, start);
            Assert.True(period.StartDate <= DateTime.Today && DateTime.Today <= period.EndDate);
            Assert.Equal(2, period.StartDate.Month);

            // A quarterly period from the leap day must also have started by today.
            Assert.True(calculator.GetCurrentPeriod(FeePolicyType.QuarterlySubscription, start).StartDate <= DateTime.Today);
        }

        /// <summary>
        /// Each period starts on the subscription's own day, clamped to the month's end, and ends the day before the
        /// next one: a monthly subscription from a 31st runs from 30 November to 30 December. A yearly one that began
        /// on this day of a leap year starts a new period today.
        /// </summary>
        [Fact]
        public void Subscription_PeriodsStartOnTheSubscriptionsOwnDay()
        {
            var calculator = new SubscriptionsCalculator();
            // The last day of each month of the leap year 2000, including 29 February, plus
            // today's day and month in 2000, so one start has an anniversary today.
            var starts = Enumerable.Range(1, 12).Select(month => new DateTime(2000, month, DateTime.DaysInMonth(2000, month))).Append(new DateTime(2000, DateTime.Today.Month, DateTime.Today.Day));
            foreach (FeePolicyType type in new[] { FeePolicyType.MonthlySubscription, FeePolicyType.QuarterlySubscription, FeePolicyType.YearlySubscription })
            {
                foreach (DateTime start in starts)
                {
                    // Counts the whole periods elapsed up to and including today, always adding
                    // months to the original start: monthly from 31 January 2000 gives 29
                    // February, then 31 March, so the day returns after a short month.
                    int length = type.NumberOfMonthsInSubscription, periods = 0;
                    while (start.AddMonths(length * (periods + 1)) <= DateTime.Today)
                        periods++;

                    Period current = calculator.GetCurrentPeriod(type, start), previous = calculator.GetPreviousPeriod(type, start);
                    // The current period starts after that many periods and ends one day before
                    // the next start; if today is an anniversary, it starts today.
                    Assert.Equal((start.AddMonths(length * periods), start.AddMonths(length * (periods + 1)).AddDays(-1)), (current.StartDate, current.EndDate));
                    // The previous period is the one just before; when no whole period has elapsed
                    // it lies before the start date.
                    Assert.Equal((start.AddMonths(length * (periods - 1)), start.AddMonths(length * periods).AddDays(-1)), (previous.StartDate, previous.EndDate));
                }
            }
        }

        [Fact]
        public void Camt053_EntryWithoutAdditionalInfoTakesRemittanceText()
        {
            // Namespace of version 02 of the camt.053 bank statement.
            const string ns = "urn:iso:std:iso:20022:tech:xsd:camt.053.001.02";
            var doc = new XmlDocument();
            // One credit entry in EUR without AddtlNtryInf; its only text is the unstructured
            // remittance information, and the debtor's name is the counterparty.
            doc.LoadXml("<Document xmlns='" + ns + "'><BkToCstmrStmt><Stmt>" +
                        "<Ntry><NtryRef>1</NtryRef><Amt Ccy='EUR'>121.00</Amt><CdtDbtInd>CRDT</CdtDbtInd><BookgDt><Dt>2024-03-01</Dt></BookgDt>" +
                        "<NtryDtls><TxDtls><RltdPties><Dbtr><Nm>Jansen</Nm></Dbtr></RltdPties><RmtInf><Ustrd>Factuur 2024.0012</Ustrd></RmtInf></TxDtls></NtryDtls></Ntry>" +
                        "</Stmt></BkToCstmrStmt></Document>");

            // Assert.Single also proves that the statement yields exactly one transaction.
            BankTransaction transaction = Assert.Single(new Camt053Reader().ParseXmlDocument(doc));

            Assert.Equal("Factuur 2024.0012", transaction.Description);
            Assert.Equal(121.00m, transaction.Amount);
            Assert.Equal("Jansen", transaction.NameCounterParty);
            // CdtDbtInd CRDT makes the transaction incoming.
            Assert.True(transaction.Receiving);
        }
        [Fact]
        public void MessageReader_ReadsSavedEml()
        {
            string file = Path.Combine(Path.GetTempPath(), "mod007-" + Guid.NewGuid().ToString("N") + ".eml");
            // Headers end with CRLF and a blank line; the body is HTML in UTF-8.
            File.WriteAllText(file, "From: Jan <jan@kantoor.example>\r\nTo: klant@example.com\r\nSubject: Dossier 2024-12\r\n" +
                                    "MIME-Version: 1.0\r\nContent-Type: text/html; charset=utf-8\r\n\r\n<p>Geachte klant,</p>\r\n");
            try
            {
                MessageReaderInfo info = MessageReader.GetMessageReaderInfo(file);

                // From gives the bare address without the display name "Jan".
                Assert.Equal("jan@kantoor.example", info.From);
                // Contains is used because To may hold more than one recipient.
                Assert.Contains("klant@example.com", info.To);
                Assert.Equal("Dossier 2024-12", info.Subject);
                // GetHtmlBody reads the saved file again and returns the HTML part.
                Assert.Contains("Geachte klant", MessageReader.GetHtmlBody(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
