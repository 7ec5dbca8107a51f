using System.Collections.Generic;
using System.Linq;
using Norlania.Library.DataTypes;
using System;

namespace SolneTec.BusinessLayer
{
    /// <summary>
    /// One dated change to an amount owed; a positive amount adds to the debt and a negative one
    /// pays it off.
    /// </summary>
    public struct MutationLine
    {
        private DateTime _date;
        private string _description;
        private decimal _amount;
        private Guid _invoiceId;

        public MutationLine(DateTime date, string description, decimal amount, Guid invoiceId)
        {
            _date = date;
            _description = description;
            _amount = amount;
            _invoiceId = invoiceId;
        }

        public DateTime Date
        {
            get { return _date; }
        }

        public string Description
        {
            get { return _description; }
        }

        public decimal Amount
        {
            get { return _amount; }
            set { _amount = value; }
        }

        public Guid InvoiceId
        {
            get
            {
                return _invoiceId;
            }
            set
            {
                _invoiceId = value;
            }
        }
    }

    /// <summary>
    /// One stretch of days at a single rate; Mutation is the amount change at its start.
    /// </summary>
    public class InterestPeriod : Period
    {
        private decimal _rate;
        private decimal _mutation;
        private double _yearFraction;
        /// <summary>
        /// When set, interest built up so far is added to the principal at the start of this
        /// period.
        /// </summary>
        private bool _resetPrinciple;

        public InterestPeriod(DateTime startDate, DateTime endDate)
            : base(startDate, endDate)
        {
        }

        public decimal Rate
        {
            get { return _rate; }
            set { _rate = value; }
        }

        public decimal Mutation
        {
            get { return _mutation; }
            set { _mutation = value; }
        }

        public double YearFraction
        {
            get { return _yearFraction; }
            set { _yearFraction = value; }
        }

        public bool ResetPrinciple
        {
            get { return _resetPrinciple; }
            set { _resetPrinciple = value; }
        }
    }

    public class InterestCalculator
    {
        private DateTime _endDate = DateTime.Today;
        private ConsumerOrTrading _consumerOrTrading;
        private InterestMethod _interestMethod;
        private List<MutationLine> _listMutations = new List<MutationLine>();
        private decimal _simpleMonthlyRate;
        private decimal _yearlyContractRate;

        // DateTime contains period start date. Sortedlist should contain datetime of first known interest rate.
        private SortedList<DateTime, decimal> _listConsumerRates = new SortedList<DateTime, decimal>();
        private SortedList<DateTime, decimal> _listTradingRates = new SortedList<DateTime, decimal>();

        #region Sources
        /*	Interestrate
            *	http://www.wettelijkerente.nl/percentage-voor-buitengerechtelijke-incasso-vanaf-1-januari-2024--6-4936
            *	https://zoek.officielebekendmakingen.nl/stcrt-2023-25584.html
            */
        #endregion

        public InterestCalculator()
        {
            FillListConsumerRates();
            FillListTradingRates();

            // Both settings fall back to 0, so no interest results when they are not configured.
            _simpleMonthlyRate = Configuration.Instance.GetSettingAsDecimal("ReminderMonthRate", 0.0M);
            _yearlyContractRate = Configuration.Instance.GetSettingAsDecimal("ReminderAnnualRate", 0.0M);
        }

        public void AddMutation(DateTime date, decimal amount, string description, Guid invoiceId)
        {
            MutationLine m = new MutationLine(date, description, amount, invoiceId);
            _listMutations.Add(m);
        }

        /// <summary>
        /// Calculates the interest based on the settings of the interestCalculator and the added mutations.
        /// </summary>
        /// <returns></returns>
        public decimal Calculate()
        {
            // Any method not listed falls back to statutory effective compound interest.
            switch (InterestMethod)
            {
                case InterestMethod.StatutoryEffectiveCompound:
                    return CalculateEffectiveCompoundInterest(InterestMethod);

                case InterestMethod.StatutoryCapitalizedCompound:
                    return CalculateCapitalizedCompoundInterest(InterestMethod);

                case InterestMethod.StatutorySvenSauerAndKluwer:
                    return CalculateCapitalizedCompoundInterest(InterestMethod);

                case InterestMethod.ContractEffectiveCompound:
                    return CalculateEffectiveCompoundInterest(InterestMethod);

                case InterestMethod.ContractSimpleInterestPerFullMonth:
                    return CalculateSimpleInterestPerFullMonth();

                default:
                    return CalculateEffectiveCompoundInterest(InterestMethod.StatutoryEffectiveCompound);
            }
        }

        /// <summary>
        /// Calculates the interest and shows the full calculation.
        /// </summary>
        /// <param name="calculation">IList containing the steps in the calculation</param>
        /// <returns></returns>
        public decimal Calculate(out InterestPeriod[] calculation)
        {
            calculation = null;
            if (_listMutations.Count == 0)
            {
                return 0.0M;
            }

            _listMutations.Sort((a, b) => a.Date.CompareTo(b.Date));
            foreach (MutationLine mutation in _listMutations)
            {

            }
            return 0.0M;
        }

        #region Fill lists with times of rate changes

        private void FillListConsumerRates()
        {
            // The 1900 entry sets a 0% rate for dates before the first real rate, so older
            // mutations do not throw.
            _listConsumerRates.Add(new DateTime(1900, 1, 1), 0.00M);
            _listConsumerRates.Add(new DateTime(2003, 1, 1), 0.07M);
            _listConsumerRates.Add(new DateTime(2003, 8, 1), 0.05M);
            _listConsumerRates.Add(new DateTime(2004, 2, 1), 0.04M);
            _listConsumerRates.Add(new DateTime(2007, 1, 1), 0.06M);
            _listConsumerRates.Add(new DateTime(2009, 7, 1), 0.04M);
            _listConsumerRates.Add(new DateTime(2010, 1, 1), 0.03M);
            _listConsumerRates.Add(new DateTime(2011, 7, 1), 0.04M);
            _listConsumerRates.Add(new DateTime(2012, 7, 1), 0.03M);
            _listConsumerRates.Add(new DateTime(2015, 1, 1), 0.02M);
            _listConsumerRates.Add(new DateTime(2023, 1, 1), 0.04M);
            _listConsumerRates.Add(new DateTime(2023, 7, 1), 0.06M);
            _listConsumerRates.Add(new DateTime(2024, 1, 1), 0.07M); 
        }

        private void FillListTradingRates()
        {
            _listTradingRates.Add(new DateTime(1900, 1, 1), 0.0000M);
            _listTradingRates.Add(new DateTime(2003, 1, 1), 0.0985M);
            _listTradingRates.Add(new DateTime(2003, 7, 1), 0.0910M);
            _listTradingRates.Add(new DateTime(2004, 1, 1), 0.0902M);
            _listTradingRates.Add(new DateTime(2004, 7, 1), 0.0901M);
            _listTradingRates.Add(new DateTime(2005, 1, 1), 0.0909M);
            _listTradingRates.Add(new DateTime(2005, 7, 1), 0.0905M);
            _listTradingRates.Add(new DateTime(2006, 1, 1), 0.0925M);
            _listTradingRates.Add(new DateTime(2006, 7, 1), 0.0983M);
            _listTradingRates.Add(new DateTime(2007, 1, 1), 0.1058M);
            _listTradingRates.Add(new DateTime(2007, 7, 1), 0.1107M);
            _listTradingRates.Add(new DateTime(2008, 1, 1), 0.1120M);
            _listTradingRates.Add(new DateTime(2008, 7, 1), 0.1107M);
            _listTradingRates.Add(new DateTime(2009, 1, 1), 0.0950M);
            _listTradingRates.Add(new DateTime(2009, 7, 1), 0.0800M);
            _listTradingRates.Add(new DateTime(2011, 7, 1), 0.0825M);
            _listTradingRates.Add(new DateTime(2012, 1, 1), 0.0800M);
            _listTradingRates.Add(new DateTime(2013, 1, 1), 0.0775M);
            _listTradingRates.Add(new DateTime(2013, 3, 16), 0.0875M);
            _listTradingRates.Add(new DateTime(2013, 7, 1), 0.0850M);
            _listTradingRates.Add(new DateTime(2014, 1, 1), 0.0825M);
            _listTradingRates.Add(new DateTime(2014, 7, 1), 0.0815M);
            _listTradingRates.Add(new DateTime(2015, 1, 1), 0.0805M);
            _listTradingRates.Add(new DateTime(2016, 7, 1), 0.0800M);
            _listTradingRates.Add(new DateTime(2023, 1, 1), 0.105M);
            _listTradingRates.Add(new DateTime(2023, 7, 1), 0.12M);
            _listTradingRates.Add(new DateTime(2024, 1, 1), 0.125M);
        }

        #endregion

        #region Calculate statutory and contract interest

        private decimal CalculateSimpleInterestPerFullMonth()
        {
            if (_listMutations == null || _listMutations.Count == 0)
            {
                return 0.0M;
            }

            decimal totalMutationAmount = 0.0M;
            decimal reminderCosts = 0.0M;
            // Months are counted from the earliest mutation up to EndDate, one point per whole
            // month.
            DateTime firstMutationDate = _listMutations.Min(mut => mut.Date);
            List<DateTime> fullMonthDates = new List<DateTime>();
            for (int i = 0; i < DateTools.TotalMonths(firstMutationDate, _endDate); i++)
            {
                fullMonthDates.Add(firstMutationDate.AddMonths(i));
            }
            DateTime startDate = DateTime.MinValue;
            foreach (DateTime datePoint in fullMonthDates)
            {
                // Each month adds the mutations dated since the previous point, so the running
                // total keeps growing; interest is simple because interest is never added to the
                // total.
                foreach (MutationLine m in _listMutations.Where(mut => mut.Date > startDate && mut.Date <= datePoint))
                {
                    totalMutationAmount += m.Amount;
                }
                // Example: 1000 owed over 3 whole months at a 0.01 monthly rate gives 3 * 10 = 30.
                reminderCosts += _simpleMonthlyRate * totalMutationAmount;
                startDate = datePoint;
            }
            return decimal.Round(reminderCosts, 2, MidpointRounding.AwayFromZero);
        }

        private decimal CalculateEffectiveCompoundInterest(InterestMethod method)
        {
            if (_listMutations == null || _listMutations.Count == 0)
            {
                return 0.0M;
            }

            // Mutations are put in sortedlist
            SortedList<DateTime, MutationLine> sortedMutations = new SortedList<DateTime, MutationLine>(_listMutations.Count);

            // When we add new mutations to the sorted list, there might going to be a conflict as they key
            // is the same datetime. Thus, we add a few seconds to the date.
            int secondsToAdd = 0;
            foreach (MutationLine line in _listMutations)
            {
                // The extra seconds make each key unique, so mutations on the same day can share a
                // date without a duplicate-key error. Dates then compare unequal, so same-day
                // mutations turn into separate periods.
                sortedMutations.Add(line.Date.AddSeconds(secondsToAdd), line);
                secondsToAdd++;
            }

            // List is turned into interest periods as each mutation gets a start date and an end date.
            List<InterestPeriod> mutationPeriods = FromMutationLineToPeriod(sortedMutations);

            // Interest rates are added to the periods and the period might be split if they cross a change
            // in the interest rates.
            SortedList<DateTime, InterestPeriod> ratePeriods = AddInterestRateAndSplitPeriodIfNeeded(mutationPeriods, method);

            // Calculate the year fraction for each ratePeriod.
            foreach (InterestPeriod rp in ratePeriods.Values)
            {
                rp.YearFraction = CalculateYearFraction(rp.StartDate, rp.EndDate);
            }

            decimal totalCost;
            totalCost = 0.0M;
            decimal periodCost;
            periodCost = 0.0M;
            decimal currentBalance;
            currentBalance = 0.0M;
            foreach (InterestPeriod ip in ratePeriods.Values)
            {
                currentBalance += ip.Mutation;
                // Interest compounds within the period: balance * ((1 + rate)^years - 1). Example:
                // 1000 at 0.08 for half a year gives about 39.23. The result is added to the
                // balance, so it also earns interest later.
                periodCost = (decimal)((double)currentBalance * ((Math.Pow((double)(1 + ip.Rate), ip.YearFraction) - 1)));

                currentBalance += periodCost;
                totalCost += periodCost;
            }

            return decimal.Round(totalCost, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Gets the interest rate for a mutation at the change of a period and add it all to a SortedList. 
        /// If the change of period for the interest rate is within the period of the mutation, it will be
        /// split up in two.
        /// </summary>
        private SortedList<DateTime, InterestPeriod> AddInterestRateAndSplitPeriodIfNeeded(List<InterestPeriod> listMutationPeriods, InterestMethod method)
        {
            SortedList<DateTime, InterestPeriod> ratePeriods = new SortedList<DateTime, InterestPeriod>(listMutationPeriods.Count);

            foreach (InterestPeriod mutationPeriod in listMutationPeriods)
            {
                if (method == InterestMethod.ContractEffectiveCompound)
                {
                    AddYearlyContractInterestRate(mutationPeriod, ratePeriods);
                }
                else
                {
                    AddApplicableStatutoryInterestRate(mutationPeriod, ratePeriods);
                }
            }

            return ratePeriods;
        }

        /// <summary>
        /// Converts all mutations with invoice ID into periods where each mutation has a start date and
        /// an end date. EndDate is actually the startdate of te next mutation -1. This makes it easier to
        /// add the interest rates to each mutation.
        /// </summary>
        private List<InterestPeriod> FromMutationLineToPeriod(SortedList<DateTime, MutationLine> sortedMutations)
        {
            List<InterestPeriod> contractMutationPeriods = new List<InterestPeriod>(sortedMutations.Count);

            IEnumerator<KeyValuePair<DateTime, MutationLine>> bl = sortedMutations.GetEnumerator();
            // Callers pass a non-empty list, so the first MoveNext always finds a mutation.
            bl.MoveNext();
            MutationLine m = bl.Current.Value;
            InterestPeriod p = new InterestPeriod(m.Date, EndDate);
            p.Mutation = m.Amount;
            p.ResetPrinciple = false;
            while (bl.MoveNext())
            {
                m = bl.Current.Value;
                if (p.StartDate == m.Date)
                {
                    p.Mutation += m.Amount;
                    if (_interestMethod == InterestMethod.StatutorySvenSauerAndKluwer && m.Amount < 0)
                    {
                        p.ResetPrinciple = true;
                    }
                }
                else
                {
                    // A period ends the day before the next mutation; the last one runs to
                    // EndDate.
                    p.EndDate = m.Date.AddDays(-1);
                    contractMutationPeriods.Add(p);
                    p = new InterestPeriod(m.Date, EndDate);
                    p.Mutation = m.Amount;
                    p.ResetPrinciple = false;

                    if (_interestMethod == InterestMethod.StatutorySvenSauerAndKluwer && m.Amount < 0)
                    {
                        p.ResetPrinciple = true;
                    }
                }
            }

            contractMutationPeriods.Add(p);

            return contractMutationPeriods;
        }

        private decimal CalculateCapitalizedCompoundInterest(InterestMethod method)
        {
            // Check all invoices the interest is being calculated for.
            List<Guid> listInvoiceIds = new List<Guid>();

            // Interest is worked out for each invoice separately and then summed.
            if (_listMutations == null || _listMutations.Count == 0)
            {
                return 0.0M;
            }

            foreach (MutationLine m in _listMutations)
            {
                if (!listInvoiceIds.Contains(m.InvoiceId))
                    listInvoiceIds.Add(m.InvoiceId);
            }

            decimal totalInterest = 0.0M;
            foreach (Guid invoiceId in listInvoiceIds)
            {
                totalInterest += CalculateCapitalizedCompoundInterestForInvoice(invoiceId, method);
            }

            return totalInterest;
        }

        /// <summary>
        /// Calculates the interest over the mutations made with a specific invoice.
        /// </summary>
        /// <param name="invoiceId"></param>
        /// <returns></returns>
        private decimal CalculateCapitalizedCompoundInterestForInvoice(Guid invoiceId, InterestMethod method)
        {
            SortedList<DateTime, MutationLine> sortedMutations = new SortedList<DateTime, MutationLine>();
            int secondsToAdd = 0;
            foreach (MutationLine m in _listMutations)
            {
                if (m.InvoiceId == invoiceId)
                {
                    sortedMutations.Add(m.Date.AddSeconds(secondsToAdd), m);
                    secondsToAdd++;
                }
            }

            if (sortedMutations.Count == 0)
            {
                return 0.0M;
            }

            // List is turned into interest periods as each mutation gets a start date and an end date.
            List<InterestPeriod> listMutationPeriods = FromMutationLineToPeriod(sortedMutations);

            // Interest rates are added to the periods and the period might be split if they cross a change
            // in the interest rates.
            SortedList<DateTime, InterestPeriod> ratePeriods = AddInterestRateAndSplitPeriodIfNeeded(listMutationPeriods, method);

            SortedList<DateTime, InterestPeriod> splittingPeriodEveryYear = new SortedList<DateTime, InterestPeriod>();

            // The first period's start date sets the yearly day on which interest is capitalized.
            DateTime globalResetDate = ratePeriods.Values[0].StartDate;
            int monthPeriodReset = globalResetDate.Month;
            int dayPeriodReset = globalResetDate.Day;

            foreach (InterestPeriod p in ratePeriods.Values)
            {
                List<DateTime> segments = new List<DateTime>(p.EndDate.Year - p.StartDate.Year + 1);
                // Should always used a fixed date for doing capitalizing, therefore a reset date is used, even if it  is not explictly stated in the contract.

                for (int i = p.StartDate.Year; i <= p.EndDate.Year; i++)
                {
                    // A 29 February reset day falls on 28 February in years that are not leap years.
                    DateTime segmentDateTime = new DateTime(i, monthPeriodReset, Math.Min(dayPeriodReset, DateTime.DaysInMonth(i, monthPeriodReset)));
                    if ((segmentDateTime > p.StartDate) && (segmentDateTime <= p.EndDate))
                    {
                        segments.Add(segmentDateTime);
                    }
                }

                if (p.StartDate.Month == monthPeriodReset 
                    && p.StartDate.Day == dayPeriodReset)
                {
                    // Invoice date corresponds to the reset point -> We need to reset the principle
                    p.ResetPrinciple = true;                    
                }

                // There are no capitalizing dates within the period, therefore no need to split up.
                if (segments.Count == 0)
                {
                    splittingPeriodEveryYear.Add(p.StartDate, p);
                }
                else
                {
                    // First we rewrite the current p's end date to the start date of the first segment.
                    DateTime tempEndDate = p.EndDate;
                    p.EndDate = segments[0].Date.AddDays(-1);
                    splittingPeriodEveryYear.Add(p.StartDate, p);

                    for (int i = 0; i < segments.Count; i++)
                    {
                        DateTime segmentStartDate = segments[i];
                        DateTime segmentEndDate;
                        if (i >= segments.Count - 1)
                        {
                            // Last date of the list, so we use the original end date.
                            segmentEndDate = tempEndDate;
                        }
                        else
                        {
                            segmentEndDate = segments[i + 1].AddDays(-1);
                        }

                        InterestPeriod newP = new InterestPeriod(segmentStartDate, segmentEndDate);
                        newP.Rate = p.Rate;
                        // Each segment starting on a reset date adds the interest gathered so far
                        // to the principal.
                        newP.ResetPrinciple = true;
                        splittingPeriodEveryYear.Add(newP.StartDate, newP);
                    }
                }


            }

            // Calculate the year fraction for each ratePeriod.
            foreach (InterestPeriod rp in splittingPeriodEveryYear.Values)
            {
                rp.YearFraction = CalculateYearFraction(rp.StartDate, rp.EndDate);
            }


            decimal totalCost;
            totalCost = 0.0M;
            decimal periodCost;
            periodCost = 0.0M;
            decimal capitalizedPrinciple;
            capitalizedPrinciple = 0.0M;
            decimal currentBalance;
            currentBalance = 0.0M;
            foreach (InterestPeriod ip in splittingPeriodEveryYear.Values)
            {
                if (ip.ResetPrinciple == true)
                {
                    currentBalance += capitalizedPrinciple;
                    capitalizedPrinciple = 0.0M;
                }
                currentBalance += ip.Mutation;

                // Simple interest inside a period. The interest is held apart and only joins the
                // principal at a reset, so it compounds once a year.
                periodCost = (decimal)((double)currentBalance * ip.YearFraction * (double)ip.Rate);

                totalCost += periodCost;
                capitalizedPrinciple += periodCost;
            }

            return decimal.Round(totalCost, 2, MidpointRounding.AwayFromZero);
        }

        private void AddYearlyContractInterestRate(InterestPeriod mutationPeriod, SortedList<DateTime, InterestPeriod> ratePeriods)
        {
            // Contract interest uses one fixed yearly rate over the whole period, so periods are
            // never split.
            mutationPeriod.Rate = _yearlyContractRate;
            if (!ratePeriods.ContainsKey(mutationPeriod.StartDate))
            {
                ratePeriods.Add(mutationPeriod.StartDate, mutationPeriod); 
            }
        }

        private void AddApplicableStatutoryInterestRate(InterestPeriod mutationPeriod, SortedList<DateTime, InterestPeriod> ratePeriods)
        {
            SortedList<DateTime, decimal> listRates;
            switch (_consumerOrTrading)
            {
                case ConsumerOrTrading.Consumer:
                    listRates = _listConsumerRates;
                    break;
                case ConsumerOrTrading.Trading:
                    listRates = _listTradingRates;
                    break;
                default:
                    throw new NotSupportedException("ConsumerOrTrading");
            }

            IEnumerator<KeyValuePair<DateTime, decimal>> rl = listRates.GetEnumerator();
            KeyValuePair<DateTime, decimal> previousRate = new KeyValuePair<DateTime,decimal>(new DateTime(0), 0.0M);
            while (rl.MoveNext())
            {
                // Finds the last rate starting on or before the period start.
                if (rl.Current.Key > mutationPeriod.StartDate)
                    break; // Too far, go back.
                else
                    previousRate = rl.Current;
            }

            if (previousRate.Key.Ticks == 0)
            {
                throw new NotSupportedException("Mutation date is to old, before the first known interest rate");
            }

            // When the loop ends without break, rl.Current on a finished SortedList enumerator is
            // the default pair, so Ticks is 0. This means no later rate change exists.
            if (rl.Current.Key.Ticks == 0 || rl.Current.Key > mutationPeriod.EndDate)
            {
                Console.WriteLine(rl.Current.Key+" > "+ mutationPeriod.EndDate);
                // End of list reached, everything within one period. So close current mutation period.
                mutationPeriod.Rate = previousRate.Value;
                if (!ratePeriods.ContainsKey(mutationPeriod.StartDate))
                {
                    ratePeriods.Add(mutationPeriod.StartDate, mutationPeriod);
                }
                return;
            }

            InterestPeriod p = new InterestPeriod(mutationPeriod.StartDate, rl.Current.Key.AddDays(-1));
            p.Mutation = mutationPeriod.Mutation;
            p.ResetPrinciple = mutationPeriod.ResetPrinciple;
            p.Rate = previousRate.Value;
            if (!ratePeriods.ContainsKey(p.StartDate))
            {
                ratePeriods.Add(p.StartDate, p);
            }
            previousRate = rl.Current;
            // Each rate change strictly inside the period starts a new sub-period with no mutation
            // of its own.
            while(rl.MoveNext() && rl.Current.Key < mutationPeriod.EndDate)
            {
                p = new InterestPeriod(previousRate.Key, rl.Current.Key.AddDays(-1));
                p.Rate = previousRate.Value;
                p.Mutation = 0.0M;
                if (!ratePeriods.ContainsKey(p.StartDate))
                {
                    ratePeriods.Add(p.StartDate, p);
                }
                previousRate = rl.Current;
            }

            p = new InterestPeriod(previousRate.Key, mutationPeriod.EndDate);
            p.Rate = previousRate.Value;
            p.Mutation = 0.0M;
            if (!ratePeriods.ContainsKey(p.StartDate))
            {
                ratePeriods.Add(p.StartDate, p);
            }
        }

        /// <summary>
        /// Calculates the amount of years there are in a certain period of time plus and the years left over.
        /// </summary>
        private double CalculateYearFraction(DateTime startDate, DateTime endDate)
        {
            // Counts days inclusively, dividing each calendar year by its own length. Example: 1
            // Dec 2023 to 31 Jan 2024 is 31/365 + 31/366 + 0.
            int year1DaysInYear, year2DaysInYear, firstYear = startDate.Year, lastYear = endDate.Year;

            // Year fraction is easy if the whole period is within one year.
            if (firstYear == lastYear)
            {
                int totalDaysInPeriod = endDate.Subtract(startDate).Days + 1;
                year1DaysInYear = DateTime.IsLeapYear(firstYear) ? 366 : 365;
                return (double)totalDaysInPeriod / (double)year1DaysInYear;
            }
            else
            {
                // Subtract the days in year 1 from total days.
                int totalDays1Year = new DateTime(firstYear, 12, 31).Subtract(startDate).Days+ 1;
                year1DaysInYear = DateTime.IsLeapYear(firstYear) ? 366 : 365;
                double year1 = (double)totalDays1Year / (double)year1DaysInYear;

                // Subtract the days in the last year from total days.
                int totalDaysLastYear = endDate.Subtract(new DateTime(lastYear, 1, 1)).Days + 1;
                year2DaysInYear = DateTime.IsLeapYear(lastYear) ? 366 : 365;
                double year2 = (double)totalDaysLastYear / (double)year2DaysInYear;

                // The rest comes down to only full years, so subtract to get the amount of years.
                double yearN = lastYear - firstYear - 1;

                return year1 + year2 + yearN;
            }
        }


        #endregion

        #region Properties

        /// <summary>
        /// Sets the enddate of the calculation. Should always be the last calculation day
        /// and thus before the invoice is paid or other 'cut off' dates.
        /// </summary>
        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }

        public ConsumerOrTrading ConsumerOrTrading
        {
            get { return _consumerOrTrading; }
            set { _consumerOrTrading = value; }
        }

        public InterestMethod InterestMethod
        {
            get { return _interestMethod; }
            set { _interestMethod = value; }
        }

        #endregion

    }

}
