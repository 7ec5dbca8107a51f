/*
 * Loads the HourRateData records of one policy through HourRateCrud, filtered by the policy id
 * given to the constructor.
 */
using System;
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.OneToMany
{
    internal class PolicyHourRate : GenericOneToMany<HourRateData>
    {
        /// <summary>
        /// Private, so an instance always carries its policy id, crud and filter.
        /// </summary>
        private PolicyHourRate()
        {
        }

        public PolicyHourRate(Guid policyId)
        {
            _oneId = policyId;

            _crud = HourRateCrud.Instance;

            _filter = new HourRateFilter();
            ((HourRateFilter)_filter).PolicyId = policyId;
        }
    }
}
