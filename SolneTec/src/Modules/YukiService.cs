/*
 * Connects one legal entity's invoices and payments with a remote Yuki administration through
 * three SOAP clients, each given a session by GetSessionId from the entity's access key.
 * UploadInvoice and UploadMissingInvoices turn final invoices into XML with ExportInvoicesToYuki
 * and send them one at a time through UploadInvoiceIntoYukiApi. DownloadPayments reads the remote
 * outstanding debtor items, keeps only local open invoices whose numbers appear in the remote
 * debtor transactions, and hands both lists to MatchOpenInvoices. The scenario methods then treat
 * local-only, remote-only and shared numbers separately, adding, removing or re-adding local
 * payments so local open amounts follow the remote ones.
 */
using Internationalization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataStructure;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.BusinessLayer.Export.Invoices;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.YukiAccounting;
using SolneTec.YukiAccountingInfo;
using SolneTec.YukiSales;
using static Internationalization.I;
using DateTools = Norlania.Library.DataTypes.DateTools;
using NorlaniaToStringConverter = Norlania.Library.Converters.NorlaniaToStringConverter;
using Environment = System.Environment;

namespace SolneTec.Modules
{
    public class YukiService : AbstractAccountingService
    {
        /// <summary>
        /// One row of the remote outstanding debtor list, filled by XmlItemToYukiInvoice; its
        /// InvoiceNumber comes from the Reference element and is the key that pairs it with a local
        /// invoice.
        /// </summary>
        private class YukiInvoice : IHasInvoiceNumber
        {
            public DateTime Date;
            public decimal  OpenAmount;
            public decimal  OriginalAmount;
            public string   ContactCode;

            #region IHasInvoiceNumber Members

            public string InvoiceNumber { get; set; }

            #endregion
        }

        /// <summary>
        /// These four overrides hand fixed configuration key names to AbstractAccountingService;
        /// renaming one makes the service read and write a different stored setting.
        /// </summary>
        public override string ImportIsRunningConfigurationKey
        {
            get { return "YukiImportIsRunning"; }
        }

        public override string LastImportConfigurationKey
        {
            get { return "LastImportFromYukiTime"; }
        }

        public override string DownloadPaymentsTimeConfigurationKey
        {
            get { return "YukiReadingPaymentsTime"; }
        }

        public override string DownloadPaymentsForInvoicesFromConfigurationKey
        {
            get { return "YukiReadingPaymentsInvoicesFromDate"; }
        }

        public override LogLogic.Component LogLogicComponent
        {
            get { return LogLogic.Component.YukiService; }
        }


        /// <summary>
        /// Every setting this class reads is looked up under this legal entity.
        /// </summary>
        public YukiService(Guid legalEntityId)
        {
            LegalEntityId = legalEntityId;
        }

        /// <summary>
        /// Yuki administratie ID.
        /// Zie https://www.yukiapp.nl/opensdk/v2/index.aspx?page=Koppelvlkschetsinfrastructuur
        /// </summary>
        public string GetAdminId()
        {
            // Read on every call rather than cached in this class, so a changed setting is seen by
            // the next upload or download.
            return Configuration.Instance.GetLegalEntitySettingAsString(LegalEntityId, "YukiApiAdminId", "");
        }

        /// <summary>
        /// Yuki toegangssleutel
        /// Zie https://www.yukiapp.nl/opensdk/v2/index.aspx?page=Koppelvlkschetsinfrastructuur
        /// </summary>
        public string GetAccessKey()
        {
            return Configuration.Instance.GetLegalEntitySettingAsString(LegalEntityId, "YukiApiAccessKey", "");
        }

        public override bool ValidSettings()
        {
            // Checks presence only: a whitespace-only admin ID or key passes here but is rejected
            // by TestSettings, and nothing here contacts the service.
            return !String.IsNullOrEmpty(GetAdminId())
                   &&
                   !String.IsNullOrEmpty(GetAccessKey());
        }

        public bool TestSettings(out string message)
        {
            string adminId   = GetAdminId();
            string accessKey = GetAccessKey();
            try
            {
                // Each failure returns false with a translated message; the empty-setting checks
                // run before any network call.
                if (String.IsNullOrWhiteSpace(adminId))
                {
                    message = T("Administratie id is leeg.");
                    return false;
                }
                if (String.IsNullOrWhiteSpace(accessKey))
                {
                    message = T("Toegangssleutel is leeg.");
                    return false;
                }
                YukiAccountingSoapClient accountingClient = new YukiAccountingSoapClient();
                // A null or blank session ID is taken as a rejected access key, which is why the
                // key itself is echoed in the message.
                string                   sessionId        = GetSessionId(accountingClient);
                if (String.IsNullOrWhiteSpace(sessionId))
                {
                    message = T(
                        "Kan geen sessie id opvragen. Vermoedelijk is de toegangssleutel {0} niet geldig.",
                        accessKey);
                    return false;
                }
                // Each child node of the administrations list carries an ID attribute; no children
                // means the key authenticates but reaches no administration.
                XmlNode root = accountingClient.Administrations(sessionId);
                if (!root.HasChildNodes)
                {
                    message = T("Kan geen administraties vinden voor toegangssleutel {0}.", accessKey);
                    return false;
                }
                bool       foundAdmin  = false;
                Set<string> foundAdmins = new Set<string>();
                // Stops at the first ID equal to the configured one (case-sensitive); IDs seen
                // before a match are collected but reported only when no match occurs, in which
                // case the set holds every listed ID.
                foreach (XmlNode innerNode in root.ChildNodes)
                {
                    if (adminId.Equals(innerNode.Attributes["ID"].InnerText))
                    {
                        foundAdmin = true;
                        break;
                    }
                    foundAdmins.Add(innerNode.Attributes["ID"].InnerText);
                }
                if (!foundAdmin)
                {
                    // The named placeholders are filled by Replace after T translates the text, so
                    // any translation must keep the {adminId} and {accessId} tokens literally.
                    message = T("Kan administraties id {adminId} voor toegangssleutel {accessId} niet vinden.").Replace("{adminId}", adminId).Replace("{accessId}", accessKey) + Environment.NewLine;
                    message += T("Geldige administratie ids zijn:") + Environment.NewLine;
                    message += foundAdmins.ToString(Environment.NewLine);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the client calls or the XML access becomes the returned
                // message instead of propagating to the caller.
                message = ex.Message;
                return false;
            }
            message = String.Empty;
            return true;
        }

        public override void UploadInvoice(FinalInvoice invoice)
        {
            // Returns without logging when settings are missing, no session is obtained or the
            // invoice has no lines; only a rejected upload or an exception reaches the error path
            // below.
            if (!this.ValidSettings()) return;
            string sessionId = string.Empty;
            string adminId = string.Empty;
            // Set on either failure path so the error is stored on the invoice and shown once,
            // after the try block.
            bool   saveInvoice    = false;
            string errorMessage   = string.Empty;
            try
            {
                YukiSalesSoapClient salesClient = new YukiSalesSoapClient();
                // This client only supplies the session; UploadInvoiceIntoYukiApi creates its own
                // sales client for the actual call.
                sessionId = GetSessionId(salesClient);
                if (string.IsNullOrEmpty(sessionId))
                {
                    return;
                }
            
                adminId = GetAdminId();

                if (!invoice.GetAllLines().Any()) return;

                ExportInvoicesToYuki exportInvoice = new ExportInvoicesToYuki();
                // The exporter gets a one-element list, so the document carries this invoice alone
                // and a reported failure refers to it.
                XmlDocument doc = exportInvoice.PrepareXmlDocument(new List<FinalInvoice> { invoice });
                if (UploadInvoiceIntoYukiApi(doc, sessionId, adminId, out var message))
                {
                    LogLogic.LogInfo(LogLogic.Component.YukiService, "Declaratie " + invoice.Number + " verstuurd naar YUKI.");
                }
                else
                {
                    // The raw service message is kept for LastYukiErrorMessage before message is
                    // extended with the translated prefix for the log.
                    errorMessage = message;
                    message = T("Kan declaratie {0} niet uploaden naar YUKI.", invoice.Number) + Environment.NewLine + message;
                    LogLogic.LogError(LogLogic.Component.YukiService, message);
                    saveInvoice = true;
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                // The log entry adds the session and administration IDs; they are still empty if
                // the exception came before they were assigned.
                LogLogic.LogError(LogLogic.Component.YukiService, string.Join(Environment.NewLine
                                                                             , "Kan declaratie " + invoice.Number  + " niet uploaden naar YUKI."
                                                                             , "Foutmelding: " + ex.Message
                                                                             , "Sessie ID: " + sessionId
                                                                             , "Administratie ID: " + adminId));
                saveInvoice = true;
            }
            if (saveInvoice)
            {
                invoice.LastYukiErrorMessage = errorMessage;
                invoice.Save();
                MessageBox.Show(T("Kan declaratie {0} niet uploaden naar YUKI.", invoice.Number) + Environment.NewLine + T("Zie het logboek in het instellingenscherm voor meer details."), T("Kan declaratie niet uploaden naar YUKI."), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public override void DownloadPayments()
        {
            // The start date is read before the settings check; when DateTools.ValidDate rejects
            // it, neither list is filtered by date.
            DateTime startDate = GetStartDateOfSynchronization();
            if (!ValidSettings())
            {
                LogLogic.LogError(LogLogic.Component.YukiService, "Kan geen betalingen ophalen. Administratie-ID of toegangssleutel is leeg.");
                return;
            }
            YukiAccountingSoapClient accountingClient = new YukiAccountingSoapClient();
            string sessionId = GetSessionId(accountingClient);
            if(string.IsNullOrEmpty(sessionId))
            {
                LogLogic.LogError(LogLogic.Component.YukiService, "Kan geen betalingen ophalen. Sessie-ID is leeg.");
                return;
            }
            string adminId = GetAdminId();
            List<YukiInvoice> yukiInvoices;
            List<IxmemexInvoice> ixmemexInvoices;
            try
            {
                // Fetches remote open debtor items in ascending date order; any failure here,
                // including a missing element while parsing items, logs and ends the run before
                // any local payment changes.
                XmlNode xmlInvoices = accountingClient.OutstandingDebtorItems(sessionId, adminId, false, OutstandingItemsSortOrder.DateAsc);
                yukiInvoices = XmlAnswerToYukiInvoiceList(xmlInvoices);
                if (DateTools.ValidDate(startDate))
                {
                    // Remote items dated before the start date are dropped, so they take part in
                    // none of the scenarios.
                    yukiInvoices.RemoveAll(invoice => invoice.Date < startDate);
                }
            }
            catch (Exception ex)
            {
                LogLogic.LogError(LogLogic.Component.YukiService, "Kan openstaande postenlijst niet inlezen'." + Environment.NewLine + ex.Message);
                return;
            }
            
            ixmemexInvoices = GetOpenIxmemexInvoices();
            if (DateTools.ValidDate(startDate))
            {
                ixmemexInvoices.RemoveAll(invoice => invoice.InvoiceDate < startDate);
            }
            if (ixmemexInvoices.Any())
            {
                // Remote transaction numbers are requested from the earliest remaining local
                // invoice date onward, and local invoices whose number is not among them are
                // dropped, so an invoice that never reached the service is not treated as paid in
                // scenario 1. A null result means the lookup failed and stops the run.
                List<string> invoiceNumbersInYuki = GetInvoiceNumbersInYuki(ixmemexInvoices.Select(invoice => invoice.InvoiceDate).Min());
                if (invoiceNumbersInYuki == null) return;
                ixmemexInvoices.RemoveAll(invoice => !invoiceNumbersInYuki.Contains(invoice.InvoiceNumber));
            }
            
            MatchOpenInvoices(ixmemexInvoices, yukiInvoices);
        }

        private void MatchOpenInvoices(List<IxmemexInvoice> ixmemexInvoices, List<YukiInvoice> yukiInvoices)
        {

            // The three calls cover local-only, remote-only and shared invoice numbers; none of
            // them modifies the input lists, so each builds its dictionaries from the same data.
            Scenario1_InvoicesOnIxmemexList_NotOnYukiList(ixmemexInvoices, yukiInvoices);
            Scenario2_InvoicesOnYukiList_NotOnIxmemexList(ixmemexInvoices, yukiInvoices);
            Scenario3_InvoicesOnIxmemexList_AndOnYukiList(ixmemexInvoices, yukiInvoices);
        }

        /// <summary>
        /// Scenario 1: a number open locally but absent from the remote outstanding list is taken
        /// as paid remotely, so the local invoice gets a payment for its full amount due; numbers
        /// occurring more than once locally are skipped because ToDictionary drops them.
        /// </summary>
        private void Scenario1_InvoicesOnIxmemexList_NotOnYukiList(List<IxmemexInvoice> ixmemexInvoices, List<YukiInvoice> yukiInvoices)
        {
            // SCENARIO 1 - Facturen die WEL in Ixmemex staat, maar NIET in Yuki

            ICollection<string> setDifference =
                    CollectionTools<string>.SetDifference(
                                                          ixmemexInvoices.Select(invoice => invoice.InvoiceNumber).ToList()
                                                        , yukiInvoices.Select(invoice => invoice.InvoiceNumber).ToList());
            Dictionary<string, IxmemexInvoice> ixmemexInvoicesWithNumber = ToDictionary(ixmemexInvoices);

            foreach (string invoiceNumber in setDifference)
            {
                if (ixmemexInvoicesWithNumber.TryGetValue(invoiceNumber, out var invoice))
                {
                    MarkInvoiceInIxmemexAsPaid(invoice);
                }
            }
        }

        /// <summary>
        /// Scenario 2: a number outstanding remotely but not among the local open invoices is
        /// settled locally, so its payments are rebuilt by SetInvoiceInIxmemexOpen; duplicated
        /// remote numbers are skipped by ToDictionary.
        /// </summary>
        private void Scenario2_InvoicesOnYukiList_NotOnIxmemexList(List<IxmemexInvoice> ixmemexInvoices,
                                                                List<YukiInvoice> yukiInvoices)
        {
            // SCENARIO 2 - Facturen die WEL in Yuki staat, maar NIET in Ixmemex

            ICollection<string> setDifference =
                    CollectionTools<string>.SetDifference(
                                                          yukiInvoices.Select(invoice => invoice.InvoiceNumber).ToList()
                                                        , ixmemexInvoices.Select(invoice => invoice.InvoiceNumber).ToList());
            Dictionary<string,YukiInvoice> yukiInvoicesWithNumber = ToDictionary(yukiInvoices);

            foreach (string invoiceNumber in setDifference)
            {
                if (yukiInvoicesWithNumber.TryGetValue(invoiceNumber, out var invoice))
                {
                    SetInvoiceInIxmemexOpen(invoice);
                }
            }

        }

        /// <summary>
        /// Scenario 3: numbers on both lists are compared with a tolerance of 0.04, and each pair
        /// falls into exactly one branch: a difference under 0.04 means in step, remote open under
        /// 0.04 means paid, remote lower means partly paid, remote higher means reopen.
        /// </summary>
        private void Scenario3_InvoicesOnIxmemexList_AndOnYukiList(List<IxmemexInvoice> ixmemexInvoices, List<YukiInvoice> yukiInvoices)
        {
            // SCENARIO 3 - Facturen staan op beide lijsten

            List<string> intersectInvoiceNumbers =
                    ixmemexInvoices.Select(invoice => invoice.InvoiceNumber).Intersect(yukiInvoices.Select(invoice => invoice.InvoiceNumber)).ToList();
            var ixmemexInvoicesWithNumber = ToDictionary(ixmemexInvoices);
            var yukiInvoicesWithNumber = ToDictionary(yukiInvoices);

            foreach (string invoiceNumber in intersectInvoiceNumbers)
            {
                // Both lookups must succeed; a number duplicated on either list is absent from its
                // dictionary and left untouched.
                if (ixmemexInvoicesWithNumber.TryGetValue(invoiceNumber, out var ixmemexInvoice) && yukiInvoicesWithNumber.TryGetValue(invoiceNumber, out var yukiInvoice))
                {
                    // Bij
                    if (Math.Abs(ixmemexInvoice.AmountDue - yukiInvoice.OpenAmount) < 0.04m)
                    {
                        // Example: local 100.00 due and remote 100.02 open differ by 0.02, so only
                        // an informational line is logged.
                        LogLogic.LogInfo(LogLogic.Component.YukiService, "Factuur " + ixmemexInvoice.InvoiceNumber + " is bij. Staat in Ixmemex en Yuki beide " + NorlaniaToStringConverter.MoneyToPrintableString(ixmemexInvoice.AmountDue) + " open.");
                    }
                    // scenario 3.1 - Betaald op Yuki, niet op Ixmemex
                    else if (yukiInvoice.OpenAmount < 0.04m)
                    {
                        // Example: local 25.00 due, remote 0.02 open; the difference is 24.98, and
                        // as the remote amount is under 0.04 a payment of 25.00 is added.
                        MarkInvoiceInIxmemexAsPaid(ixmemexInvoice);
                    } 
                    // scenario 3.2 - Restant bij Yuki
                    else if (yukiInvoice.OpenAmount < ixmemexInvoice.AmountDue)
                    {
                        // Example: local 100.00 due and remote 60.00 open give a delta of 40.00,
                        // recorded as one new payment.
                        decimal delta = ixmemexInvoice.AmountDue - yukiInvoice.OpenAmount;
                        AddPaymentToIxmemexInvoice(ixmemexInvoice.InvoiceId, ixmemexInvoice.InvoiceNumber, delta);
                    }
                    // scenario 3.3 - Extra bedrag geboekt op Ixmemex
                    else if (ixmemexInvoice.AmountDue < yukiInvoice.OpenAmount)
                    {
                        // Example: local 100.00 due, remote 120.00 open; the local side shows too
                        // little outstanding, so its payments are rebuilt from the remote figure.
                        SetInvoiceInIxmemexOpen(yukiInvoice);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a number-to-invoice map that leaves out every number occurring more than once,
        /// since such a number cannot be paired with one invoice. Example: A, B, A, A adds A,
        /// removes it at the second A and blocks it at the third through processedInvoiceNumbers,
        /// leaving only B. Despite the parameter name it serves local and remote lists alike.
        /// </summary>
        private Dictionary<string, InvoiceWithNumber> ToDictionary<InvoiceWithNumber>(List<InvoiceWithNumber> yukiInvoices) where InvoiceWithNumber : IHasInvoiceNumber
        {
            Dictionary<string, InvoiceWithNumber> uncheckedResult = new Dictionary<string, InvoiceWithNumber>();
            List<string> processedInvoiceNumbers = new List<string>();
            foreach (InvoiceWithNumber invoice in yukiInvoices)
            {
                string number = invoice.InvoiceNumber;
                if (!processedInvoiceNumbers.Contains(number))
                {
                    if (uncheckedResult.ContainsKey(number))
                    {
                        processedInvoiceNumbers.Add(number);
                        uncheckedResult.Remove(number);
                    }
                    else
                    {
                        uncheckedResult.Add(number, invoice);
                    }
                }
            }

            return uncheckedResult;
        }

        private void MarkInvoiceInIxmemexAsPaid(IxmemexInvoice invoice)
        {
            // An amount due of exactly zero already counts as paid, so only a log line is written
            // and no zero payment is created.
            if (invoice.AmountDue == 0)
            {
                LogLogic.LogInfo(LogLogic.Component.YukiService, "Factuur " + invoice.InvoiceNumber + " is bij. Staat in Ixmemex en Yuki op voldaan.");
            }
            else AddPaymentToIxmemexInvoice(invoice.InvoiceId, invoice.InvoiceNumber, invoice.AmountDue);
        }

        private void AddPaymentToIxmemexInvoice(Guid invoiceId, string invoiceNumber, decimal amountPaid)
        {
            // Each synchronized payment is dated yesterday, hidden from the invoice and stamped
            // with the current time in its memo, and is saved immediately.
            Payment payment = new Payment
            { InvoiceId = invoiceId
            , Date = DateTools.Yesterday
            , Amount = amountPaid
            , IsVisibleOnInvoice = false
            , Memo = T("Ingelezen uit Yuki op {0}.", DateTime.Now)
            , Type = PaymentType.SynchronizedPayment };
            payment.Save();
            LogLogic.LogInfo(LogLogic.Component.YukiService, T("Factuur {0} bijgewerkt. Nieuwe betaling van {1} toegevoegd.", invoiceNumber, NorlaniaToStringConverter.MoneyToPrintableString(payment.Amount)));
        }

        /// <summary>
        /// Rebuilds the payments of a local final invoice so its outstanding amount follows the
        /// remote open amount; a remote amount matching neither branch leaves the invoice
        /// unchanged.
        /// </summary>
        private void SetInvoiceInIxmemexOpen(YukiInvoice yukiInvoice)
        {
            // With no local invoice of the same number and date nothing can be adjusted; the
            // lookup has already logged a warning.
            FinalInvoice invoice = GetFinalInvoiceForYukiInvoice(yukiInvoice);
            if (invoice == null)
            {
                return;
            }

            // Branch one: the remote open amount is within 0.04 of the invoice total, so every
            // local payment is removed.
            if (Math.Abs(invoice.TotalAmount - yukiInvoice.OpenAmount) < 0.04m)
            {
                // RemoveAllPayments returns the sum it removed; AmountToPay plus that sum is
                // compared with the remote open amount, and a gap above 0.04 is only logged, not
                // corrected.
                decimal totalPaymentsAmount = RemoveAllPayments(invoice);
                if (Math.Abs((invoice.AmountToPay + totalPaymentsAmount) -
                             yukiInvoice.OpenAmount) > 0.04m)
                {
                    LogLogic.LogWarning(LogLogic.Component.YukiService
                                      , T("Factuur {0}. Openstaand bedrag komt niet overeen.", invoice.Number) + Environment.NewLine + T("In Ixmemex: {0}", NorlaniaToStringConverter.MoneyToPrintableString(invoice.AmountToPay + totalPaymentsAmount)) + Environment.NewLine + T("In Yuki: {0}", NorlaniaToStringConverter.MoneyToPrintableString(yukiInvoice.OpenAmount)));
                }
            }
            else if (yukiInvoice.OpenAmount > invoice.AmountToPay)
            {
                // Branch two: more is open remotely than locally. delta uses AmountToPay before
                // the payments are removed on the next line. Example: AmountToPay 30, payments 70,
                // remote open 50 give delta 20; the 70 are removed and one payment of 50 is added
                // back.
                decimal delta = yukiInvoice.OpenAmount - invoice.AmountToPay;
                decimal totalPayments = RemoveAllPayments(invoice);
                // When delta exceeds all removed payments no amount can be re-added; the payments
                // stay removed and a warning is logged.
                if (delta > totalPayments)
                {
                    LogLogic.LogWarning(LogLogic.Component.YukiService, T("Factuur {0}. Openstaand bedrag komt niet overeen.", invoice.Number)
                                        + Environment.NewLine + T("In Ixmemex: {0}", NorlaniaToStringConverter.MoneyToPrintableString(invoice.AmountToPay + totalPayments)) + Environment.NewLine + T("In Yuki: {0}", NorlaniaToStringConverter.MoneyToPrintableString(yukiInvoice.OpenAmount)));
                }
                else
                {
                    // The single replacement payment equals the removed payments less delta,
                    // leaving delta more outstanding than before.
                    AddPaymentToIxmemexInvoice(invoice.Id, invoice.Number, totalPayments - delta);
                }
            }
        }

        private FinalInvoice GetFinalInvoiceForYukiInvoice(YukiInvoice yukiInvoice)
        {
            InvoiceFilter filter = new InvoiceFilter
            {
                Number = yukiInvoice.InvoiceNumber
              , FromDate = yukiInvoice.Date
              , ToDate = yukiInvoice.Date
              , IsConcept = false
            };

            FinalInvoiceList invoices = new FinalInvoiceList();
            invoices.ReadList(filter);
            // Returns the first invoice ReadList yields; with several matches the choice follows
            // that list's order.
            foreach (FinalInvoice invoice in invoices)
            {
                return invoice;
            }

            LogLogic.LogWarning(LogLogic.Component.YukiService, $"Factuur {yukiInvoice.InvoiceNumber} d.d. {yukiInvoice.Date} niet gevonden in Ixmemex.");
            return null;
        }

        /// <summary>
        /// All three client wrappers implement IYukiAuthenticate, so one method serves them; a new
        /// session is requested on every call.
        /// </summary>
        private string GetSessionId(IYukiAuthenticate soapClient)
        {
            string accessKey = GetAccessKey();
            return soapClient.Authenticate(accessKey);
        }

        private bool UploadInvoiceIntoYukiApi(XmlDocument doc, string sessionId, string adminId, out string message)
        {
            // The session ID comes from the caller, which in UploadMissingInvoices obtained it
            // through the accounting client.
            YukiSalesSoapClient salesClient = new YukiSalesSoapClient();

            // Re-parsing through XDocument and loading the root's string form drops the XML
            // declaration of the exported document before it is sent.
            XmlDocument originalDoc = new XmlDocument();
            // remove xml version tag
            originalDoc.LoadXml($"{XDocument.Parse(doc.InnerXml).Root}");

            XmlNode result = salesClient.ProcessSalesInvoices(sessionId, adminId, originalDoc);
            // TotalFailed is parsed as an integer, and a missing element throws to the caller's
            // catch; as each document holds one invoice, the first Invoice element's Message is
            // the reason reported.
            if (int.Parse(result["TotalFailed"].InnerText) > 0)
            {
                message = string.Join(Environment.NewLine
                                      , "Declaratie niet geaccepteerd door YUKI."
                                      , "Foutmelding: " + result["Invoice"]["Message"].InnerText
                                      , "Sessie ID: " + sessionId
                                      , "Administratie ID: " + adminId);
                return false;
            }

            message = "";
            return true;
        }

        public void UploadMissingInvoices(DateTime since)
        {
            Dictionary<Guid, string> invoices = new Dictionary<Guid, string>();

            using (IDbSelectCommand cmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                cmd.TableName = "Invoices";
                cmd.AddField("InvoicesGUID");
                cmd.AddField("InvoicesNumber");
                // The start date is inclusive, and concept and deleted invoices are excluded.
                cmd.Where.AddWhere("InvoicesDate>=" + DataCommandFactory.Instance.ConvertToSqlValue(since, true));
                cmd.Where.AddWhere("InvoicesIsConcept", false);
                cmd.Where.AddWhere("InvoicesIsDeleted", false);
                this.SetWhereInvoiceBelongsToLegalEntity(cmd);
                cmd.Execute();
                while (cmd.Read())
                {
                    invoices.Add(cmd.GetGuid("InvoicesGUID"), cmd.GetString("InvoicesNumber"));
                }
            }

            if (invoices.Count == 0)
            {
                MessageBox.Show("Geen declaraties gevonden vanaf " + since.ToLongDutchDate() + ".");
                return;
            }

            YukiAccountingSoapClient accountingClient = new YukiAccountingSoapClient();
            string sessionId = GetSessionId(accountingClient);
            string adminId = GetAdminId();

            // Remote numbers run from the same start date to tomorrow; null signals a failed
            // lookup and ends the run with a dialog instead of treating every invoice as missing.
            List<string> invoiceNumbersInYuki = GetInvoiceNumbersInYuki(since);
            if (invoiceNumbersInYuki == null)
            {
                MessageBox.Show(T("Kan lijst van factuurnummers niet inlezen uit Yuki.") + Environment.NewLine + T("Zie het logboek in het instellingenscherm voor meer details."));
                return;
            }

            // An invoice is uploaded only when its number matches no remote transaction reference
            // exactly.
            List<Guid> invoicesToUpload =
                    invoices.Where(item => !invoiceNumbersInYuki.Contains(item.Value)).Select(item => item.Key).
                             ToList();

            if (invoicesToUpload.Count == 0)
            {
                MessageBox.Show(T("Alle declaraties zijn ook in Yuki gevonden. Er is niets bij te werken."));
                return;
            }

            if (MessageBox.Show(
                    T(
                      "In totaal {0} declaratie(s) gevonden vanaf {1} die niet in Yuki staan.", invoicesToUpload.Count, since.ToLongDutchDate()) + Environment.NewLine + T(
                                                                                                                                                                               "Wilt u deze declaraties opnieuw uploaden naar Yuki?"), T(
                                                                                                                                                                                                                                                        "Declaraties uploaden naar Yuki?"), MessageBoxButtons.YesNo) ==
                DialogResult.No) return;

            ExportInvoicesToYuki exporter = new ExportInvoicesToYuki();
            List<Tuple<string, string>> errors = new List<Tuple<string, string>>();
            foreach (Guid invoiceId in invoicesToUpload)
            {
                var invoiceNumber = invoices[invoiceId];
                // Each invoice has its own try block, so an exception or rejection is collected
                // with the invoice number and the loop goes on with the next one.
                try
                {
                    FinalInvoice invoice = new FinalInvoice(invoiceId);
                    XmlDocument doc = exporter.PrepareXmlDocument(new List<FinalInvoice> { invoice });
                    if (UploadInvoiceIntoYukiApi(doc, sessionId, adminId, out var message))
                    {
                        LogLogic.LogInfo(LogLogic.Component.YukiService, "Declaratie " + invoice.Number + " verstuurd naar YUKI.");
                    }
                    else
                    {
                        errors.Add(new Tuple<string, string>(invoiceNumber, message));
                    }
                }
                catch (Exception ex)
                {
                    errors.Add(new Tuple<string, string>(invoiceNumber, ex.Message));
                }
            }
            string eindmelding;
            if (errors.Count > 0)
            {
                eindmelding = T("Kon {0} van de {1} declaraties niet uploaden. Controleer onderstaande foutmeldingen:", errors.Count, invoicesToUpload.Count);
                foreach (Tuple<string,string> result in errors)
                {
                    eindmelding += Environment.NewLine;
                    eindmelding += T("Declaratie {0}. {1}", result.Item1, result.Item2);
                }
            }
            else eindmelding = T("Alle {0} declaraties zijn geupload naar Yuki.", invoicesToUpload.Count);
            MessageBox.Show(eindmelding);
        }
        
        private List<YukiInvoice> XmlAnswerToYukiInvoiceList(XmlNode  outstandingDebtorItems)
        {
            var invoices = new List<YukiInvoice>();
            // Only direct Item children of the response node are read, each becoming one
            // YukiInvoice in document order.
            foreach (XmlNode node in outstandingDebtorItems.SelectNodes("Item"))
            {
                invoices.Add(XmlItemToYukiInvoice(node));
            }

            return invoices;
        }
            
        private YukiInvoice XmlItemToYukiInvoice(XmlNode item)
        {
            // Amounts are parsed with the invariant culture, so 1234.56 reads correctly whatever
            // the machine's regional settings; a missing element throws a NullReferenceException,
            // which DownloadPayments catches.
            return new YukiInvoice
            { Date = item["Date"].InnerText.FromIso8601()
            , OpenAmount = decimal.Parse(item["OpenAmount"].InnerText, CultureInfo.InvariantCulture)
            , OriginalAmount = decimal.Parse(item["OriginalAmount"].InnerText, CultureInfo.InvariantCulture)
            , InvoiceNumber = item["Reference"].InnerText 
            , ContactCode = item["ContactCode"].InnerText};
        }

        public List<string> GetInvoiceNumbersInYuki(Period period)
        {
            return GetInvoiceNumbersInYuki(period.StartDate, period.EndDate);
        }
        
        public List<string> GetInvoiceNumbersInYuki(DateTime start)
        {
            // The end is tomorrow so that transactions dated today still fall inside the requested
            // range.
            return GetInvoiceNumbersInYuki(start, DateTime.Today.AddDays(1));
        }

        /// <summary>
        /// Collects document references from the remote transaction details in the range; any
        /// failure logs and returns null, which callers must tell apart from an empty list meaning
        /// no transactions.
        /// </summary>
        public List<string> GetInvoiceNumbersInYuki(DateTime start, DateTime end)
        {
            List<string> invoiceNumbers = new List<string>();
            try
            {
                YukiAccountingInfoSoapClient accountInfoClient = new YukiAccountingInfoSoapClient();
                string sessionId = GetSessionId(accountInfoClient);
                string adminId = GetAdminId();
                // Each debtor book is queried separately and its references appended, so a number
                // booked in several books appears several times; callers only test membership.
                foreach (string debtorBookNumber in GetDebtorBooks())
                {
                    TransactionInfo[] transactions = accountInfoClient.GetTransactionDetails(sessionId, adminId, debtorBookNumber, start, end, 0);
                    invoiceNumbers.AddRange(transactions.Select(transaction => transaction.documentReference));
                }
            }
            catch (Exception ex)
            {
                LogLogic.LogError(LogLogic.Component.YukiService, "Kan lijst van factuurnummers niet inlezen." + Environment.NewLine + ex.Message);
                return null;
            }
            return invoiceNumbers;
        }

        private IEnumerable<string> GetDebtorBooks()
        {
            // Supplies the debtor book numbers, as strings, that GetInvoiceNumbersInYuki queries
            // one by one.
            return AccountingBookTools.Instance.GetAllBookNumbersAsString(AccountingBook.Debtors);
        }
    }
}
