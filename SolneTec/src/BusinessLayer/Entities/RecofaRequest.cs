/*
 * Computes the amounts for a Recofa request of one case over the range BeginDate to EndDate.
 * Derived subclasses supply the stored data, the extra hours and the document. FillCache is the
 * hub of the class. It reads the case's non-canceled activities, sorts the employees into curator,
 * insolvency employees and lawyers, and cuts the date range into periods at year ends, VAT rate
 * changes and experience changes. It then groups activity minutes per employee and period, sets a
 * rate and salary for each group, and sums the disbursements per VAT percentage. _groupTotals
 * being null marks the cache as stale. The setters for case, Boedelfactor and dates clear it, and
 * the total properties rebuild it on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library.DataStructure;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
    public abstract class RecofaRequest
    {
        protected ICrud _crud;
        /// <summary>
        /// One entry per employee and period. Null means FillCache must rebuild everything on its
        /// next call.
        /// </summary>
        protected List<GroupTotals> _groupTotals;
        
        private ActivityList _activities;
        private DisbursementList _disbursements;
        /// <summary>
        /// Maps a disbursement's VAT percentage to the summed Amount of all disbursements with that
        /// percentage.
        /// </summary>
        private Dictionary<decimal, decimal> _specifiedDisbursementsTotalsPerVatRate;
        private Employee _curator;
        private Set<Employee> _lawyers;
        private Set<Employee> _insolvenyEmployees;
        private List<Period> _periods;
        private Case _case;
        /// <summary>
        /// Total activity minutes. The value is -1 until FillCache first runs and 0 when no case or
        /// Boedelfactor is set.
        /// </summary>
        private int _totalTime = -1;

        public abstract decimal ExtraHours { get; set; }

        public abstract DocumentBody CreateDocumentBody();

        public abstract string TemplateFile { get; }

        public void Save()
        {
            // The computed totals are stored before writing. After that, TotalSalary and
            // TotalAmount return these stored positive values instead of recalculating.
            Data.TotalSalary.Value = TotalSalary;
            Data.TotalAmount.Value = TotalAmount;
            
            _crud.Write(Data);
            // The insolvency status is refreshed after every write and delete.
            ConsistencyTools.UpdateInsolvencyStatus();
        }

        public void Delete()
        {
            _crud.Delete(Id);
            ConsistencyTools.UpdateInsolvencyStatus();
        }

        public void Open(Guid id)
        {
            Data = (IRecofaRequestData)_crud.Read(id);
            FillCache();
        }

        public void SetData(IData data)
        {
            Data = (IRecofaRequestData)data;
            FillCache();
        }

        public DataValidation Validate()
        {
            DataValidation result = new DataValidation();
            result.ValidateMaxLength(_crud, Data);
            return result;
        }

        protected virtual IRecofaRequestData Data { get; set; }

        public Guid Id
        {
            get { return Data.RecordInformation.Id; }
        }

        public Guid CaseId
        {
            get { return Data.CaseId.Value; }
            set
            {
                if (Data.CaseId.Value != value)
                {
                    Data.CaseId.Value = value;
                    // A new case invalidates the cached case and totals; FillCache splits the
                    // employees and periods again.
                    _case = null;
                    _groupTotals = null;
                    FillCache();
                }
            }
        }

        public decimal GerealiseerdActief
        {
            get { return Data.GerealiseerdActief.Value; }
            set { Data.GerealiseerdActief.Value = value; }
        }

        public decimal Boedelfactor
        {
            get { return Data.Boedelfactor.Value; }
            set
            {
                if (Data.Boedelfactor.Value != value)
                {
                    // The Boedelfactor feeds the combined factor for periods before 2019, so the
                    // groups are rebuilt at once.
                    Data.Boedelfactor.Value = value;
                    _groupTotals = null;
                    FillCache();
                }
            }
        }

        public virtual DateTime BeginDate
        {
            get { return Data.BeginDate.Value; }
            // Only the totals are dropped; the cache, periods included, is rebuilt on the next
            // totals read.
            set
            {
                Data.BeginDate.Value = value;
                _groupTotals = null;
            }
        }

        public Employee Curator
        {
            get { return _curator; }
        }

        public virtual DateTime EndDate
        {
            get { return Data.EndDate.Value; }
            set
            {
                Data.EndDate.Value = value;
                _groupTotals = null;
            }
        }

        public Case Case
        {
            get
            {
                if (_case == null)
                {
                    // Loaded on first use and kept until CaseId changes.
                    _case = new Case(CaseId);
                }
                return _case;
            }
        }

        public DateTime Date
        {
            get { return Data.Date.Value; }
            set { Data.Date.Value = value; }
        }

        public virtual int TotalTime
        {
            get { return _totalTime; }
        }

        public decimal AverageHourRate
        {
            get
            {
                // Returns zero so that zero recorded minutes never reach the division.
                if (TotalTime == 0)
                    return decimal.Zero;
                // TotalTime is in minutes, so it is turned into hours. For example, a salary of
                // 900 over 540 minutes gives 900 / 9 = 100 per hour.
                return TotalSalary / decimal.Divide(TotalTime, 60);
            }
        }

        public Set<Employee> Lawyers
        {
            get { return _lawyers; }
        }

        public Set<Employee> InsolvencyEmployees
        {
            get { return _insolvenyEmployees; }
        }

        public ActivityList Activities
        {
            get { return _activities; }
        }

        public DisbursementList Disbursements
        {
            get { return _disbursements; }
        }

        public Dictionary<decimal, decimal> SpecifiedDisbursementsTotalsPerVatRate
        {
            get { return _specifiedDisbursementsTotalsPerVatRate; }
        }

        public GroupTotals GetPeriodTotals(Guid employeeId, decimal experienceFactor, Period period)
        {
            // The groups are built first if needed. A group matches only when employee, experience
            // factor and period all agree.
            FillCache();
            
            var groupTotal = _groupTotals
                .Where(totals => 
                    totals.Employee.Id == employeeId 
                    && totals.ExperienceFactor == experienceFactor 
                    && totals.Period.Equals(period))
                .FirstOrDefault();
            
            if (groupTotal == null)
            {
                // When nothing matches, an empty GroupTotals with zero amounts is returned instead
                // of null.
                groupTotal = new GroupTotals();
            }
            return groupTotal;
        }

        public decimal TotalAmount
        {
            get
            {
                // A positive stored total, written by Save, wins over a fresh calculation.
                if (Data.TotalAmount.Value > decimal.Zero)
                {
                    return Data.TotalAmount.Value;
                }
                FillCache();
                
                // FillCache has already run here, so TotalVat finds the groups filled. Specified
                // disbursements add their TotalAmount, and a null list adds 0.
                return TotalSalary + ExtraSalary + UnspecifiedDisbursementsAmount + TotalVat + (_disbursements?.Sum(disbursement => disbursement.TotalAmount) ?? 0);
            }
        }

        public decimal TotalAmountExclVat
        {
            get
            {
                FillCache();
                
                // This is always recalculated and never uses the stored total. Disbursements add
                // their Amount instead of TotalAmount.
                return TotalSalary + ExtraSalary + UnspecifiedDisbursementsAmount + (_disbursements?.Sum(disbursement => disbursement.Amount) ?? 0);
            }
        }

        public decimal TotalSalary
        {
            get
            {
                if (Data.TotalSalary.Value > decimal.Zero)
                {
                    return Data.TotalSalary.Value;
                }
                
                FillCache();

                // Defensive check only: FillCache always leaves _groupTotals as a list, possibly
                // empty.
                if (_groupTotals == null)
                {
                    return decimal.Zero;
                }
                
                decimal totalSalary = decimal.Zero;
                foreach (GroupTotals group in _groupTotals)
                {
                    totalSalary += group.Salary;
                }
                return totalSalary;
            }
        }

        public decimal TotalVat
        {
            get
            {
                decimal vatAmount = decimal.Zero;
                // Uses _groupTotals as FillCache left them and does not call FillCache itself.
                foreach (GroupTotals group in _groupTotals)
                {
                    decimal amount = group.Salary + group.CalculateUnspecifiedDisbursements();

                    // Each group is taxed at the rate valid on its period's start date. For
                    // example, at a rate of 0.21, salary 1000 plus disbursements 60 gives 222.6.
                    vatAmount += amount * Vat.GetDefaultRate(group.Period.StartDate);
                }

                // Extra hours have no period of their own, so they use the rate valid on EndDate.
                vatAmount += Vat.GetDefaultRate(EndDate) *
                             (ExtraSalary + CalculateExtraUnspecifiedDisbursements());

                return vatAmount;
            }
        }

        public decimal UnspecifiedDisbursementsAmount
        {
            get
            {
                // The per-group amounts plus the amount for the extra hours.
                return _groupTotals.Sum(page => page.CalculateUnspecifiedDisbursements()) 
                       + CalculateExtraUnspecifiedDisbursements();
            }
        }

        protected void FillCache()
        {
            // The cache is still valid. The setters, and callers through _groupTotals, clear it to
            // force a rebuild.
            if (_groupTotals != null)
                return;

            _groupTotals = new List<GroupTotals>();
            _totalTime = 0;
            
            if (CaseId == Guid.Empty)
            {
                // Without a case, or with a zero Boedelfactor, the result is an empty group list
                // and zero minutes, and nothing else is read.
                return;
            }

            if (Boedelfactor == decimal.Zero)
            {
                return;
            }

            var activityFilter = new ActivityFilter();
            activityFilter.CaseId = CaseId;
            activityFilter.FromDate = BeginDate;
            activityFilter.ToDate = EndDate;
            activityFilter.IsCanceled = Trivalent.False;

            _activities = new ActivityList();
            _activities.ReadList(activityFilter);

            // Order matters here. Employees come from the activities just read, periods need
            // _curator and the employee sets, and the groups need _periods.
            InitializeEmployees();
            InitializePeriods();

            foreach (Activity activity in _activities)
            {
                _totalTime += activity.Duration;
                AddActivityToGroupList(activity);
            }

            // Rates and salaries can only be set once all minutes are summed into their groups.
            SetCombinedFactorHourRateAndSalary();

            var disbursementFilter = new DisbursementFilter();
            disbursementFilter.CaseId = CaseId;
            disbursementFilter.FromDate = BeginDate;
            disbursementFilter.ToDate = EndDate;
            disbursementFilter.IsCanceled = Trivalent.False;

            _disbursements = new DisbursementList();
            _disbursements.ReadList(disbursementFilter);

            _specifiedDisbursementsTotalsPerVatRate = new Dictionary<decimal, decimal>();

            foreach (Disbursement disbursement in _disbursements)
            {
                // Amounts are summed per VAT percentage. For example, two 21% disbursements of 100
                // and 50 give one entry of 150.
                if (_specifiedDisbursementsTotalsPerVatRate.ContainsKey(disbursement.VatPercentage))
                {
                    if (_specifiedDisbursementsTotalsPerVatRate.TryGetValue(disbursement.VatPercentage, out var total))
                    {
                        _specifiedDisbursementsTotalsPerVatRate.Remove(disbursement.VatPercentage);
                        _specifiedDisbursementsTotalsPerVatRate.Add(disbursement.VatPercentage, total + disbursement.Amount);
                    }
                }
                else
                {
                    _specifiedDisbursementsTotalsPerVatRate.Add(disbursement.VatPercentage, disbursement.Amount);
                }
            }
        }

        private void SetCombinedFactorHourRateAndSalary()
        {
            foreach (GroupTotals group in _groupTotals)
            {
                // The base rate comes from the year of the period's end date.
                decimal hourRate = RecofaTools.GetBasicHourRate(group.Period.EndDate.Year);

                if (group.Employee.IsFaillissementsmedewerker)
                {
                    // For insolvency employees, only the experience factor scales the rate, and
                    // the combined factor is shown as 1.
                    hourRate *= group.ExperienceFactor;
                    group.CombinedFactor = decimal.One;
                }
                else if (group.Period.StartDate.Year >= 2019)
                {
                    // For periods starting in 2019 or later, the Boedelfactor is no longer part of
                    // the factor.
                    group.CombinedFactor = group.ExperienceFactor;
                    hourRate *= group.ExperienceFactor;
                }
                else
                {
                    group.CombinedFactor = RecofaTools.GecombineerdeFactor(group.ExperienceFactor, Boedelfactor);
                    hourRate *= group.CombinedFactor;
                }

                group.HourRate = hourRate;
                // Time is in minutes. For example, a rate of 100 times a factor of 0.8 gives 80,
                // and over 90 minutes that is 80 × 1.5 = 120.
                group.Salary = hourRate * decimal.Divide(group.Time, 60);
            }
        }

        private void AddActivityToGroupList(Activity activity)
        {
            foreach (GroupTotals group in _groupTotals)
            {
                // Time is added to the first group of this employee whose period contains the
                // activity date.
                if (group.Employee.Id == activity.EmployeeId && activity.Date.InPeriod(group.Period))
                {
                    group.Time += activity.Duration;
                    return;
                }
            }

            GroupTotals newGroup = new GroupTotals();
            newGroup.Employee = RecofaTools.GetCachedEmployee(activity.EmployeeId);
            var curatorFactor = _curator.CalculateExperienceFactor(activity.Date);
            var empFactor = newGroup.Employee.CalculateExperienceFactor(activity.Date);
            // The lower of the two factors is used. For example, a curator factor of 1.2 and an
            // employee factor of 0.8 give 0.8.
            newGroup.ExperienceFactor = Math.Min(empFactor, curatorFactor);
            // The period containing the activity date. If no period contains it, this is null.
            newGroup.Period = _periods.Where(period => period.StartDate <= activity.Date && period.EndDate >= activity.Date)
                .FirstOrDefault();
            newGroup.Time = activity.Duration;
            _groupTotals.Add(newGroup);
        }

        /// <summary>
        /// The case employee becomes the curator; everyone else is an insolvency employee or a
        /// lawyer.
        /// </summary>
        private void InitializeEmployees()
        {
            Set<Guid> employeeIds = new Set<Guid>();

            // The case employee is always included and becomes the curator, even with no
            // activities. The set keeps each id once.
            Guid curCaseEmployeeId = Case.EmployeeId;
            employeeIds.Add(curCaseEmployeeId);
            _lawyers = new Set<Employee>();
            _insolvenyEmployees = new Set<Employee>();
            employeeIds.AddRange(_activities.Select(activity => activity.EmployeeId).Distinct());

            foreach (Guid employeeId in employeeIds)
            {
                var employee = RecofaTools.GetCachedEmployee(employeeId);
                
                if (employee.Id == curCaseEmployeeId)
                {
                    _curator = employee;
                }
                else if (employee.IsFaillissementsmedewerker)
                {
                    _insolvenyEmployees.Add(employee);
                }
                else
                {
                    _lawyers.Add(employee);
                }
            }
        }

        private void InitializePeriods()
        {
            DateTime beginDate = BeginDate;
            DateTime endDate = EndDate;
            
            _periods = new List<Period>();

            // Any date on which the VAT rate or someone's experience factor changes starts a new
            // period.
            List<DateTime> breakPoints = Vat.GetDatesChangeRate();
            breakPoints.AddRange(_curator.GetDatesChangeExperience(beginDate, endDate));
            breakPoints.AddRange(GetDatesChangeExperience(_lawyers));
            breakPoints.AddRange(GetDatesChangeExperience(_insolvenyEmployees));
            
            breakPoints = breakPoints.Distinct().OrderBy(ord => ord).ToList();

            // Each calendar year is clipped to the range. For example, a range from 2020-03-01 to
            // 2021-02-15 with a break on 2020-07-01 gives 2020-03-01..2020-06-30,
            // 2020-07-01..2020-12-31 and 2021-01-01..2021-02-15.
            for(int year = beginDate.Year; year <= endDate.Year; year ++)
            {
                // end date of year
                DateTime lastPeriodDate = new DateTime(year, 12, 31);
                if (endDate < lastPeriodDate)
                    lastPeriodDate = endDate;

                // begin date of year
                DateTime firstPeriodDate = new DateTime(year, 1, 1);
                if (beginDate > firstPeriodDate)
                    firstPeriodDate = beginDate;

                // Only breaks strictly inside the clipped year split it. Each period ends the day
                // before the break, and the next period starts on the break.
                foreach (DateTime breakPoint in breakPoints.Where(breakPoint => breakPoint > firstPeriodDate && breakPoint < lastPeriodDate).OrderBy(breakPoint => breakPoint))
                {
                    _periods.Add(new Period(firstPeriodDate, breakPoint.AddDays(-1)));
                    firstPeriodDate = breakPoint;
                }
                _periods.Add(new Period(firstPeriodDate, lastPeriodDate));
            }
        }

        private IEnumerable<DateTime> GetDatesChangeExperience(ICollection<Employee> participants)
        {
            var result = new List<DateTime>();
            foreach (var participant in participants)
            {
                result.AddRange(participant.GetDatesChangeExperience(BeginDate, EndDate));
            }
            return result;
        }

        /// <summary>
        /// Totals for one employee in one period: minutes, experience and combined factors, hour
        /// rate and salary.
        /// </summary>
        public class GroupTotals
        {
            public Period Period;
            public Employee Employee;
            public decimal Salary;
            public decimal HourRate;
            public int Time;
            public decimal ExperienceFactor;
            public decimal CombinedFactor;

            public decimal CalculateUnspecifiedDisbursements()
            {
                decimal hourRate;
                // With compensation on basic salary, the base rate for the period's end year is
                // used without any factor. Otherwise the group's factored Salary is used.
                if (Configuration.Instance.GetDisbursementsCompensationMethod == Configuration.DisbursementsCompensationMethod.OnBasicSalary)
                {
                    hourRate = RecofaTools.GetBasicHourRate(Period.EndDate.Year);
                    return hourRate * decimal.Divide(Time, 60) * RecofaTools.DisbursementPercentage;
                }

                return Salary * RecofaTools.DisbursementPercentage;
            }    
        }

        public ICollection<Period> Periods
        {
            get { return _periods; }
        }

        public List<GroupTotals> ListOfGroupTotals
        {
            get { return _groupTotals; }
        }
        
        public decimal ExtraSalary
        {
            // Extra hours are paid at the curator's rate as of EndDate.
            get { return ExtraHours * CuratorHourRate; }
        }

        /// <summary>
        /// FillCache finds the curator only for a request with a case and a Boedelfactor; until then
        /// there is no curator and the rate is 0.
        /// </summary>
        public decimal CuratorHourRate
        {
            get
            {
                if (Curator == null)
                    return decimal.Zero;
                return Curator.CalculateExperienceFactor(EndDate) * RecofaTools.GetBasicHourRate(EndDate.Year);
            }
        }

        public decimal CalculateExtraUnspecifiedDisbursements()
        {
            decimal hourRate;
            // The base is either the extra hours at the base rate, or ExtraSalary with the
            // curator's factor applied. The disbursement percentage is then applied to it.
            if (Configuration.Instance.GetDisbursementsCompensationMethod == Configuration.DisbursementsCompensationMethod.OnBasicSalary)
            {
                hourRate = ExtraHours * RecofaTools.GetBasicHourRate(EndDate.Year);
            }
            else
            {
                hourRate = ExtraSalary;
            }

            return RecofaTools.DisbursementPercentage * hourRate;
        }
    }
}
