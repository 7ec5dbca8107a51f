namespace SolneTec.BusinessLayer.Entities
{
    using System;
    using System.Collections.Generic;
    using Norlania.BusinessLogic;
    using Norlania.Library.Converters;
    using Norlania.Library.DataTypes;
    using Internationalization;
    using Newtonsoft.Json.Linq;
    using SolneTec.BusinessLayer.Entities.Lists;
    using SolneTec.BusinessLayer.Entities.OneToMany;
    using SolneTec.BusinessLayer.VariableDefinitions;
    using SolneTec.DatabaseLayer.DataCrud;
    using SolneTec.DatabaseLayer.DataFilters;
    using SolneTec.DatabaseLayer.DataTypes;
    using SolneTec.DatabaseLayer.Enumerations;

    /// <summary>
    /// The business entity FeePolicy.
    /// </summary>
    public class FeePolicy : IBusinessObject, IDeletableBusinessObject, IComparable
    {
        #region Variables

        /// <summary>Contains the data used for the policy.</summary>
        private FeePolicyData _data;

        /// <summary>Contains the cache of hour rates.</summary>
        private PolicyHourRate _hourRates;
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the FeePolicy class, with a new data object.
        /// </summary>
        public FeePolicy()
        {
            _data = FeePolicyCrud.Instance.Create();
        }

        /// <summary>
        /// Initializes a new instance of the FeePolicy class, with an existing data object.
        /// </summary>
        /// <param name="id">In the Id of the item to load.</param>
        public FeePolicy(Guid id)
        {
            _data = FeePolicyCrud.Instance.Read(id);
        }

        /// <summary>
        /// Initializes a new instance of the FeePolicy class, with an existing data object.
        /// </summary>
        /// <param name="data">In the data object read from the database.</param>
        internal FeePolicy(FeePolicyData data)
        {
            _data = data;
        }

        #endregion Constructors

        #endregion Variables

        #region Data Properties

        /// <summary>
        /// Gets or sets the Name field of this policy.
        /// </summary>
        public string Name
        {
            get
            {
                return _data.Name.Value;
            }

            set
            {
                _data.Name.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the fee policy.
        /// </summary>
        public FeePolicyType Type
        {
            get
            {
                return _data.Type.Value;
            }

            set
            {
                _data.Type.Value = value;
            }
        }
        /// <summary>
        /// Gets or sets if you want to calculate and use office costs
        /// </summary>
        public bool CalculateOfficeCosts
        {
            get => _data.CalculateOfficeCosts.Value;
            set => _data.CalculateOfficeCosts.Value = value;
        }
        /// <summary>
        /// Gets or sets if you wish to bill activities or not.
        /// </summary>
        public bool BillActivities
        {
            // Only subscription and fixed-price policies honour the stored flag; every other
            // policy type always bills activities, whatever was saved.
            get => ((!Type.IsSubscription && Type != FeePolicyType.FixedPrice) ? true : _data.BillActivities.Value);
            set => _data.BillActivities.Value = value;
        }

        /// <summary>
        /// Gets or sets the fixed fee that needs to be paid for each month for this policy
        /// </summary>
        public decimal FixedPrice
        {
            get
            {
                return _data.DefaultAmount.Value;
            }

            set
            {
                _data.DefaultAmount.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the reduction rate of this policy.
        /// </summary>
        public decimal ReductionRate
        {
            get
            {
                return _data.ReductionRate.Value;
            }

            set
            {
                _data.ReductionRate.Value = value;
            }
        }

        /// <summary>
        /// Gets the salary line description
        /// </summary>
        /// <param name="language">The language in which the line is described</param>
        public string GetSalaryLineDescription(Language language)
        {
            // The stored value is a JSON object keyed by RFC 4646 language tags, holding one
            // description per language.
            var fullString = _data.SalaryLineDescription.Value;
            string returnValue = null;
            
            // Retrieve from database
            if (!string.IsNullOrWhiteSpace(fullString))
            {
                var languageRFC = LanguageTools.Instance.GetRFC4646(language);
                returnValue = JsonTools.GetFirstValue<string>(JToken.Parse(fullString), languageRFC);
            }
            
            // Fall back to the template text
            if (string.IsNullOrWhiteSpace(returnValue))
            {
                returnValue = TemplateTextVariables.GetInstance(language).GetValue("t.+salary");
            }

            return returnValue;
        }
        /// <summary>
        /// Sets the salary line description
        /// </summary>
        /// <param name="language">The language in which the line is described</param>
        /// <param name="value">The description</param>
        public void SetSalaryLineDescription(Language language, string value)
        {
            // Compares against the effective text, fallback included. Setting the template text
            // itself therefore stores nothing and the language keeps following the template.
            var existing = GetSalaryLineDescription(language);
            if (value == existing)
            {
                return;
            }
            var fullString = _data.SalaryLineDescription.Value;
            var languageRFC = LanguageTools.Instance.GetRFC4646(language);
            _data.SalaryLineDescription.Value = JsonTools.UpdateOrAddProperty(fullString, languageRFC, value);
        }
        /// <summary>
        /// If you want to bill before the start of a service, indicate the number of day that is allowable
        /// </summary>
        public int BillDaysBeforeStart
        {
            get => _data.BillDaysBeforeStart.Value;
            set => _data.BillDaysBeforeStart.Value = value;
        }

        /// <summary>
        /// Gets or sets the number minutes that are honered as service in the fixed amount.
        /// </summary>
        public int BundleMinutes
        {
            get => _data.BundleMinutes.Value;
            set => _data.BundleMinutes.Value = value;
        }

        /// <summary>
        /// Gets or sets the number of hours that make up the full bundle
        /// </summary>
        public decimal BundleHours
        {
            // Derived from the stored minutes, so 90 minutes reads back as 1.5 hours.
            get => ((decimal)BundleMinutes / 60.0m); 
            // The minutes are cast to int, which truncates: 1.5 hours gives 90 minutes, while
            // 1.999 hours gives 119 minutes rather than 120.
            set => BundleMinutes = (int)(60.0m * value);
        }
        #endregion Data Properties

        #region Implement IBusinessObject

        /// <summary>
        /// Validates the current data for saving.
        /// </summary>
        /// <returns>A DataValidation object containing the results.</returns>
        public DataValidation Validate()
        {
            DataValidation validator = new DataValidation();

            // An empty name prevents saving; whitespace alone is not rejected by this check.
            if ((_data.Name.Value == null) || (_data.Name.Value.Length == 0))
            {
                validator.AddMessage(I.T("U heeft geen naam ingevuld"), DataValidationEnumeration.DataInvalid);
            }

            // Both Undefined and Unknown count as no type chosen.
            if ((_data.Type.Value == FeePolicyType.Undefined) || (_data.Type.Value == FeePolicyType.Unknown))
            {
                validator.AddMessage(I.T("U heeft geen type opgegeven"), DataValidationEnumeration.DataInvalid);
            }

            // Adds messages for fields longer than the column lengths the data layer defines.
            validator.ValidateMaxLength(FeePolicyCrud.Instance, _data);

            return validator;
        }

        /// <summary>
        /// Gets the unique id of this object.
        /// </summary>
        public Guid Id
        {
            get
            {
                return _data.RecordInformation.Id;
            }
        }
        /// <summary>
        /// Deletes this object from the database.
        /// </summary>
        public static void Delete(Guid id)
        {
            FeePolicyCrud.Instance.Delete(id);
        }

        /// <summary>
        /// Deletes this object from the database.
        /// </summary>
        public void Delete()
        {
            FeePolicyCrud.Instance.Delete(Id);
        }

        /// <summary>
        /// Saves the changes made to this object to the database.
        /// </summary>
        public void Save()
        {
            FeePolicyCrud.Instance.Write(_data);
            // Hour rates are written only when they were loaded or changed through this instance;
            // the policy record is written first.
            if (_hourRates != null)
            {
                _hourRates.Save();
            }
        }

        /// <summary>
        /// Opens an existing object in this container.
        /// </summary>
        /// <param name="id">In the unique id of the object to open.</param>
        public void Open(Guid id)
        {
            // Replaces the policy data and drops any cached hour rates, so they reload for the
            // opened id.
            _data = FeePolicyCrud.Instance.Read(id);
            _hourRates = null;
        }

        /// <summary>
        /// Set the data object for the business object
        /// </summary>
        /// <param name="data">In the data object.</param>
        public void SetData(Norlania.DataAccess.AbstractClasses.IData data)
        {
            // Any other data type, or null, is rejected with an ArgumentException.
            var underlyingData = data as FeePolicyData;

            if (underlyingData == null)
            {
                throw new ArgumentException("Data of the wrong type or null.", "data");
            }

            _data = underlyingData;
        }
        #endregion Implement IBusinessObject

        #region One-To-Many part
        /// <summary>
        /// Loaded lazily on first use and cached until InvalidateHourRates is called or the object
        /// is discarded.
        /// </summary>
        private PolicyHourRate HourRates
        {
            get
            {
                if (_hourRates == null)
                {
                    _hourRates = new PolicyHourRate(Id);
                }
                return _hourRates;
            }
        }

        /// <summary>
        /// Drops the cache, including any added, updated or removed rates that were not saved yet,
        /// so the next access reloads from the database.
        /// </summary>
        public void InvalidateHourRates()
        {
            _hourRates = null;
        }

        public HourRate GetHourRate(Guid id)
        {
            return new HourRate(HourRates.Get(id));
        }

        public ICollection<HourRate> GetAllHourRates()
        {
            var result = new List<HourRate>(HourRates.Count);
            foreach (var data in HourRates)
            {
                result.Add(new HourRate(data));
            }
            return result.AsReadOnly();
        }

        public HourRate GetCurrentHourRate()
        {
            if (Type != FeePolicyType.OneHourFee) { throw new InvalidOperationException("Policy is not of type OneHourFee"); }
            // A OneHourFee policy uses a single rate for everyone, so the lookup asks for the
            // general rate stored under the empty employee id.
            return GetCurrentHourRate(Guid.Empty);
        }
        public HourRate GetCurrentHourRate(Guid employeeId)
        {
            return GetHourRate(employeeId, DateTime.Today);
        }

        /// <summary>
        /// Picks the rate with the latest start date on or before the given date, among rates for
        /// this employee and general rates stored with an empty employee id. The test is strictly
        /// later, so when an employee rate and a general rate share a start date, whichever the
        /// collection yields first is kept. Rates dated in the future are ignored until their start
        /// date.
        /// </summary>
        public HourRate GetHourRate(Guid employeeId, DateTime date)
        {
            var bestDateMatch = NorlaniaTypeConverter.DateUnknown;
            HourRateData bestMatch = null;
            foreach (var data in HourRates)
            {
                if (data.EmployeeId.Value == Guid.Empty ||
                    data.EmployeeId.Value == employeeId)
                {
                    if (data.StartDate.Value > bestDateMatch &&
                        data.StartDate.Value <= date)
                    {
                        bestMatch = data;
                        bestDateMatch = data.StartDate.Value;
                    }
                }
            }
            // When no rate qualifies, a new HourRate carrying only the requested employee id is
            // returned instead of null, so callers always get an object.
            if (bestMatch == null)
            {
                return new HourRate() { EmployeeId = employeeId };
            }
            return new HourRate(bestMatch);
        }

        public Guid AddHourRate(Guid employeeId, DateTime startDate, decimal hourFee)
        {
            var data = HourRateCrud.Instance.Create();
            data.PolicyId.Value = Id;
            data.EmployeeId.Value = employeeId;
            data.StartDate.Value = startDate;
            data.HourFee.Value = hourFee;
            // The new rate lives only in the cache until Save is called; the returned id can
            // already be used with UpdateHourRate and RemoveHourRate.
            HourRates.Add(data);
            return data.RecordInformation.Id;
        }

        public void UpdateHourRate(Guid id, Guid employeeId, DateTime startDate, decimal hourFee)
        {
            var data = HourRates.Get(id);
            data.EmployeeId.Value = employeeId;
            data.StartDate.Value = startDate;
            data.HourFee.Value = hourFee;
            HourRates.Update(data);
        }

        public void RemoveHourRate(Guid id)
        {
            HourRates.Remove(id);
        }

        /// <summary>
        /// Fills the cache from a query that already read the rates, without the lazy load that the
        /// HourRates property would do.
        /// </summary>
        internal void AddHourRateFromQuery(HourRateData data)
        {
            if (_hourRates == null)
            {
                _hourRates = new PolicyHourRate(Id);
            }
            _hourRates.AddFromQuery(data);
        }
        #endregion One-To-Many part

        /// <summary>
        /// Calculate office costs based on the date and the policy
        /// </summary>
        /// <param name="date">The date you want to calculate the office costs for</param>
        /// <returns>The percentage of office costs</returns>
        public decimal GetOfficeCosts(DateTime date)
        {
            // Returns zero when office costs are switched off for this policy, without looking up
            // the percentage.
            if (!CalculateOfficeCosts)
            {
                return 0;
            }
            return OfficeCosts.Instance.GetPercentage(date, Id);
        }
        /// <summary>Returns a textual representation of this object.</summary>
        /// <returns>Name of policy.</returns>
        public override string ToString()
        {
            return _data.Name.Value;
        }

        /// <summary>
        /// Produces warnings only and never blocks the delete; the caller decides whether to go on.
        /// </summary>
        public DataValidation DeleteValidation()
        {
            var result = new DataValidation();

            var filter = new CaseFilter();
            filter.FeePolicyId = Id;
            filter.CasePhase = CasePhase.PhaseOpen;
            // Unknown here is used so that both pro deo and paying cases are counted.
            filter.IsProDeo = Trivalent.Unknown;
            var list = new CaseList();
            list.ReadList(filter);
            if (list.Count > 0)
            {
                result.AddMessage(I.P("Er is nog {0} openstaand dossier aan dit tariefbeleid verbonden.", "Er zijn nog {0} openstaande dossiers aan dit tariefbeleid verbonden.", list.Count), DataValidationEnumeration.DataWarning);
            }

            // The same filter and list are reused, with only the phase changed, to count closed
            // cases next.
            filter.CasePhase = CasePhase.PhaseClosed;
            list.ReadList(filter);
            if (list.Count > 0)
            {
                result.AddMessage(I.P("Er is nog {0} gesloten dossier aan dit tariefbeleid verbonden. Dit dossier is mogelijk nog niet geheel uit gedeclareerd.", "Er zijn nog {0} gesloten dossiers aan dit tariefbeleid verbonden. Deze dossiers zijn mogelijk nog niet geheel uit gedeclareerd.", list.Count), DataValidationEnumeration.DataWarning);
            }

            // The plain confirmation question is added only when no case warning was raised, so
            // the user sees either the case counts or this question.
            if (result.Validation == DataValidationEnumeration.DataOK)
            {
                result.AddMessage(I.T("Weet u heel zeker dat u tariefgroep '{0}' wilt verwijderen?", Name), DataValidationEnumeration.DataWarning);
            }

            return result;
        }

        public int CompareTo(object obj)
        {
            // Orders policies by their name text.
            return ToString().CompareTo(obj.ToString());
        }

        public bool Deleted => _data.RecordInformation.Deleted;
    }
}
