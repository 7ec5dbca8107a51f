/*
 * Runs the background workers and DTO readers against the shared test database and checks what
 * they leave in the stored rows. Entities are created through the business layer, often via
 * Billing.NewCase. Column reads single values back with raw SQL, so the tests see what a worker
 * wrote rather than what an entity load returns. Rows stay in place between tests, so each test
 * finds its own rows by id instead of assuming the tables are empty.
 */
using System;
using System.Linq;
using InvoicingTests;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.DTOs;
using SolneTec.BusinessLayer.DTOs.Readers;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.BusinessLayer.Workers;
using SolneTec.DatabaseLayer;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.Modules.Subscriptions;
using Xunit;

namespace WebModuleTests
{
    [Collection("services")]
    public class WorkerTests
    {
        private readonly Services _services;

        public WorkerTests(Services services)
        {
            services.Database.Connect();
            _services = services;
        }

        /// <summary>
        /// Column names carry their table as a prefix: for example, Column("Activities",
        /// "SubscriptionFactor", id) selects ActivitiesSubscriptionFactor where ActivitiesGUID
        /// equals the id as a string. The raw value is returned, and callers cast it.
        /// </summary>
        private object Column(string table, string column, Guid id) =>
            _services.Database.Raw($"SELECT {table}{column} FROM {_services.Database.Name}.{table} WHERE {table}GUID = @p0", id.ToString());

        private Guid NewActivity(Case @case, DateTime date, int minutes)
        {
            // The activity uses factor 1 and the case's employee; the Id is read after Save, which
            // is expected to assign it.
            var activity = new Activity { CaseId = @case.Id, EmployeeId = @case.EmployeeId, Date = date, Duration = minutes, Factor = 1, Description = "Abonnementswerk" };
            activity.Save();
            return activity.Id;
        }

        [Fact]
        public void Subscription_BundleMinutesAreUsedUpInDateOrderAndAgainEachPeriod()
        {
            // The bundle is 60 minutes per month at a rate of 100 an hour.
            var policy = new FeePolicy { Name = "Maandabonnement", Type = FeePolicyType.MonthlySubscription, BundleMinutes = 60, BillActivities = true };
            policy.AddHourRate(Guid.Empty, new DateTime(2000, 1, 1), 100m);
            policy.Save();
            Case @case = Billing.NewCase(new Client { CompanyName = "Abonnee BV" }, 100m);
            // These are the first day of this month and of the previous month.
            DateTime currentStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), previousStart = currentStart.AddMonths(-1);
            // The case is reloaded by id before it is changed; the subscription starts six months
            // back, so both months fall inside it.
            @case = new Case(@case.Id) { FeePolicyId = policy.Id, StartDateSubscription = currentStart.AddMonths(-6) };
            @case.Save();
            Guid first = NewActivity(@case, previousStart.AddDays(2), 30), second = NewActivity(@case, previousStart.AddDays(3), 45),
                third = NewActivity(@case, previousStart.AddDays(4), 20), current = NewActivity(@case, currentStart, 90);

            new SubscriptionsFactorResetter().CorrectActivityFactors();

            // Values are rounded to four places so that one third compares as 0.3333.
            decimal Factor(Guid id) => Math.Round((decimal)Column("Activities", "SubscriptionFactor", id), 4);
            // Previous month, in date order: 30 minutes use 30 of the 60, so factor 0; of 45
            // minutes, 30 are covered and 15 billed, so 15/45 = 0.3333; the last 20 find the
            // bundle empty, so factor 1. This month starts again: of 90 minutes, 60 are covered
            // and 30 billed, so 30/90 = 0.3333.
            Assert.Equal(new[] { 0m, 0.3333m, 1m, 0.3333m }, new[] { first, second, third, current }.Select(Factor));
        }

        [Fact]
        public void EncryptionWorker_EncryptsAndDecryptsTheStringColumns()
        {
            var client = new Client { CompanyName = "Geheim Advies BV", City = "Zwolle", Number = "91001" };
            client.Save();

            new EncryptionWorker().StartEncypt();
            // The raw column carries the prefix, while loading the entity still gives the plain
            // name.
            Assert.StartsWith("#encrypted#", (string)Column("Clients", "CompanyName", client.Id));
            Assert.Equal("Geheim Advies BV", new Client(client.Id).CompanyName);
            // The number stays plain, as a save leaves it, so a search by number finds the client.
            var clients = new ClientList();
            clients.ReadList(new ClientFilter { Number = "91001" });
            Assert.Equal(client.Id, Assert.Single(clients).Id);

            new EncryptionWorker().StartDecrypt();
            // After decrypting, both string columns hold their plain values again in storage.
            Assert.Equal(("Geheim Advies BV", "Zwolle"), ((string)Column("Clients", "CompanyName", client.Id), (string)Column("Clients", "City", client.Id)));
        }

        [Fact]
        public void ConsistencyTools_UpdateAllRecordsRestoresTheBilledShareOfActivities()
        {
            // Billing is pointed at this database before invoicing.
            Billing.Connect(_services.Database);
            var client = new Client { CompanyName = "Herstel BV" };
            Case @case = Billing.NewCase(client, 100m);
            Guid activityId = NewActivity(@case, DateTime.Today.AddDays(-1), 60);
            var concept = new DebetConceptInvoice { ClientId = client.Id, CaseId = @case.Id, Date = DateTime.Today };
            // The period covers the last year, so yesterday's activity is among the billable ones.
            concept.AddActivities(InvoiceLogic.GetBillableActivities(client, @case, Guid.Empty, Guid.Empty, DateTime.Today.AddYears(-1), DateTime.Today, out _));
            Billing.Finalize(concept);
            // The billed flag is cleared with raw SQL, out of step with the finalized invoice, so
            // that UpdateAllRecords has something to restore.
            _services.Database.Raw($"UPDATE {_services.Database.Name}.Activities SET ActivitiesIsBilled = 0 WHERE ActivitiesGUID = @p0", activityId.ToString());

            ConsistencyTools.UpdateAllRecords();

            // The expected value is 1 because the whole activity was on the finalized invoice.
            Assert.Equal(1m, (decimal)Column("Activities", "IsBilled", activityId));
        }

        [Fact]
        public void DtoReaders_ListCasesActivitiesAndContactsFromTheDatabase()
        {
            var client = new Client { CompanyName = "Lijst BV" };
            Case @case = Billing.NewCase(client, 100m);
            Guid activityId = NewActivity(@case, DateTime.Today, 45);

            // The readers get null as their argument; Single fails if the case is listed more than
            // once or not at all.
            Assert.Equal(@case.Number, CasesDtoReader.Read(null).Single(c => c.Id == @case.Id).Number);
            Assert.Contains(ActivityDtoReader.Read(null), a => a.Id == activityId);
            Assert.Contains(ClientDtoReader.Read(), c => c.Id == client.Id);
        }

        [Fact]
        public void AgendaDtoReader_ListsADeadlineWithoutAnEmployee()
        {
            Case @case = Billing.NewCase(new Client { CompanyName = "Agenda BV" }, 100m);
            var deadline = new Deadline { CaseId = @case.Id, Date = DateTime.Today, Description = "Termijn conclusie van antwoord", Type = AgendaType.Deadline };
            deadline.Save();

            // The deadline has no EmployeeId set; the assertion expects it to be listed exactly
            // once, with the case number filled in from its case.
            AgendaDTO listed = Assert.Single(AgendaDtoReader.Read(null), a => a.Id == deadline.Id);
            Assert.Equal(@case.Number, listed.CaseNumber);
        }
    }
}
