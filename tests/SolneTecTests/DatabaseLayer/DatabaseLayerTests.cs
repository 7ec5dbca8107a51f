/*
 * Runs on one MariaDB database shared by the whole class through the SolneTecDatabase fixture, so
 * each test first makes rows of its own (cases, activities, clients, invoices) and then narrows
 * every read to those rows by id, case, client or invoice. The two helpers at the top and
 * NewClient at the bottom create and write such rows through the Crud singletons. Each test then
 * builds a filter, reader call or reset method and asserts which of its own rows come back.
 * Together the tests check inclusive date ranges, that deletion only marks rows, billing-method
 * and role selection, filter Reset, and the status and reminder resets.
 */
using BusinessLayerTests;
using System;
using System.Linq;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataQueryReaders;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.DatabaseLayer.ValueTypes;
using Xunit;

namespace SolneTecTests.DatabaseLayer
{
    /// <summary>
    /// The rules the filters, Crud classes and readers rest on, against MariaDB.
    /// </summary>
    public class DatabaseLayerTests : IClassFixture<SolneTecDatabase>
    {
        /// <summary>
        /// The shared fixture, kept for the raw SQL checks that look past the Crud classes.
        /// </summary>
        private readonly SolneTecDatabase _db;

        /// <summary>
        /// xUnit builds a new instance of the class for each test, so Connect runs before every
        /// test on the one shared fixture.
        /// </summary>
        public DatabaseLayerTests(SolneTecDatabase db)
        {
            _db = db;
            _db.Connect();
        }

        /// <summary>
        /// Writes a case of the given type and returns it with its record id set, for tests that
        /// need a parent case.
        /// </summary>
        private static CaseData NewCase(CaseType type)
        {
            CaseData caseData = CaseCrud.Instance.Create();
            // The first 10 hex characters of a new Guid give each case a number unlikely to clash
            // with rows left by earlier tests in the shared database.
            caseData.Number.Value = Guid.NewGuid().ToString("N").Substring(0, 10);
            caseData.Name.Value = "zaak";
            caseData.Type.Value = type;
            CaseCrud.Instance.Write(caseData);
            return caseData;
        }

        /// <summary>
        /// Writes a 30-minute activity on the given case and day; the description carries the day
        /// so rows can be told apart by eye.
        /// </summary>
        private static ActivityData NewActivity(Guid caseId, DateTime date)
        {
            ActivityData activity = ActivityCrud.Instance.Create();
            activity.CaseId.Value = caseId;
            activity.Date.Value = date;
            activity.Description.Value = "werk " + date.ToString("d-M");
            activity.Duration.Value = 30;
            ActivityCrud.Instance.Write(activity);
            return activity;
        }

        [Fact]
        public void ActivityFilter_date_range_holds_both_end_days()
        {
            // Four activities are written: the day before the range, its first day, its last day
            // and the day after, so both bounds are tested from each side.
            Guid caseId = NewCase(CaseType.Default).RecordInformation.Id;
            NewActivity(caseId, new DateTime(2024, 4, 30));
            NewActivity(caseId, new DateTime(2024, 5, 1));
            NewActivity(caseId, new DateTime(2024, 5, 31));
            NewActivity(caseId, new DateTime(2024, 6, 1));

            var filter = new ActivityFilter { CaseId = caseId, FromDate = new DateTime(2024, 5, 1), ToDate = new DateTime(2024, 5, 31) };
            // Dates are sorted before comparing because ReadList's order is not relied on.
            var dates = ActivityCrud.Instance.ReadList(filter).Select(a => a.Date.Value).OrderBy(d => d).ToList();

            // Exactly the two end days must come back, which shows FromDate and ToDate both
            // include their own day and exclude the days beside them.
            Assert.Equal(new[] { new DateTime(2024, 5, 1), new DateTime(2024, 5, 31) }, dates);
        }

        [Fact]
        public void FixedTurnoverFilter_and_InvoicedActivityFilter_invoice_date_range_holds_both_end_days()
        {
            // For each of the four days this writes an invoice, a fixed turnover and an invoiced
            // activity on that invoice, and keeps the invoice id and the invoiced-activity id as a
            // pair.
            var invoices = new[] { new DateTime(2024, 4, 30), new DateTime(2024, 5, 1), new DateTime(2024, 5, 31), new DateTime(2024, 6, 1) }.Select(date =>
            {
                InvoiceData invoice = InvoiceCrud.Instance.Create();
                invoice.Date.Value = date;
                InvoiceCrud.Instance.Write(invoice);
                FixedTurnoverData fee = FixedTurnoverCrud.Instance.Create();
                fee.InvoiceId.Value = invoice.RecordInformation.Id;
                FixedTurnoverCrud.Instance.Write(fee);
                InvoicedActivityData hour = InvoicedActivityCrud.Instance.Create();
                hour.InvoiceId.Value = invoice.RecordInformation.Id;
                InvoicedActivityCrud.Instance.Write(hour);
                return (invoice: invoice.RecordInformation.Id, hour: hour.RecordInformation.Id);
            }).ToList();
            DateTime from = new DateTime(2024, 5, 1), to = new DateTime(2024, 5, 31);

            // Both filters are limited to this test's own ids, so invoices from other tests in the
            // shared database cannot match the date range.
            var feeFilter = new FixedTurnoverFilter { InvoiceIds = invoices.Select(i => i.invoice), InvoicedFromDate = from, InvoicedToDate = to };
            var hourFilter = new InvoicedActivityFilter { Ids = invoices.Select(i => i.hour), InvoicedFromDate = from, InvoicedToDate = to };

            // The invoices of the two end days (indexes 1 and 2) are the ones expected from both
            // readers.
            var expected = new[] { invoices[1].invoice, invoices[2].invoice }.OrderBy(id => id);
            Assert.Equal(expected, FixedTurnoverCrud.Instance.ReadList(feeFilter).Select(f => f.InvoiceId.Value).OrderBy(id => id));
            Assert.Equal(expected, InvoicedActivityCrud.Instance.ReadList(hourFilter).Select(h => h.InvoiceId.Value).OrderBy(id => id));
        }

        [Fact]
        public void ReminderFilter_PaymentFilter_and_InvoicedActivityFilter_date_ranges_hold_both_end_days()
        {
            // A fresh client keeps this test's reminders apart from every other reminder in the
            // database.
            Guid clientId = NewClient(sendPdf: false, econnect: false);
            // A new Guid that only serves as a key grouping this test's payments, so the
            // PaymentFilter sees just them.
            Guid invoiceId = Guid.NewGuid();
            var hours = new System.Collections.Generic.List<Guid>();
            // Each day gets one reminder, one payment and one invoiced activity, so three filters
            // can be checked against the same four days.
            foreach (DateTime date in new[] { new DateTime(2024, 4, 30), new DateTime(2024, 5, 1), new DateTime(2024, 5, 31), new DateTime(2024, 6, 1) })
            {
                ReminderData reminder = ReminderCrud.Instance.Create();
                reminder.ClientId.Value = clientId;
                reminder.Date.Value = date;
                ReminderCrud.Instance.Write(reminder);
                PaymentData payment = PaymentCrud.Instance.Create();
                payment.InvoiceId.Value = invoiceId;
                payment.Date.Value = date;
                PaymentCrud.Instance.Write(payment);
                InvoicedActivityData hour = InvoicedActivityCrud.Instance.Create();
                hour.Date.Value = date;
                InvoicedActivityCrud.Instance.Write(hour);
                hours.Add(hour.RecordInformation.Id);
            }
            DateTime from = new DateTime(2024, 5, 1), to = new DateTime(2024, 5, 31);
            // Only the range's own first and last day may come back; the days before and after
            // must be left out.
            var expected = new[] { from, to };

            var filter = new ReminderFilter { ClientId = clientId, FromDate = from, ToDate = to };
            Assert.Equal(expected, ReminderCrud.Instance.ReadList(filter).Select(r => r.Date.Value).OrderBy(d => d));
            var paymentFilter = new PaymentFilter { InvoiceId = invoiceId, FromDate = from, ToDate = to };
            Assert.Equal(expected, PaymentCrud.Instance.ReadList(paymentFilter).Select(p => p.Date.Value).OrderBy(d => d));
            // Here InvoicedActivityFilter is tested on FromDate and ToDate, the activity's own
            // date, not on the invoice date used in the test above.
            var hourFilter = new InvoicedActivityFilter { Ids = hours, FromDate = from, ToDate = to };
            Assert.Equal(expected, InvoicedActivityCrud.Instance.ReadList(hourFilter).Select(h => h.Date.Value).OrderBy(d => d));
        }

        [Fact]
        public void Delete_keeps_the_row_marked_deleted_and_lists_leave_it_out()
        {
            Guid caseId = NewCase(CaseType.Default).RecordInformation.Id;
            ActivityData kept = NewActivity(caseId, new DateTime(2024, 3, 1));
            ActivityData deleted = NewActivity(caseId, new DateTime(2024, 3, 2));

            // Delete is expected to mark the row and keep it, not remove it.
            ActivityCrud.Instance.Delete(deleted.RecordInformation.Id);

            // The list for the case must hold only the activity that was kept.
            var ids = ActivityCrud.Instance.ReadList(new ActivityFilter { CaseId = caseId }).Select(a => a.RecordInformation.Id);
            Assert.Equal(new[] { kept.RecordInformation.Id }, ids);
            // The raw query reads the table directly, past the Crud, and finds the deleted row
            // still there with ActivitiesIsDeleted set to 1.
            Assert.Equal(1L, Convert.ToInt64(_db.Raw("SELECT ActivitiesIsDeleted FROM " + _db.Name + ".Activities WHERE ActivitiesGUID=@p0", deleted.RecordInformation.Id.ToString())));
        }

        [Fact]
        public void ActivityWithCaseReader_gives_each_activity_its_case()
        {
            CaseData caseData = NewCase(CaseType.Default);
            NewActivity(caseData.RecordInformation.Id, new DateTime(2024, 2, 1));

            // The reader joins each activity to its case, so the case number can be read from the
            // result without a second query.
            var activities = ActivityWithCaseReader.ReadQuery(new ActivityFilter { CaseId = caseData.RecordInformation.Id });

            Assert.Equal(caseData.Number.Value, Assert.Single(activities).Case.Number);
        }

        [Fact]
        public void NonBilledActivitiesByClientAndCase_reads_the_client_share_without_the_case_index()
        {
            Guid caseId = NewCase(CaseType.Default).RecordInformation.Id;
            Guid clientId = NewClient(sendPdf: false, econnect: false);
            ActivityData activity = NewActivity(caseId, new DateTime(2024, 6, 3));
            // The share links the activity to the client at Percentage 1m, which is what lets the
            // reader find the activity through the client.
            ActivityClientRelationship share = ActivityClientRelationshipCrud.Instance.Create();
            share.ActivityId.Value = activity.RecordInformation.Id;
            share.ClientId.Value = clientId;
            share.Percentage.Value = 1m;
            ActivityClientRelationshipCrud.Instance.Write(share);

            // The cut-off day lies after the activity's date, so the one unbilled activity falls
            // inside it and must be the single row returned.
            var rows = ActivityClientAndRelationshipReader.Instance.GetNonBilledActivitiesByClientAndCaseId(clientId, caseId, new DateTime(2024, 6, 30));

            Assert.Equal(activity.RecordInformation.Id, Assert.Single(rows).Data.RecordInformation.Id);
        }

        [Fact]
        public void RoleFilter_customized_roles_are_those_from_number_100()
        {
            // 99 and 100 lie on either side of the boundary the test name gives, so each role must
            // fall on its own side.
            foreach (int number in new[] { 99, 100 })
            {
                RoleData role = RoleCrud.Instance.Create();
                role.Number.Value = number;
                role.Name.Value = "rol " + number;
                RoleCrud.Instance.Write(role);
            }

            // Roles from other tests may be present, so the checks below use Contains and
            // DoesNotContain rather than comparing whole lists.
            var custom = RoleCrud.Instance.ReadList(new RoleFilter { IsCustomizedRole = Trivalent.True }).Select(r => r.Number.Value).ToList();
            var builtIn = RoleCrud.Instance.ReadList(new RoleFilter { IsCustomizedRole = Trivalent.False }).Select(r => r.Number.Value).ToList();

            Assert.Contains(100, custom);
            Assert.DoesNotContain(99, custom);
            Assert.Contains(99, builtIn);
            Assert.DoesNotContain(100, builtIn);
        }

        [Fact]
        public void ReportNumberOfDayAndCase_and_the_ActivityDate_filter_find_the_report_whose_period_holds_the_date()
        {
            Guid caseId = NewCase(CaseType.Insolvency).RecordInformation.Id;
            RecofaReportData report = RecofaReportCrud.Instance.Create();
            report.CaseId.Value = caseId;
            report.ReportNumber.Value = 3;
            report.BeginDate.Value = new DateTime(2024, 3, 1);
            report.EndDate.Value = new DateTime(2024, 3, 31);
            RecofaReportCrud.Instance.Write(report);

            // The date is the report's begin day, so its report number 3 comes back; a day with no
            // report period returns -1.
            Assert.Equal(3, RecofaReportCrud.Instance.ReportNumberOfDayAndCase(new DateTime(2024, 3, 1), caseId));
            Assert.Equal(-1, RecofaReportCrud.Instance.ReportNumberOfDayAndCase(new DateTime(2024, 4, 1), caseId));

            // Counts this case's reports whose period holds the given day; it is checked at the
            // begin day, a middle day, the end day and the day after.
            int Count(DateTime date) => RecofaReportCrud.Instance.ReadList(new RecofaReportFilter { CaseId = caseId, ActivityDate = date }).Count;
            Assert.Equal(1, Count(new DateTime(2024, 3, 1)));
            Assert.Equal(1, Count(new DateTime(2024, 3, 15)));
            Assert.Equal(1, Count(new DateTime(2024, 3, 31)));
            Assert.Equal(0, Count(new DateTime(2024, 4, 1)));

            RecofaReportCrud.Instance.Delete(report.RecordInformation.Id);
            // After Delete no report is found for the begin day any more, so the deleted report is
            // ignored.
            Assert.Equal(-1, RecofaReportCrud.Instance.ReportNumberOfDayAndCase(new DateTime(2024, 3, 1), caseId));
        }

        [Fact]
        public void ResetInsolvencyStatus_sets_the_status_of_activities_in_a_report()
        {
            Guid caseId = NewCase(CaseType.Insolvency).RecordInformation.Id;
            RecofaReportData report = RecofaReportCrud.Instance.Create();
            report.CaseId.Value = caseId;
            report.ReportNumber.Value = 1;
            report.BeginDate.Value = new DateTime(2024, 1, 1);
            report.EndDate.Value = new DateTime(2024, 1, 31);
            RecofaReportCrud.Instance.Write(report);
            // One activity falls inside the report period and one falls after it.
            ActivityData inReport = NewActivity(caseId, new DateTime(2024, 1, 15));
            ActivityData afterReport = NewActivity(caseId, new DateTime(2024, 2, 15));

            ActivityCrud.Instance.ResetInsolvencyStatus();

            // The test expects status 2 for the activity inside a report period and status 1 for
            // the one after it.
            Assert.Equal(2, (int)ActivityCrud.Instance.Read(inReport.RecordInformation.Id).InsolvencyStatus.Value);
            Assert.Equal(1, (int)ActivityCrud.Instance.Read(afterReport.RecordInformation.Id).InsolvencyStatus.Value);
        }

        [Fact]
        public void ClientFilter_BillingMethod_picks_clients_by_how_they_are_billed()
        {
            // This client has both SendPdfInvoice and UseEconnect set, yet the test expects it
            // only under Email, so the PDF flag decides first.
            Guid pdf = NewClient(sendPdf: true, econnect: true);
            Guid econnect = NewClient(sendPdf: false, econnect: true);
            Guid post = NewClient(sendPdf: false, econnect: false);
            var ours = new[] { pdf, econnect, post };

            // Limits the read to these three clients; Undefined puts no billing-method limit on it
            // and returns all three.
            Guid[] Read(BillingMethod method) => ClientCrud.Instance.ReadList(new ClientFilter { ClientIds = ours, BillingMethod = method })
                .Select(c => c.RecordInformation.Id).OrderBy(id => id).ToArray();

            Assert.Equal(new[] { pdf }, Read(BillingMethod.Email));
            Assert.Equal(new[] { econnect }, Read(BillingMethod.Econnect));
            Assert.Equal(new[] { post }, Read(BillingMethod.Post));
            Assert.Equal(ours.OrderBy(id => id).ToArray(), Read(BillingMethod.Undefined));
        }

        [Fact]
        public void CaseFilter_Reset_clears_the_client_list()
        {
            CaseData caseData = NewCase(CaseType.Default);
            CaseClientRelationship party = CaseClientRelationshipCrud.Instance.Create();
            party.CaseId.Value = caseData.RecordInformation.Id;
            party.ClientId.Value = NewClient(sendPdf: false, econnect: false);
            party.Percentage.Value = 1m;
            CaseClientRelationshipCrud.Instance.Write(party);
            CaseData other = NewCase(CaseType.Default);

            // The first read is limited by client, so only the case with the party comes back.
            var filter = new CaseFilter { ClientIds = new[] { party.ClientId.Value } };
            Assert.Equal(new[] { caseData.RecordInformation.Id }, CaseCrud.Instance.ReadList(filter).Select(c => c.RecordInformation.Id));

            // Reset must empty ClientIds; if it did not, the read by number would still require
            // the client, and the other case has no party, so it would not match.
            filter.Reset();
            filter.Number = other.Number.Value;
            Assert.Equal(new[] { other.RecordInformation.Id }, CaseCrud.Instance.ReadList(filter).Select(c => c.RecordInformation.Id));
        }

        [Fact]
        public void InvoiceFilter_Reset_clears_NeedsNewClosingSentence()
        {
            InvoiceData invoice = InvoiceCrud.Instance.Create();
            invoice.ClosingSentence.Value = "Met vriendelijke groet";
            InvoiceCrud.Instance.Write(invoice);

            // The invoice has a closing sentence, so leaving NeedsNewClosingSentence set after
            // Reset would be expected to drop it from the result.
            var filter = new InvoiceFilter { NeedsNewClosingSentence = true };
            filter.Reset();
            filter.InvoiceIds = new[] { invoice.RecordInformation.Id };

            Assert.Equal(new[] { invoice.RecordInformation.Id }, InvoiceCrud.Instance.ReadList(filter).Select(i => i.RecordInformation.Id));
        }

        [Fact]
        public void ResetPaymentsAndReminders_of_all_invoices_clears_the_reminder_of_an_invoice_whose_reminders_are_gone()
        {
            InvoiceData invoice = InvoiceCrud.Instance.Create();
            // The invoice is final and carries a last reminder date and type, but no reminder row
            // is written for it.
            invoice.IsConcept.Value = false;
            invoice.LastReminderDate.Value = new DateTime(2024, 6, 20);
            invoice.LastReminderType.Value = ReminderType.FirstReminder;
            InvoiceCrud.Instance.Write(invoice);

            // The reset runs over every invoice and must see that no reminders remain, so it sets
            // the last reminder type back to Undefined.
            InvoiceCrud.Instance.ResetPaymentsAndReminders();

            Assert.Equal(ReminderType.Undefined, InvoiceCrud.Instance.Read(invoice.RecordInformation.Id).LastReminderType.Value);
        }

        /// <summary>
        /// Writes a client with the two billing flags given and an 8-character number cut from a
        /// new Guid, and returns its id.
        /// </summary>
        private static Guid NewClient(bool sendPdf, bool econnect)
        {
            ClientData client = ClientCrud.Instance.Create();
            client.Number.Value = Guid.NewGuid().ToString("N").Substring(0, 8);
            client.Surname.Value = "Jansen";
            client.SendPdfInvoice.Value = sendPdf;
            client.UseEconnect.Value = econnect;
            ClientCrud.Instance.Write(client);
            return client.RecordInformation.Id;
        }
    }
}
