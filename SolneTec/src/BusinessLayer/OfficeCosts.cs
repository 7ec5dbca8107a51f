using System;
using System.Linq;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer
{
    /// <summary>
    /// Singleton class to retrieve office costs.
    /// </summary>
    public class OfficeCosts
    {
        private static OfficeCosts _instance;
        private OfficeCostsList _dataCache;

        /// <summary>
        /// Singleton: private constructor.
        /// </summary>
        private OfficeCosts()
        {
            // Clear the cache whenever the office costs data changes.
            OfficeCostsCrud.Instance.DataAdded += delegate { ClearCache(); };
            OfficeCostsCrud.Instance.DataChanged += delegate { ClearCache(); };
            OfficeCostsCrud.Instance.DataRemoved += delegate { ClearCache(); };
        }

        /// <summary>
        /// Singleton property
        /// </summary>
        public static OfficeCosts Instance
        {
            // Created on first access. Construction hooks the crud events, so any added, changed
            // or removed office-cost row drops the cache and the next call rereads everything.
            get { return _instance ?? (_instance = new OfficeCosts()); }
        }

        /// <summary>
        /// Returns the percentage for office costs.
        /// </summary>
        /// <param name="date">Date that the percentage is used.</param>
        /// <param name="feePoliceId">Fee policy to retrieve the percentage for. If the fee police is 00000000-0000-0000-0000-000000000000
        /// then this function will also return 0 percent (as we do not know against which fee police this is).</param>
        /// <returns>Percentage in current date.</returns>
        public decimal GetPercentage(DateTime date, Guid feePoliceId)
        {
            FillCache();

            decimal result = 0;
            DateTime latestDate = DateTime.MinValue;
            
            // Falls back to the rows stored under Guid.Empty when no policy is given or the policy
            // has no rows of its own. If there are no such rows either, the result stays 0.
            Guid checkPolicyId = Guid.Empty;
            if (feePoliceId != Guid.Empty && _dataCache.Any(p => p.FeePolicyId == feePoliceId))
            {
                checkPolicyId = feePoliceId;
            }

            // Find the right item.
            foreach (var p in _dataCache.Where(p => p.FeePolicyId == checkPolicyId))
            {
                // Keeps the row with the latest start date that is not after date. Example: rows
                // starting in January (5) and July (6) give 6 for a September date, 5 for March,
                // and 0 before January. With equal start dates the first row read wins.
                if (date >= p.StartDate && p.StartDate > latestDate)
                {
                    latestDate = p.StartDate;
                    result = p.Percentage;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true if office costs are used somewhere.
        /// </summary>
        public bool OfficeCostsEnabled
        {
            get
            {
                FillCache();
                return _dataCache.Any(p => p.Percentage > 0);
            }
        }

        /// <summary>
        /// Clears the cache. Must be called when new data has arrived.
        /// </summary>
        public void ClearCache()
        {
            _dataCache = null;
        }

        /// <summary>
        /// Fills the cache with all data from the database.
        /// </summary>
        public void FillCache()
        {
            // A null cache means the next call reloads all rows from the database.
            if (_dataCache != null)
            {
                return;
            }

            var list = new OfficeCostsList();
            list.ReadAll();
            _dataCache = list;
        }
    }
}
