/*
 * Checks the Recofa salary requests, retainer requests and reports of insolvency cases against a
 * shared database. The constructor makes three employees once per process, because RecofaTools
 * keeps the employees it first reads; each test then makes its own case, fee policy, activities
 * and reports. Requests are saved and read back, so their totals come from stored data. Pages
 * drives a document body page by page as DocumentGenerator does and turns each page's tables into
 * rows of cell texts joined by "|". The assertions look for labelled rows on given pages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BusinessLayerTests;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.Printing;
using Xunit;

namespace PermissionTests
{
    /// <summary>
    /// Insolvency documents for the court (Recofa): a curator sworn in on 1 March 2015 and a bankruptcy assistant,
    /// each on a case of their own.
    /// </summary>
    [Collection(Office.Database)]
    public class RecofaTests
    {
        /// <summary>
        /// The print template lies in the Data folder next to the test assembly.
        /// </summary>
        private static readonly string Template = Path.Combine(Path.GetDirectoryName(typeof(RecofaTests).Assembly.Location), "Data", "recofa.xml");
        /// <summary>
        /// Static, so that all test instances share the employees created by the first constructor.
        /// </summary>
        private static Employee _curator, _assistant, _lawyer;

        /// <summary>
        /// xUnit builds a new instance for every test, so the connection is made each time, but the
        /// employees only the first time.
        /// </summary>
        public RecofaTests(SolneTecDatabase db)
        {
            db.Connect();
            // RecofaTools keeps the employees it first reads, so they are all made before it is used.
            if (_curator != null)
                return;
            // Sworn in on 1 March 2015 and used as every case's curator; the assistant is flagged
            // as bankruptcy assistant; the lawyer has the longest experience.
            _curator = NewEmployee("Mr. K. Curator", new DateTime(2015, 3, 1), false);
            _assistant = NewEmployee("L. Medewerker", new DateTime(2012, 1, 1), true);
            _lawyer = NewEmployee("Mr. M. Advocaat", new DateTime(2010, 9, 1), false);
        }

        private static Employee NewEmployee(string name, DateTime oath, bool assistant)
        {
            // The short name is the last four characters of the full name, so "Mr. K. Curator"
            // gives "ator"; a name of fewer than four characters would make Substring throw.
            var employee = new Employee { FullName = name, ShortName = name.Substring(name.Length - 4), DateFirstOath = oath, IsFaillissementsmedewerker = assistant };
            employee.Save();
            return employee;
        }

        private static Case NewBankruptcy(string name)
        {
            // Every case gets its own fee policy that bills activities at 200 an hour from the
            // year 2000.
            var policy = new FeePolicy { Name = "Faillissement", Type = FeePolicyType.OneHourFee, BillActivities = true };
            policy.AddHourRate(Guid.Empty, new DateTime(2000, 1, 1), 200m);
            policy.Save();
            var client = new Client { CompanyName = name, Language = Language.Dutch };
            client.Save();
            // Eight characters of a new GUID give each case a number of its own; the curator is
            // the case's responsible employee.
            var @case = new Case { Name = "Faillissement " + name, Number = Guid.NewGuid().ToString("N").Substring(0, 8), FeePolicyId = policy.Id, EmployeeId = _curator.Id };
            @case.AddParty(client.Id, client, 1m, Trivalent.False, Role.RoleNumberClient);
            @case.Save();
            return @case;
        }

        /// <summary>
        /// Without a group the activity gets Guid.Empty, meaning no time group.
        /// </summary>
        private static void Work(Case @case, Employee employee, DateTime date, int minutes, Guid group = default)
        {
            // The date in the description lets assertions find an activity's row; Duration is in
            // minutes, as a 60-minute activity totals 60.
            new Activity { CaseId = @case.Id, EmployeeId = employee.Id, Date = date, Duration = minutes, Factor = 1, Description = "Werkzaamheden " + date.ToString("yyyy-MM-dd"), TijdschrijfgroepId = group }.Save();
        }

        /// <summary>
        /// The pages of a body as DocumentGenerator asks for them, each as the text of its table rows.
        /// </summary>
        private static List<List<string>> Pages(ITemplateBody body)
        {
            // The template's heights and styles must be on the body before BeforePrint, because
            // the body lays out its pages with them.
            var template = new DocumentTemplate(Template);
            body.CmyReportHeadHeight = template.CmyReportHeadHeight;
            body.CmyReportFootTop = template.CmyReportFootTop;
            body.CmyPageHeadHeight = template.CmyPageHeadHeight;
            body.CmyPageFootTop = template.CmyPageFootTop;
            body.Styles = template.Styles;
            body.BeforePrint(template.BodyProperties);
            var pages = new List<List<string>>();
            bool more = true;
            while (more)
            {
                // The page returned together with false is the last one and is still collected, so
                // the count matches the printed preview.
                more = body.CreatePageContent(out ICollection<PrintableObject> page);
                // Only table rows are kept; an empty cell becomes an empty string between
                // separators.
                pages.Add(page.OfType<PrintableTable>()
                    .SelectMany(table => Enumerable.Range(0, table.RowCount).Select(row => string.Join("|", table.GetRow(row).Select(cell => cell?.Text))))
                    .ToList());
            }
            body.AfterPrint();
            return pages;
        }

        /// <summary>
        /// A three-column row of label, colon and value as it appears after joining with "|".
        /// </summary>
        private static string Row(string label, string value) => label + "|:|" + value;

        /// <summary>
        /// Formats money exactly as the printed document does, so the rows compare as text.
        /// </summary>
        private static string Money(decimal amount) => NorlaniaToStringConverter.MoneyToPrintableString(amount);

        [Fact]
        public void SalaryRequestShowsEachPeriodAtItsYearsRateAndFactors()
        {
            Case @case = NewBankruptcy("Bouwbedrijf Zuid");
            Work(@case, _curator, new DateTime(2018, 10, 1), 60);
            Work(@case, _curator, new DateTime(2019, 3, 1), 60);
            Work(@case, _assistant, new DateTime(2019, 3, 2), 30);
            // The period crosses the turn of the year, so the request splits it into a 2018 part
            // and a 2019 part, each with its own year's rate and factors.
            var request = new RecofaSalaryRequest { BeginDate = new DateTime(2018, 7, 1), EndDate = new DateTime(2019, 6, 30), Date = new DateTime(2019, 7, 1), GerealiseerdActief = 10000m, Retainers = "[]" };
            request.CaseId = @case.Id;
            request.Boedelfactor = 1m;
            request.Save();

            // Reading the request back makes the totals come from what was stored.
            request = new RecofaSalaryRequest(request.Id);
            // 2018: 212 x 0.6 for an hour; 2019: 219 x 1.1 for an hour, and 219 x 0.5 for half an hour of the assistant.
            Assert.Equal(127.2m + 240.9m + 54.75m, request.TotalSalary);
            // The first page holds no table rows; each period's calculation is on a page of its
            // own, followed by the activity lines.
            List<List<string>> pages = Pages(request.CreateDocumentBody());

            Assert.Empty(pages[0]);
            // The 2018 part ends on 31 December at a rate of 212 with a combined factor of 0.6, so
            // 212 x 0.6 = 127.2.
            Assert.Contains(Row("einddatum voorschotverzoek", new DateTime(2018, 12, 31).ToLongDutchDate()), pages[1]);
            Assert.Contains(Row("basis uursalaris in voorschotperiode (excl. btw)", Money(212m)), pages[1]);
            Assert.Contains(Row("gecombineerde factor", NorlaniaToStringConverter.FormatFactor(0.6m)), pages[1]);
            Assert.Contains(Row("totaal voorschot exclusief btw", Money(127.2m)), pages[1]);
            // The 2019 page shows the curator's experience factor of 1.1 and the assistant's
            // applicable factor of 0.5, together 240.9 + 54.75 = 295.65.
            Assert.Contains(Row("ervaringsfactor", NorlaniaToStringConverter.FormatFactor(1.1m)), pages[2]);
            Assert.Contains(Row("toepasselijke factor", NorlaniaToStringConverter.FormatFactor(0.5m)), pages[2]);
            Assert.Contains(Row("totaal voorschot exclusief btw", Money(240.9m + 54.75m)), pages[2]);
            Assert.Contains(pages.Skip(3).SelectMany(page => page), row => row.Contains("Werkzaamheden 2019-03-02"));

            // The real generator and printer must give as many preview pages as the Pages helper
            // found.
            PrintableDocument document = new DocumentGenerator { Template = new DocumentTemplate(Template), TemplateBody = request.CreateDocumentBody() }.GenerateDocument(null);
            Assert.Equal(pages.Count, new DocumentPrinter { Documents = new[] { document } }.CreatePrintPreview(30).Count);
        }

        /// <summary>
        /// The salary of the extra hours is counted once, however often the request is saved; a request
        /// without a case or a factor saves with nothing to total.
        /// </summary>
        [Fact]
        public void SalaryRequestKeepsItsSalaryAndTotalOverSaves()
        {
            Case @case = NewBankruptcy("Bakkerij Midden");
            Work(@case, _curator, new DateTime(2020, 5, 4), 120);
            // Two extra hours are added on top of the two worked hours and give an extra salary.
            var request = new RecofaSalaryRequest { BeginDate = new DateTime(2020, 1, 1), EndDate = new DateTime(2020, 12, 31), Date = new DateTime(2021, 1, 4), GerealiseerdActief = 20000m, Retainers = "[]", ExtraHours = 2m };
            request.CaseId = @case.Id;
            request.Boedelfactor = 1m;
            (decimal salary, decimal total) = (request.TotalSalary, request.TotalAmount);
            Assert.True(request.ExtraSalary > 0m);

            // Saving twice and reading back each time would show any extra salary counted again at
            // each save.
            foreach (int save in new[] { 1, 2 })
            {
                request.Save();
                request = new RecofaSalaryRequest(request.Id);
                Assert.Equal((salary, total), (request.TotalSalary, request.TotalAmount));
            }

            // Before its case and its factor are chosen, a request has no curator and totals 0.
            var unfinished = new RecofaSalaryRequest { BeginDate = new DateTime(2020, 1, 1), EndDate = new DateTime(2020, 12, 31), Date = new DateTime(2021, 1, 4), Retainers = "[]" };
            unfinished.Save();
            unfinished.CaseId = @case.Id;
            unfinished.Save();
            // Setting the case alone is not enough; without a Boedelfactor nothing is totalled.
            Assert.Equal(0m, new RecofaSalaryRequest(unfinished.Id).TotalAmount);
        }

        [Fact]
        public void RetainerRequestOverAReportPrintsItsDisbursementsOnceAndAgain()
        {
            Case @case = NewBankruptcy("Transport Oost");
            // Report 1 covers the first half of 2020; a request over reports 1 to 1 takes its end
            // date, 30 June, from it.
            new RecofaReport { CaseId = @case.Id, Number = 1, BeginDate = new DateTime(2020, 1, 1), EndDate = new DateTime(2020, 6, 30) }.Save();
            Work(@case, _curator, new DateTime(2020, 2, 3), 90);
            Work(@case, _lawyer, new DateTime(2020, 4, 6), 60);
            new Disbursement { CaseId = @case.Id, Date = new DateTime(2020, 3, 1), Amount = 50m, VatPercentage = 0.21m, Description = "Griffierecht" }.Save();
            var request = new RecofaRetainerRequest { Date = new DateTime(2020, 7, 1), GerealiseerdActief = 5000m };
            request.CaseId = @case.Id;
            request.FirstReportNumber = 1;
            request.LastReportNumber = 1;
            request.Boedelfactor = 1m;
            request.Save();

            request = new RecofaRetainerRequest(request.Id);
            Assert.Equal(new DateTime(2020, 6, 30), request.EndDate);
            // Four years sworn in on 3 February (1.1), five from 1 March (1.2): the lawyer is held to the curator's 1.2.
            Assert.Equal(219m * 1.1m * 1.5m + 219m * 1.2m, request.TotalSalary);
            // The same body printed twice, as a preview and then on paper.
            DocumentBody body = request.CreateDocumentBody();
            // The same body object goes through Pages twice, and each run must show the report
            // number and the disbursement table once.
            foreach (int print in new[] { 1, 2 })
            {
                List<List<string>> pages = Pages(body);
                Assert.Contains(Row("betrekking op verslag", "1"), pages[1]);
                List<string> disbursements = pages.Single(page => page.Any(row => row.Contains("Griffierecht")));
                // The disbursement table ends with a total row of the 50 of court fees.
                Assert.Equal("|Totaal|" + Money(50m) + "|", disbursements.Last());
                // The salary total rows are on other pages than the disbursements.
                Assert.DoesNotContain(disbursements, row => row.StartsWith("totaal voorschot"));
            }
        }

        [Fact]
        public void RetainerRequestMovedToAnotherCaseTakesTheDatesOfThatCasesReports()
        {
            Case @case = NewBankruptcy("Garage Zuid");
            new RecofaReport { CaseId = @case.Id, Number = 1, BeginDate = new DateTime(2020, 1, 1), EndDate = new DateTime(2020, 6, 30) }.Save();
            Case other = NewBankruptcy("Garage Noord");
            new RecofaReport { CaseId = other.Id, Number = 1, BeginDate = new DateTime(2021, 1, 1), EndDate = new DateTime(2021, 6, 30) }.Save();
            Work(other, _curator, new DateTime(2021, 3, 1), 60);
            var request = new RecofaRetainerRequest { Date = new DateTime(2021, 7, 1), GerealiseerdActief = 5000m };
            request.CaseId = @case.Id;
            request.FirstReportNumber = 1;
            request.LastReportNumber = 1;
            request.Boedelfactor = 1m;
            request.Save();

            request = new RecofaRetainerRequest(request.Id);
            // Only the case changes and the request is not saved again: the setter itself reads
            // report 1 of the other case.
            request.CaseId = other.Id;

            Assert.Equal((new DateTime(2021, 1, 1), new DateTime(2021, 6, 30)), (request.BeginDate, request.EndDate));
            // The time comes from the new case's single 60-minute activity.
            Assert.Equal(60, request.TotalTime);
        }

        [Fact]
        public void ReportTotalsEachTimeGroupBeforeAndInItsPeriod()
        {
            Case @case = NewBankruptcy("Kwekerij West");
            var group = new Tijdschrijfgroep { Number = 101, Name = "Inventarisatie" };
            group.Save();
            // One activity before the period of report 2 (February) and two inside it (April and
            // May, 30 + 45 minutes).
            Work(@case, _curator, new DateTime(2021, 2, 10), 60, group.Id);
            Work(@case, _curator, new DateTime(2021, 4, 12), 30, group.Id);
            Work(@case, _assistant, new DateTime(2021, 5, 3), 45, group.Id);
            new RecofaReport { CaseId = @case.Id, Number = 1, BeginDate = new DateTime(2021, 1, 1), EndDate = new DateTime(2021, 3, 31) }.Save();
            var report = new RecofaReport { CaseId = @case.Id, Number = 2, BeginDate = new DateTime(2021, 4, 1), EndDate = new DateTime(2021, 6, 30) };
            report.Save();

            List<List<string>> pages = Pages(new InsolvencyRecofaReportBody { RecofaReport = new RecofaReport(@case.Id, 2) });

            // The group row shows time before the period, in it and in total: 1:00, 1:15 and 2:15.
            Assert.Contains("I-1|Inventarisatie|1:00|1:15|2:15", pages[0]);
            Assert.Contains("|Totaal|1:00|1:15|2:15", pages[0]);
            // Only activities inside the report's period are listed: the May one is there, the
            // February one is not.
            Assert.Contains(pages.SelectMany(page => page), row => row.Contains("Werkzaamheden 2021-05-03"));
            Assert.DoesNotContain(pages.SelectMany(page => page), row => row.Contains("Werkzaamheden 2021-02-10"));
        }

        [Fact]
        public void ExperienceFactorsFollowTheScaleOfTheYearAndAnAgreedFactor()
        {
            // Three years sworn in: 0.6 on the scale before 2019, 1.1 on the one from 2019; the estate counts only before 2019.
            Assert.Equal(0.6m, _curator.CalculateExperienceFactor(new DateTime(2018, 12, 31)));
            Assert.Equal(1.1m, _curator.CalculateExperienceFactor(new DateTime(2019, 1, 1)));
            Assert.Equal(0.5m, _assistant.CalculateExperienceFactor(new DateTime(2019, 1, 1)));
            // An estate of 30,000 gives a factor of 1.1 before 2019 and 1 from 2019.
            Assert.Equal(1.1m, RecofaTools.Boedelfactor(new DateTime(2018, 5, 1), 30000m));
            Assert.Equal(1m, RecofaTools.Boedelfactor(new DateTime(2019, 5, 1), 30000m));
            Assert.Equal(0.8m, RecofaTools.GecombineerdeFactor(0.6m, 1.2m));

            // An agreed factor from 2023 on: an employee read before it was stored sees it too.
            var lawyer = new Employee(_lawyer.Id);
            Assert.Equal(1.6m, lawyer.CalculateExperienceFactor(new DateTime(2023, 6, 1)));
            // An agreed factor of 1.5 from 1 January 2023 replaces the scale's 1.6 only from that
            // date.
            new RecofaFactor { EmployeeId = lawyer.Id, StartDate = new DateTime(2023, 1, 1), Factor = 1.5m }.Save();
            Assert.Equal(1.6m, lawyer.CalculateExperienceFactor(new DateTime(2022, 12, 31)));
            // The employee read earlier still sees the new factor.
            Assert.Equal(1.5m, lawyer.CalculateExperienceFactor(new DateTime(2023, 6, 1)));
            // The start date of the agreed factor counts as a date on which the experience factor
            // changes.
            Assert.Contains(new DateTime(2023, 1, 1), lawyer.GetDatesChangeExperience(new DateTime(2022, 1, 1), new DateTime(2023, 12, 31)));
        }

        /// <summary>
        /// The end date that keeps a retainer request under a sum is sought up to yesterday, past the end date the
        /// request had: its periods follow the dates asked (they stayed those of the first end date and threw).
        /// </summary>
        [Fact]
        public void RetainerEndDateBySumLooksPastTheRequestsEndDate()
        {
            Case @case = NewBankruptcy("Drukkerij Noord");
            // Three hours on separate dates, two of them after the request's end date of 31 March.
            foreach (var date in new[] { new DateTime(2022, 2, 1), new DateTime(2022, 6, 1), new DateTime(2022, 9, 1) })
                Work(@case, _curator, date, 60);
            var request = new RecofaRetainerRequest { FirstReportNumber = -1, LastReportNumber = -1, BeginDate = new DateTime(2022, 1, 1), EndDate = new DateTime(2022, 3, 31) };
            request.CaseId = @case.Id;
            request.Boedelfactor = 1m;

            // 229.60 x 1.2 an hour plus 4% of 229.60: two hours stay under 600, three do not.
            Assert.Equal(new DateTime(2022, 8, 31), request.GetEndDateBySum(600m, false));
            // With the end date of 31 March only the February hour would count; both hours
            // counting shows that the request's periods now follow the date found.
            Assert.Equal(2 * 229.6m * 1.24m, request.TotalAmountExclVat);
        }
    }
}
