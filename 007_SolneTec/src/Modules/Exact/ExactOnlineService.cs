using System;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.Modules.Exact
{
    /// <summary>
    /// The Exact Online link as an accounting service of a legal entity; the work is done by the
    /// static SolneTec.Modules.ExactOnlineService, whose settings are office-wide.
    /// </summary>
    public class ExactOnlineService : AbstractAccountingService
    {
        public ExactOnlineService(Guid legalEntityId)
        {
            LegalEntityId = legalEntityId;
        }

        public override string LastImportConfigurationKey => Configuration.EXACT_LAST_IMPORT_TIME;

        public override string ImportIsRunningConfigurationKey => Configuration.EXACT_IMPORT_IS_RUNNING;

        public override string DownloadPaymentsTimeConfigurationKey => Configuration.EXACT_READING_PAYMENTS_TIME;

        public override string DownloadPaymentsForInvoicesFromConfigurationKey => Configuration.EXACT_READING_PAYMENTS_INVOICES_FROM;

        public override LogLogic.Component LogLogicComponent => LogLogic.Component.ExactOnlineService;

        public override void UploadInvoice(FinalInvoice invoice)
        {
            SolneTec.Modules.ExactOnlineService.UploadInvoiceToExactOnline(invoice);
        }

        /// <summary>
        /// The Exact Online link only uploads; payments from Exact are imported from its XML export
        /// (ImportPaymentsFromExactOnline).
        /// </summary>
        public override void DownloadPayments()
        {
        }

        public override bool ValidSettings()
        {
            return SolneTec.Modules.ExactOnlineService.ValidSettings();
        }
    }
}
