/*
 * Holds in-memory copies of hour rates, fee policies and the case-to-policy mapping read from the
 * database, and answers rate and billable-amount queries from them. The single instance is created
 * lazily through Instance. Its constructor loads all three maps in parallel and subscribes to
 * change events: hour-rate or fee-policy changes reload everything, while a case change only drops
 * the case map, which GetFeePolicyByCaseId reloads on next use. Each fill method builds a fresh
 * collection and then replaces its field in one assignment. CalculateBillableAmount combines
 * GetHourRate and GetReductionRate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.Library.DataStructure;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer
{
    /// <summary>
    /// Keeps track of the fee policy and the accompanying data. (HourRates)
    /// </summary>
    public class FeePolicyCache
    {
        /// <summary>
        /// Set only inside the lock in Instance, so the constructor, which loads the maps and
        /// attaches the event handlers, runs once.
        /// </summary>
        private static FeePolicyCache _instance = null;
        private static readonly object _mutex = new object();
        /// <summary>
        /// Hour rates grouped by policy id and employee id; entries under an employee id of
        /// Guid.Empty are the policy's default rates, which GetHourRate merges with each employee's
        /// own rates.
        /// </summary>
        private IMatrixDictionary<Guid, Guid, List<HourRateData>> _cacheHourRates;
        private IDictionary<Guid, DatabaseLayer.DataTypes.FeePolicyData> _cacheFeePolicies;
        /// <summary>
        /// Case id to fee policy id; the CaseChanged handler sets it to null and
        /// GetFeePolicyByCaseId rebuilds it on demand.
        /// </summary>
        private IDictionary<Guid, Guid> _cacheKeyCaseIdValuePolicyId;

        private FeePolicyCache()
        {
            RefreshCache();
            // Rate and policy changes reload all three maps, while a case change only discards the
            // case map so the next case lookup reads it again.
            DataChangedEventListener.Instance.HourRateChanged += delegate { RefreshCache(); };
            DataChangedEventListener.Instance.FeePolicyChanged += delegate { RefreshCache(); };
            DataChangedEventListener.Instance.CaseChanged += delegate { _cacheKeyCaseIdValuePolicyId = null; };
        }

        public void RefreshCache()
        {
            // The three loads are independent and each writes only its own field, so they run
            // concurrently; Invoke returns once all have finished.
            System.Threading.Tasks.Parallel.Invoke(
                new Action(FillCacheHourRates),
                new Action(FillCacheFeePolicies),
                new Action(FillCacheCaseIdPolicyId)
            );
        }

        private void FillCacheHourRates()
        {
            // Built in a local and assigned at the end, so readers keep using the previous map
            // until the new one is complete.
            IMatrixDictionary<Guid, Guid, List<HourRateData>> cacheHourRates = new MatrixDictionary<Guid, Guid, List<HourRateData>>();
            foreach (HourRateData hrt in DatabaseLayer.DataCrud.HourRateCrud.Instance.ReadList())
            {
                Guid key = hrt.PolicyId.Value;
                Guid valueKey = hrt.EmployeeId.Value;
                // A (policy, employee) pair seen for the first time gets a new list, and later
                // rates for the same pair are appended to it.
                List<HourRateData> lst = cacheHourRates.Get(key, valueKey);
                if (lst == null)
                {
                    lst = new List<HourRateData>();
                    lst.Add(hrt);
                    cacheHourRates.Put(key, valueKey, lst);
                }
                else
                {
                    lst.Add(hrt);
                }
            }
            _cacheHourRates = cacheHourRates;
        }

        private void FillCacheFeePolicies()
        {
            IDictionary<Guid, DatabaseLayer.DataTypes.FeePolicyData> cacheFeePolicies = new Dictionary<Guid, DatabaseLayer.DataTypes.FeePolicyData>();
            // Deleted policies are loaded too, so a case that still references one keeps resolving
            // to it and to its reduction rate.
            foreach (DatabaseLayer.DataTypes.FeePolicyData p in DatabaseLayer.DataCrud.FeePolicyCrud.Instance.ReadListIncludingDeletedRecords())
            {
                cacheFeePolicies.Add(p.RecordInformation.Id, p);
            }
            _cacheFeePolicies = cacheFeePolicies;
        }

        private void FillCacheCaseIdPolicyId()
        {
            IDictionary<Guid, Guid> cacheKeyCaseIdValuePolicyId = new Dictionary<Guid, Guid>();

            using (Norlania.DataAccess.DataCommands.IDbSelectCommand cmd = Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.GetSelectDataCommand())
            {
                cmd.TableName = "Cases";
                cmd.AddField("CasesGUID");
                cmd.AddField("CasesFeePolicyGUID");
                cmd.Execute();

                while (cmd.Read())
                {
                    // Each case contributes one pair; Dictionary.Add throws on a repeated case id,
                    // which would abort the fill.
                    cacheKeyCaseIdValuePolicyId.Add(cmd.GetGuid("CasesGUID"), cmd.GetGuid("CasesFeePolicyGUID"));
                }
            }
            _cacheKeyCaseIdValuePolicyId = cacheKeyCaseIdValuePolicyId;
        }

        #region INquery

        public static FeePolicyCache Instance
        {
            get
            {
                // The outer test skips locking once the instance exists; the inner test stops two
                // threads that both saw null from each building an instance.
                if (_instance == null)
                {
                    lock (_mutex)
                    {
                        if (_instance == null)
                        {
                            _instance = new FeePolicyCache();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion

        public decimal GetHourRate(Guid feePolicyId, Guid employeeId, DateTime date)
        {
            ICollection<HourRateData> allHourRates = Norlania.Library.DataTypes.CollectionTools<HourRateData>.Union(
                _cacheHourRates.Get(feePolicyId, employeeId),
                _cacheHourRates.Get(feePolicyId, Guid.Empty));

            // collection might be null or empty
            if (allHourRates == null || allHourRates.Count == 0)
            {
                return 0;
            }

            DateTime prevdate = new DateTime(0);
            decimal fee = 0;

            // Keeps the rate with the latest start date on or before date, whatever the list
            // order: with rates from 1 Jan at 100 and 1 Jul at 120, 1 Mar yields 100 and 1 Aug
            // yields 120. Among equal start dates the first one seen wins, and if no rate has
            // started yet the result stays 0.
            foreach (HourRateData h in allHourRates)
            {
                if ((h.StartDate.Value > prevdate) && (date >= h.StartDate.Value))
                {
                    prevdate = h.StartDate.Value;
                    fee = h.HourFee.Value;
                }
            }
            return fee;
        }

        public decimal CalculateBillableAmount(Guid feePolicyId, Guid employeeId, DateTime date, int minutes, decimal factor, bool takeReductionIntoAccount = true)
        {
            decimal hourRate = GetHourRate(feePolicyId, employeeId, date);
            decimal reductionRate = takeReductionIntoAccount == true ? GetReductionRate(feePolicyId) : 0.0M;
            // Example: 90 minutes at 100 per hour with reduction 0.1 and factor 1 gives 1.5 × 100
            // × 0.9 × 1 = 135.
            return ((decimal)minutes / new decimal(60)) * hourRate * (1.0M - reductionRate) * factor;
        }

        public decimal GetReductionRate(Guid feePolicyId)
        {
            if (_cacheFeePolicies.ContainsKey(feePolicyId))
            {
                return _cacheFeePolicies[feePolicyId].ReductionRate.Value;
            }
            else
            {
                return 0.0M;
            }
        }

        public Entities.FeePolicy GetFeePolicyById(Guid feePolicyId)
        {
            if (_cacheFeePolicies.ContainsKey(feePolicyId))
            {
                return new Entities.FeePolicy(_cacheFeePolicies[feePolicyId]);
            }
            else
            {
                return null;
            }
        }

        public Entities.FeePolicy GetFeePolicyByCaseId(Guid caseId)
        {
            // Read once into a local so the lookup uses one map even if CaseChanged sets the field
            // to null meanwhile.
            IDictionary<Guid, Guid> caseIdPolicyId = _cacheKeyCaseIdValuePolicyId;
            if (caseIdPolicyId == null)
            {
                FillCacheCaseIdPolicyId();
                caseIdPolicyId = _cacheKeyCaseIdValuePolicyId;
            }
            Guid feePolicyId;
            DatabaseLayer.DataTypes.FeePolicyData feePolicyData;
            // Returns null when the case is unknown or its policy id has no entry in the fee
            // policy map.
            if (
                caseIdPolicyId.TryGetValue(caseId, out feePolicyId) &&
                _cacheFeePolicies.TryGetValue(feePolicyId, out feePolicyData))
            {
                return new Entities.FeePolicy(feePolicyData);
            }
            else
            {
                return null;
            }
        }
    }
}
