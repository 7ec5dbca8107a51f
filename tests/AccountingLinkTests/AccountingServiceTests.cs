using System;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer;
using SolneTec.Modules;
using Xunit;

namespace AccountingLinkTests
{
    [Collection("links")]
    public class AccountingServiceTests
    {
        public AccountingServiceTests(Links links)
        {
            links.Database.Connect();
        }

        /// <summary>
        /// With a link per legal entity, the daily download's running flag and its start date are read under the keys
        /// they are written under (the key with the legal entity's id).
        /// </summary>
        [Fact]
        public void ALegalEntitysRunningFlagAndStartDateAreReadUnderItsOwnKeys()
        {
            Guid legalEntityId = Guid.NewGuid();
            var link = new YukiService(legalEntityId);
            link.SetImportIsRunningFlag(true);
            Configuration.Instance.SetLegalEntitySetting(legalEntityId, link.DownloadPaymentsForInvoicesFromConfigurationKey, DateTools.ToIso8601String(new DateTime(2026, 2, 1)));

            Assert.True(link.GetImportIsRunningFlag());
            Assert.Equal(new DateTime(2026, 2, 1), link.GetStartDateOfSynchronization());
            Assert.False(new YukiService(Guid.NewGuid()).GetImportIsRunningFlag());
        }
    }
}
