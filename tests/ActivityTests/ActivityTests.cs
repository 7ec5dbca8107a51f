/*
 * Checks how time and expenses written on a case are priced and validated, with every class in the
 * Database collection sharing one SolneTecDatabase fixture. Helpers save a lawyer, an hourly fee
 * policy whose rates are keyed by employee and start date, and a case with its client as a
 * client-role party. Each test builds fresh records and scopes its queries by case or client id,
 * so rows left by other tests do not change its totals. Results are read back through
 * FeePolicyCache, ActivityLogic, DisbursementLogic and InvoiceLogic. Raw SQL forces failures to
 * show that a failed save or case change leaves the objects' links and case as they were.
 */
using System;
using System.Linq;
using Norlania.BusinessLogic;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.Enumerations;
using BusinessLayerTests;
using Xunit;

namespace ActivityTests
{
    /// <summary>
    /// All tests share one database: the data layer gives the pool threads of its caches the connection of
    /// the first thread, so a second database would not be seen by them.
    /// </summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<SolneTecDatabase>
    {
    }

    /// <summary>
    /// Time and expenses written on a case, with the rate and factor of its fee policy, on MariaDB
    /// (IXMEMEX_TEST_MYSQL).
    /// </summary>
    [Collection("Database")]
    public class ActivityTests
    {
        private readonly SolneTecDatabase _db;

        public ActivityTests(SolneTecDatabase db)
        {
            _db = db;
            // xUnit makes one fixture for the whole collection but a new instance of this class
            // per test, so Connect runs before every test.
            db.Connect();
        }

        private static Employee NewLawyer()
        {
            var lawyer = new Employee { FullName = "Mr. C. Jansen", ShortName = "CJ" };
            lawyer.Save();
            return lawyer;
        }

        private static Case NewCase(Client client, FeePolicy policy, Employee lawyer, CaseType type = CaseType.Default)
        {
            client.Save();
            // The number is the first eight hex digits of a new Guid, so cases in the shared
            // database get different numbers.
            var @case = new Case { Name = client.CompanyName + " / Oost", Number = Guid.NewGuid().ToString("N").Substring(0, 8), FeePolicyId = policy.Id, EmployeeId = lawyer.Id, CaseType = type };
            // The client takes share 1m, the whole case, as a client-role party; tests that split
            // the case lower this share to 0.5 afterwards.
            @case.AddParty(client.Id, client, 1m, Trivalent.False, Role.RoleNumberClient);
            @case.Save();
            return @case;
        }

        private static FeePolicy NewPolicy(decimal reductionRate, params (Guid employeeId, DateTime start, decimal fee)[] rates)
        {
            // ReductionRate is a fraction taken off the amount (0.1 is 10%). Each rate applies to
            // one employee from its start date. Guid.Empty marks the general rate for any employee
            // without a rate of their own, as the HourRate test shows.
            var policy = new FeePolicy { Name = "Uurtarief " + Guid.NewGuid().ToString("N").Substring(0, 6), Type = FeePolicyType.OneHourFee, ReductionRate = reductionRate };
            foreach (var rate in rates)
                policy.AddHourRate(rate.employeeId, rate.start, rate.fee);
            policy.Save();
            return policy;
        }

        [Fact]
        public void ActivityAndDisbursementOnACaseGetTheRateFactorAndAmountsOfItsFeePolicy()
        {
            Employee lawyer = NewLawyer();
            FeePolicy policy = NewPolicy(0.1m, (Guid.Empty, new DateTime(2025, 1, 1), 200m));
            var client = new Client { CompanyName = "Drukkerij West", Language = Language.Dutch };
            Case @case = NewCase(client, policy, lawyer);
            new ActivityAbbreviation { Code = "zw", Name = "zitting kantonrechter", DefaultFactor = 1.5m }.Save();

            var abbreviations = new ActivityAbbreviationList();
            abbreviations.ReadAll();
            ActivityAbbreviation hearing = abbreviations.Single(abbreviation => abbreviation.Code == "zw");
            // The activity takes the abbreviation's default factor of 1.5 as its own Factor.
            var activity = new Activity { CaseId = @case.Id, EmployeeId = lawyer.Id, Date = new DateTime(2025, 3, 3), Duration = 60, Description = hearing.Name, Factor = hearing.DefaultFactor };
            activity.Save();
            new Disbursement { CaseId = @case.Id, Date = new DateTime(2025, 3, 4), Amount = 100m, VatPercentage = 0.21m, Description = "griffierecht" }.Save();

            var saved = new Activity(activity.Id);
            Assert.Equal("zitting kantonrechter", saved.Description);
            // BillableDuration is Duration times Factor: 60 minutes x 1.5 = 90.
            Assert.Equal(90, saved.BillableDuration);
            Assert.Equal(client.Id, Assert.Single(saved.GetAllPartyRelationships()).Relationship.ClientId);
            Assert.Equal(policy.Id, FeePolicyCache.Instance.GetFeePolicyByCaseId(saved.CaseId).Id);
            // 1 h x 200 x 1.5, less 10% reduction.
            Assert.Equal(270m, FeePolicyCache.Instance.CalculateBillableAmount(policy.Id, saved.EmployeeId, saved.Date, saved.Duration, saved.Factor));

            // The total sums the recorded Duration of 60, not the billable 90.
            Assert.Equal(60, ActivityLogic.GetTotalDuration(new ActivityFilter { CaseId = @case.Id, RateType = RateType.HourlyRate }));
            Assert.Equal(100m, DisbursementLogic.GetTotalAmount(new DisbursementFilter { CaseId = @case.Id }));
            // Passing the client's id keeps other tests' clients out of the result, so it holds a
            // single entry.
            var toBill = InvoiceLogic.CalculateAmountsToBill(new DateTime(2025, 1, 1), new DateTime(2025, 12, 31), Guid.Empty, Guid.Empty, true, RetainerSettlement.NoSettlement, client.Id);
            // (270 + 100) with 21% VAT.
            Assert.Equal(447.70m, decimal.Round(Assert.Single(toBill).Value, 2));
        }

        [Fact]
        public void AmountsToBill_AFixedFeeIsBilledWithTheClientsOtherWorkWhenItsCaseIsNotBilledSeparately()
        {
            Employee lawyer = NewLawyer();
            var client = new Client { CompanyName = "Transport Noord", Language = Language.Dutch };
            Case hourly = NewCase(client, NewPolicy(0m, (Guid.Empty, new DateTime(2025, 1, 1), 200m)), lawyer);
            var fixedPrice = new FeePolicy { Name = "Vaste prijs", Type = FeePolicyType.FixedPrice, FixedPrice = 500m };
            fixedPrice.Save();
            Case @fixed = NewCase(client, fixedPrice, lawyer);
            // The flag is set after the case exists and is stored by the second Save. With it on,
            // the fixed 500 joins the hourly case's 200 in the period total, although the fixed
            // case has no activity.
            @fixed.ShowForPeriodBilling = true;
            @fixed.Save();
            new Activity { CaseId = hourly.Id, EmployeeId = lawyer.Id, Date = new DateTime(2025, 5, 6), Duration = 60, Description = "bespreking" }.Save();

            var toBill = InvoiceLogic.CalculateAmountsToBill(new DateTime(2025, 1, 1), new DateTime(2025, 12, 31), Guid.Empty, Guid.Empty, true, RetainerSettlement.NoSettlement, client.Id);

            // (200 + 500) with 21% VAT, on one line for the client.
            Assert.Equal(847m, decimal.Round(Assert.Single(toBill).Value, 2));
        }

        [Fact]
        public void AmountToBill_TakesVatOnTheClientsShareOfADisbursement()
        {
            var client = new Client { CompanyName = "Aannemer Zuid", Language = Language.Dutch };
            Case @case = NewCase(client, NewPolicy(0m), NewLawyer());
            var other = new Client { CompanyName = "Bouwbedrijf Zuid", Language = Language.Dutch };
            other.Save();
            // The original client's share drops to 0.5 and the second client takes the other 0.5,
            // so the shares still add up to the whole case.
            @case.UpdateClientRelationship(@case.GetClientRelationshipByClientId(client.Id).Relationship.Id, 0.5m);
            @case.AddParty(other.Id, other, 0.5m, Trivalent.False, Role.RoleNumberClient);
            @case.Save();
            new Disbursement { CaseId = @case.Id, Date = new DateTime(2025, 8, 1), Amount = 100m, VatPercentage = 0.21m, Description = "deurwaarder" }.Save();

            // Half of 100, with 21% VAT on that half.
            Assert.Equal(60.50m, decimal.Round(client.CalculateAmountToBill(), 2));
        }

        [Fact]
        public void AmountsToBill_AddTheTravelCostsOfAnActivityAtTheOfficesRatePerKilometre()
        {
            // The office's travel rate per kilometre, stored as a string setting; the activity's
            // Distance of 80 is multiplied by it.
            Configuration.Instance.SetOfficeSetting("OfficeTravelingCost", "0.25");
            Employee lawyer = NewLawyer();
            var client = new Client { CompanyName = "Veehouderij Oost", Language = Language.Dutch };
            Case @case = NewCase(client, NewPolicy(0m, (Guid.Empty, new DateTime(2025, 1, 1), 100m)), lawyer);
            new Activity { CaseId = @case.Id, EmployeeId = lawyer.Id, Date = new DateTime(2025, 7, 1), Duration = 30, Description = "zitting Arnhem", Destination = "Arnhem", Distance = 80 }.Save();

            var toBill = InvoiceLogic.CalculateAmountsToBill(new DateTime(2025, 1, 1), new DateTime(2025, 12, 31), Guid.Empty, Guid.Empty, true, RetainerSettlement.NoSettlement, client.Id);

            // 0.5 h x 100 and 80 km x 0.25, with 21% VAT.
            Assert.Equal(84.70m, decimal.Round(Assert.Single(toBill).Value, 2));
        }

        [Fact]
        public void Save_ThatFailsOnALaterClientLinkKeepsTheEarlierLinksUnsaved()
        {
            var client = new Client { CompanyName = "Garage Oost", Language = Language.Dutch };
            Case @case = NewCase(client, NewPolicy(0m), NewLawyer());
            var other = new Client { CompanyName = "Garage West", Language = Language.Dutch };
            other.Save();
            var activity = new Activity { CaseId = @case.Id, Date = DateTime.Today, Duration = 30, Description = "bespreking" };
            // Two links of 50% each, to different clients, on an activity that has not been saved
            // yet.
            activity.SetClientRelationship(client.Id, 0.5m);
            activity.SetClientRelationship(other.Id, 0.5m);
            // A row already stored under the second link's id makes its insert, and so the save, fail.
            Guid blocked = activity.GetAllPartyRelationships().Single(link => link.Relationship.ClientId == other.Id).Relationship.RelationshipId;
            // The id is bound as the @p0 parameter, and the table is qualified with the fixture's
            // database name.
            _db.Raw("INSERT INTO " + _db.Name + ".ActivityForClient (ActivityForClientGUID) VALUES (@p0)", blocked.ToString());

            Assert.ThrowsAny<Exception>(() => activity.Save());

            // Every link, including the one handled before the failing insert, still has status
            // Added, so none is treated as stored after the failed save.
            Assert.All(activity.GetAllPartyRelationships(), link => Assert.Equal(DataStatus.Added, link.Status));
        }

        [Fact]
        public void CaseId_ABilledClientShareBlocksACaseChangeAndKeepsTheCaseAndAllItsClientShares()
        {
            var client = new Client { CompanyName = "Smederij Oost", Language = Language.Dutch };
            Case @case = NewCase(client, NewPolicy(0m), NewLawyer());
            var partner = new Client { CompanyName = "Smederij Zuid", Language = Language.Dutch };
            partner.Save();
            // The case is split 50/50 between the client and the partner before the activity is
            // saved.
            @case.UpdateClientRelationship(@case.GetClientRelationshipByClientId(client.Id).Relationship.Id, 0.5m);
            @case.AddParty(partner.Id, partner, 0.5m, Trivalent.False, Role.RoleNumberClient);
            @case.Save();
            Case otherCase = NewCase(new Client { CompanyName = "Smederij West", Language = Language.Dutch }, NewPolicy(0m), NewLawyer());
            var activity = new Activity { CaseId = @case.Id, Date = DateTime.Today, Duration = 30, Description = "bespreking" };
            activity.Save();
            // The share read last is billed, so the shares before it are reached first.
            Guid billedClientId = new Activity(activity.Id).GetAllPartyRelationships().Last().Relationship.ClientId;
            // Marks only that share as billed, directly in the table, so the in-memory activity
            // above knows nothing of it until the activity is read again below.
            _db.Raw("UPDATE " + _db.Name + ".ActivityForClient SET ActivityForClientIsBilled = 1 WHERE ActivityForClientActivityGUID = @p0 AND ActivityForClientClientGUID = @p1", activity.Id.ToString(), billedClientId.ToString());

            var billed = new Activity(activity.Id);
            // The setter throws once it reaches the billed share.
            Assert.ThrowsAny<Exception>(() => billed.CaseId = otherCase.Id);

            // Both CaseId and the loaded Case keep the old case, and both client shares remain,
            // including the one reached before the billed share.
            Assert.Equal(@case.Id, billed.CaseId);
            Assert.Equal(@case.Id, billed.Case.Id);
            Assert.Equal(2, billed.GetAllPartyRelationships().Count);
        }

        [Fact]
        public void Validate_AsksAboutMoreThanTenHoursAndAFactorAboveTwo()
        {
            Employee lawyer = NewLawyer();
            Case @case = NewCase(new Client { CompanyName = "Bouw Zuid", Language = Language.Dutch }, NewPolicy(0m), lawyer);
            var activity = new Activity { CaseId = @case.Id, EmployeeId = lawyer.Id, Date = DateTime.Today, Duration = 600, Factor = 2m, Description = "zitting" };
            // 600 minutes (10 hours) and factor 2 still pass. One minute more, a factor of 2.01 or
            // a negative factor each give a warning rather than an error.
            Assert.Equal(DataValidationEnumeration.DataOK, activity.Validate().Validation);

            activity.Duration = 601;
            Assert.Equal(DataValidationEnumeration.DataWarning, activity.Validate().Validation);
            activity.Duration = 600;
            activity.Factor = 2.01m;
            Assert.Equal(DataValidationEnumeration.DataWarning, activity.Validate().Validation);
            activity.Factor = -1m;
            Assert.Equal(DataValidationEnumeration.DataWarning, activity.Validate().Validation);
        }

        [Fact]
        public void HourRate_TheLatestThatStartedOnTheDateApplies_TheLawyersOwnOrTheGeneralOne()
        {
            Employee lawyer = NewLawyer();
            Employee other = NewLawyer();
            FeePolicy policy = NewPolicy(0m,
                (Guid.Empty, new DateTime(2020, 1, 1), 100m),
                (lawyer.Id, new DateTime(2022, 1, 1), 150m),
                (Guid.Empty, new DateTime(2024, 1, 1), 120m));

            // No rate has started before 2020, so the rate is 0.
            Assert.Equal(0m, FeePolicyCache.Instance.GetHourRate(policy.Id, lawyer.Id, new DateTime(2019, 12, 31)));
            Assert.Equal(100m, FeePolicyCache.Instance.GetHourRate(policy.Id, lawyer.Id, new DateTime(2021, 12, 31)));
            Assert.Equal(150m, FeePolicyCache.Instance.GetHourRate(policy.Id, lawyer.Id, new DateTime(2022, 1, 1)));
            // An employee with no rate of their own gets the general 100, although the lawyer's
            // own 150 started that same day.
            Assert.Equal(100m, FeePolicyCache.Instance.GetHourRate(policy.Id, other.Id, new DateTime(2022, 1, 1)));
            // From 2024 the general 120 applies, because it started later than the lawyer's 150.
            // The latest start counts, not whether the rate belongs to the lawyer.
            Assert.Equal(120m, FeePolicyCache.Instance.GetHourRate(policy.Id, lawyer.Id, new DateTime(2024, 1, 1)));
            // Read through the policy object instead of the cache, mid-2023 still gives the
            // lawyer's 150.
            Assert.Equal(150m, new FeePolicy(policy.Id).GetHourRate(lawyer.Id, new DateTime(2023, 6, 30)).HourFee);
        }

        [Fact]
        public void Validate_WarnsAboutTimeOnAnInsolvencyCaseWithoutTimeWritingGroup()
        {
            Employee lawyer = NewLawyer();
            Case @case = NewCase(new Client { CompanyName = "Failliet BV", Language = Language.Dutch }, NewPolicy(0m), lawyer, CaseType.Insolvency);
            var group = new Tijdschrijfgroep { Number = 101, Name = "Inventarisatie" };
            group.Save();
            var activity = new Activity { CaseId = @case.Id, EmployeeId = lawyer.Id, Date = DateTime.Today, Duration = 30, Description = "inventarisatie" };
            // Time written on an insolvency case without a Tijdschrijfgroep gives a warning;
            // setting the saved group's id makes it valid.
            Assert.Equal(DataValidationEnumeration.DataWarning, activity.Validate().Validation);

            activity.TijdschrijfgroepId = group.Id;
            Assert.Equal(DataValidationEnumeration.DataOK, activity.Validate().Validation);
        }
    }
}
