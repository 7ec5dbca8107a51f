/*
 * Base class for accounting-system integrations. The static factories read the integration mode
 * and a per-legal-entity type setting, then build one service per legal entity, or one for the
 * whole office under Guid.Empty. Subclasses supply the setting key names, the upload and the
 * actual payment download. StartDownloadPayments starts a background download only when the
 * settings are valid, no run is active, the configured time of day has passed and 20 hours have
 * gone by since the last import. It sets the running flag before the worker starts, then clears it
 * and stamps the import time when the worker ends.
 */
using Norlania.DataAccess.DataCommands;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Internationalization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.Enumerations;
using static SolneTec.BusinessLayer.Configuration;

namespace SolneTec.Modules
{
    public abstract class AbstractAccountingService
    {
        public static readonly TimeSpan FrequencyUpdatePayments = TimeSpan.FromMinutes(5);

        #region Abstracten (moeten uitgewerkt worden)

        /// <summary>
        /// Subclasses supply the setting key names below; each key is read and written per legal
        /// entity through LegalEntityId.
        /// </summary>
        public abstract string LastImportConfigurationKey { get; }

        public abstract string ImportIsRunningConfigurationKey { get; }

        public abstract string DownloadPaymentsTimeConfigurationKey { get; }

        /// <summary>
        /// May be empty; HasDownloadPaymentsForInvoicesFromConfigurationKey then turns off the
        /// invoice-date filter in SetWhereInvoiceIsOpen.
        /// </summary>
        public abstract string DownloadPaymentsForInvoicesFromConfigurationKey { get; }

        public abstract LogLogic.Component LogLogicComponent { get; }

        public abstract void UploadInvoice(FinalInvoice invoice);

        #endregion

        #region Statics

        /// <summary>
        /// Returns null when integration is off or the configured type is not one of the three
        /// handled services. In Office mode the invoice sender is ignored and Guid.Empty keys the
        /// settings.
        /// </summary>
        public static AbstractAccountingService GetAccountingService(Guid invoiceSenderId)
        {
            AccountingIntegrationOption accountingIntegration = (AccountingIntegrationOption)Configuration.Instance.GetSettingAsByte("AccountingIntegration", 0);
            Guid legalEntityId;
            switch (accountingIntegration)
            {
                case AccountingIntegrationOption.Office:
                    legalEntityId = Guid.Empty;
                    break;
                case AccountingIntegrationOption.LegalEntity:
                    legalEntityId = invoiceSenderId;
                    break;
                default:
                    return null;
            }
            // The type setting is stored as a number string and defaults to "0". A value outside
            // the handled cases returns null, and a non-numeric value makes int.Parse throw.
            AccountingIntegrationType accessToken = (AccountingIntegrationType)int.Parse(Configuration.Instance.GetLegalEntitySettingAsString(legalEntityId, "AccountingIntegrationType", "0"));
            switch (accessToken)
            {
                case AccountingIntegrationType.Yuki:
                    return new YukiService(legalEntityId);

                case AccountingIntegrationType.ExactOnline:
                    return new Exact.ExactOnlineService(legalEntityId);

                case AccountingIntegrationType.Twinfield:
                    return new Twinfield.TwinfieldService(legalEntityId);

                default:
                    return null;
            }
        }

        /// <summary>
        /// This is a lazy iterator, so the configuration is read only while the caller enumerates.
        /// In LegalEntity mode it yields one service for each active legal entity whose type is
        /// handled and silently skips the rest.
        /// </summary>
        public static IEnumerable<AbstractAccountingService> GetConfiguredAccountingServices()
        {
            AccountingIntegrationOption accountingIntegration = Configuration.Instance.GetSettingAsEnum("AccountingIntegration", AccountingIntegrationOption.None);
            List<Guid> legalEntityIds = new List<Guid>();

            switch (accountingIntegration)
            {
                case AccountingIntegrationOption.Office:
                    legalEntityIds.Add(Guid.Empty);
                    break;
                case AccountingIntegrationOption.LegalEntity:
                    legalEntityIds.AddRange(Configuration.Instance.GetAllActiveLegalEntities().Select(e => e.Id));
                    break;
                default:
                    // When the mode is neither Office nor LegalEntity, the sequence is empty.
                    yield break;
            }

            foreach (Guid legalEntityId in legalEntityIds)
            {
                var accessToken = (AccountingIntegrationType)int.Parse(Configuration.Instance.GetLegalEntitySettingAsString(legalEntityId, "AccountingIntegrationType", "0"));

                switch (accessToken)
                {
                    case AccountingIntegrationType.Yuki:
                        yield return new YukiService(legalEntityId);
                        break;
                    case AccountingIntegrationType.ExactOnline:
                        yield return new Exact.ExactOnlineService(legalEntityId);
                        break;
                    case AccountingIntegrationType.Twinfield:
                        yield return new Twinfield.TwinfieldService(legalEntityId);
                        break;
                }
            }
        }

        #endregion

        #region eigenschappen

        /// <summary>
        /// The factories pass this id to the subclass constructors. Guid.Empty means office-wide,
        /// which changes the flag key and removes the legal-entity invoice filter.
        /// </summary>
        public Guid LegalEntityId { get; set; }

        #endregion

        #region methoden declaratie download

        /// <summary>
        /// Returns false and leaves lastImportTime at its default when the setting is empty or not
        /// ISO 8601. StartDownloadPayments then treats it as never imported.
        /// </summary>
        public bool GetLastImportTime(out DateTime lastImportTime)
        {
            return DateTools.TryParseIso8601String(Configuration.Instance.GetLegalEntitySettingAsString(LegalEntityId, LastImportConfigurationKey, string.Empty), out lastImportTime);
        }

        public void SetLastImportTime(DateTime lastImportTime)
        {
            Configuration.Instance.SetLegalEntitySetting(LegalEntityId, LastImportConfigurationKey, DateTools.ToIso8601String(lastImportTime), false);
        }

        /// <summary>
        /// When the setting is missing or unparsable, this falls back to new DateTime(0), the
        /// minimum DateTime, so no invoices are cut off by date.
        /// </summary>
        public DateTime GetStartDateOfSynchronization()
        {
            return DateTools.TryParseIso8601String(Configuration.Instance.GetLegalEntitySettingAsString(LegalEntityId, DownloadPaymentsForInvoicesFromConfigurationKey, string.Empty), out DateTime startDate)
                ? startDate : new DateTime(0);
        }

        /// <summary>
        /// Reads the flag straight from the OfficeConfiguration table so that its last-modified
        /// time is available. The key carries the legal entity as SetImportIsRunningFlag writes it.
        /// </summary>
        public bool GetImportIsRunningFlag()
        {
            using (var selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                selectCmd.TableName = "OfficeConfiguration";
                selectCmd.AddField("OfficeConfigurationValue");
                selectCmd.AddField("OfficeConfigurationLastModifiedTime");
                // An office-wide service uses the bare key. A per-entity service appends "_" and
                // the entity GUID, so each legal entity has its own running flag.
                selectCmd.Where.AddWhere("OfficeConfigurationKey", LegalEntityId == Guid.Empty ? ImportIsRunningConfigurationKey : ImportIsRunningConfigurationKey + "_" + LegalEntityId);
                selectCmd.Execute();
                if (selectCmd.Read())
                {
                    bool importIsRunning = selectCmd.GetString("OfficeConfigurationValue").ToBool();
                    DateTime lastModifiedTime = selectCmd.GetDateTime("OfficeConfigurationLastModifiedTime");
                    // Na 2 uur betaalinformatie te downloaden het vlag weer vrijgeven voor als iets fout gaat.
                    if (DateTime.Now.Subtract(lastModifiedTime).TotalHours < 2)
                    {
                        return importIsRunning;
                    }
                }
            }
            return false;
        }

        public void SetImportIsRunningFlag(bool value)
        {
            Configuration.Instance.SetLegalEntitySetting(LegalEntityId, ImportIsRunningConfigurationKey, value);
        }

        /// <summary>
        /// Returns true only when a download was actually started. The checks run in order from
        /// cheapest to most specific, and any failing check returns false without side effects.
        /// </summary>
        public bool StartDownloadPayments()
        {
            if (!ValidSettings())
            {
                return false;
            }

            if (GetImportIsRunningFlag())
            {
                // reeds bezig met bijwerken van openstaande posten.
                return false;
            }

            string downloadPaymentsTime = Configuration.Instance.GetLegalEntitySettingAsString(LegalEntityId, DownloadPaymentsTimeConfigurationKey, "");

            if (string.IsNullOrWhiteSpace(downloadPaymentsTime))
            {
                return false;
            }

            if (!TimeSpan.TryParse(downloadPaymentsTime, out TimeSpan downloadPaymentsTimeAsTime))
            {
                return false;
            }

            // This compares local wall-clock time with the setting parsed by TimeSpan.TryParse.
            // With "06:30", a call at 05:00 is refused and one at 06:45 goes on.
            if (DateTime.Now.TimeOfDay < downloadPaymentsTimeAsTime)
            {
                return false;
            }

            if (GetLastImportTime(out DateTime lastImportTime))
            {
                // For example, a last import at 07:00 yesterday and a server time of 06:45 give
                // 23.75 hours, so the download runs. This lets at most one run start per day even
                // though the method is polled.
                if (Tools.GetServerTime().Subtract(lastImportTime).TotalHours < 20)
                {
                    // er is minder dan 20 uur geleden al een keer geïmporteerd.
                    return false;
                }
            }

            // The flag is set before the worker starts, so a concurrent call that reaches
            // GetImportIsRunningFlag in the meantime sees the run as active.
            SetImportIsRunningFlag(true);

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (object sender, DoWorkEventArgs args) => DownloadPayments();
            worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs args) =>
            {
                // This runs on success, cancellation and error alike. A failed run therefore also
                // records the import time and is not retried until the 20-hour gap passes.
                SetImportIsRunningFlag(false);
                SetLastImportTime(Tools.GetServerTime());

                if (args.Cancelled)
                {
                    LogLogic.LogError(LogLogicComponent, "Ophalen openstaande posten uit boekhoudsysteem is afgebroken.");
                }

                if (args.Error != null)
                {
                    LogLogic.LogError(LogLogicComponent, "Fout bij ophalen openstaande posten uit boekhoudsysteem." + Environment.NewLine + args.Error.AllMessages(Environment.NewLine));
                }
            };
            worker.RunWorkerAsync();
            return true;
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread. Any exception it throws arrives in
        /// RunWorkerCompleted as args.Error and is logged there.
        /// </summary>
        public abstract void DownloadPayments();

        #endregion

        #region te implementeren

        public abstract bool ValidSettings();

        /// <summary>
        /// Adds nothing for the office-wide service. Otherwise the company structure decides
        /// whether the entity id is matched against the invoice's employee or company column, and
        /// any other structure adds no filter.
        /// </summary>
        protected void SetWhereInvoiceBelongsToLegalEntity(IDbSelectCommand selectCmd)
        {
            if (LegalEntityId == Guid.Empty)
            {
                return;
            }

            CompanyStructure companyStructure = Configuration.Instance.GetCompanyStructure();

            switch (companyStructure)
            {
                case CompanyStructure.CompanyPerLawyer:
                    selectCmd.Where.AddWhere("InvoicesEmployeeGUID", LegalEntityId);
                    break;
                case CompanyStructure.CompanyList:
                    selectCmd.Where.AddWhere("InvoicesCompanyGUID", LegalEntityId);
                    break;
            }
        }

        protected void SetWhereInvoiceIsOpen(IDbSelectCommand selectCmd)
        {
            selectCmd.Where.AddWhere("InvoicesIsConcept", false);
            selectCmd.Where.AddWhere("InvoicesIsDeleted", false);
            // A total greater than zero excludes zero-total invoices and negative totals.
            selectCmd.Where.AddWhere("InvoicesTotal", 0m, DbFieldComparer.GreaterThan);
            // Compared as not equal to 1 rather than equal to false, so any value other than 1
            // counts as unpaid.
            selectCmd.Where.AddWhere("InvoicesIsPaid", 1, DbFieldComparer.NotEqualTo);

            // Zodra er geselecteerd is vanaf welke datum openstaande facturen gebruikt moeten worden.
            string downloadPaymentsForInvoicesFrom = HasDownloadPaymentsForInvoicesFromConfigurationKey ? Configuration.Instance.GetLegalEntitySettingAsString(LegalEntityId, DownloadPaymentsForInvoicesFromConfigurationKey, "") : null;
            if (!string.IsNullOrWhiteSpace(downloadPaymentsForInvoicesFrom))
            {
                if (DateTools.TryParseIso8601String(downloadPaymentsForInvoicesFrom, out DateTime date))
                {
                    // The date must parse as ISO 8601 and pass ValidDate; otherwise the filter is
                    // dropped and invoices of every date are included.
                    if (DateTools.ValidDate(date))
                    {
                        selectCmd.Where.AddWhere("InvoicesDate", date, DbFieldComparer.NotSmallerThan);
                    }
                }
            }
        }

        protected bool HasDownloadPaymentsForInvoicesFromConfigurationKey => !string.IsNullOrWhiteSpace(DownloadPaymentsForInvoicesFromConfigurationKey);

        /// <summary>
        /// Returns final, undeleted, positive, unpaid invoices for this legal entity, in no
        /// explicit order. Subclasses use it to match downloaded payments against invoices.
        /// </summary>
        protected List<IxmemexInvoice> GetOpenIxmemexInvoices()
        {
            List<IxmemexInvoice> invoices = new List<IxmemexInvoice>();

            using (var selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                selectCmd.TableName = "Invoices";
                selectCmd.AddField("InvoicesGuid");
                selectCmd.AddField("InvoicesDate");
                selectCmd.AddField("InvoicesNumber");
                selectCmd.AddField("InvoicesTotal");
                selectCmd.AddField("InvoicesAmountPaid");

                SetWhereInvoiceIsOpen(selectCmd);
                SetWhereInvoiceBelongsToLegalEntity(selectCmd);
                selectCmd.Execute();

                while (selectCmd.Read())
                {
                    IxmemexInvoice invoice = new IxmemexInvoice
                    {
                        InvoiceId = selectCmd.GetGuid("InvoicesGuid"),
                        InvoiceDate = selectCmd.GetDateTime("InvoicesDate"),
                        InvoiceNumber = selectCmd.GetString("InvoicesNumber"),
                        TotalAmount = selectCmd.GetDecimal("InvoicesTotal"),
                        AmountPaid = selectCmd.GetDecimal("InvoicesAmountPaid")
                    };

                    invoices.Add(invoice);
                }
            }

            return invoices;
        }

        /// <summary>
        /// Deletes the synchronized payments (stored not visible on the invoice), not ones entered
        /// by hand. It returns the summed amount so the caller can re-add fresh figures; it logs
        /// only when that amount is positive.
        /// </summary>
        protected decimal RemoveAllPayments(FinalInvoice invoice)
        {
            // Only payments of type SynchronizedPayment that are not visible on the invoice are
            // read, so payments entered by hand stay untouched.
            PaymentList paymentList = new PaymentList();
            paymentList.ReadList(new PaymentFilter { InvoiceId = invoice.Id, Type = PaymentType.SynchronizedPayment, IsVisibleOnInvoice = Trivalent.False });

            decimal amountDeleted = 0;
            foreach (Payment payment in paymentList)
            {
                amountDeleted += payment.Amount;
                payment.Delete();
            }

            if (amountDeleted > 0)
            {
                LogLogic.LogInfo(LogLogicComponent, I.T("Factuur {0} bijgewerkt. Betaling(en) van {1} verwijderd.", invoice.Number, amountDeleted.MoneyToPrintableString()));
            }

            return amountDeleted;
        }

        /// <summary>
        /// Lets invoices and supplier records be matched on their invoice number.
        /// </summary>
        protected interface IHasInvoiceNumber
        {
            string InvoiceNumber { get; }
        }

        protected class IxmemexInvoice : IHasInvoiceNumber
        {
            public Guid InvoiceId { get; set; }
            public string InvoiceNumber { get; set; }
            public DateTime InvoiceDate { get; set; }
            public decimal TotalAmount { get; set; }
            public decimal AmountPaid { get; set; }

            /// <summary>
            /// Never negative: a total of 100 with 120 paid gives 0, not -20.
            /// </summary>
            public decimal AmountDue => Math.Max(0, TotalAmount - AmountPaid);

            /// <summary>
            /// Keeps only the digits, so "INV-0042" gives 42. int.Parse throws when the number has
            /// no digits or the digits exceed the int range.
            /// </summary>
            public int InvoiceNumberDigitsOnly => int.Parse(InvoiceNumber.StripAllNonDigits());
        }

        #endregion
    }
}
