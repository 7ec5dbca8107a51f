using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;

namespace SolneTec.DatabaseLayer.DataQueryReaders
{
    /// <summary>
    /// Reads the ActivityClientAndRelationship query that gets Activities or Clients together with the information from the relationship table
    /// </summary>
    class ActivityClientAndRelationshipReader : ManyToManyRelationshipReader
    {
        private static ActivityClientAndRelationshipReader _instance;

        /// <summary>
        /// Singleton pattern
        /// </summary>
        private ActivityClientAndRelationshipReader()
        {
            // These inherited fields tell the base reader which query and relationship table to
            // use.
            _queryName = "ActivityClientAndRelationship";
            _crudRelationship = ActivityClientRelationshipCrud.Instance;
        }

        /// <summary>
        /// The Singleton instance
        /// </summary>
        public static ActivityClientAndRelationshipReader Instance
        {
            get
            {
                // Created on first access and reused afterwards.
                if(_instance == null)
                {
                    _instance = new ActivityClientAndRelationshipReader();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Gets all the Activities for a Client, along with their relationship information
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public ICollection<ManyToManyRelationshipReader.DataWithRelationship> GetActivitiesByClientId(Guid clientId)
        {
            ActivityClientRelationshipFilter filter = new ActivityClientRelationshipFilter();
            filter.ClientId = clientId;

            // The second argument selects which side of the relationship is returned with each
            // relationship row.
            return GetRelationship(filter, ActivityCrud.Instance);
        }

        /// <summary>
        /// Gets all the Clients for an Activity, along with their relationship information
        /// </summary>
        /// <param name="activityId"></param>
        /// <returns></returns>
        public ICollection<ManyToManyRelationshipReader.DataWithRelationship> GetClientsByActivityId(Guid activityId)
        {
            ActivityClientRelationshipFilter filter = new ActivityClientRelationshipFilter();
            filter.ActivityId = activityId;

            return GetRelationship(filter, ClientCrud.Instance);
        }

        public ICollection<ManyToManyRelationshipReader.DataWithRelationship> GetNonBilledActivitiesByClientAndCaseId(Guid clientId, Guid caseId, DateTime periodEnd)
        {
            ActivityFilter activityFilter = new ActivityFilter();
            activityFilter.IgnoreCaseIndex = true;
            activityFilter.CaseId = caseId;
            activityFilter.ToDate = periodEnd;

            ActivityClientRelationshipFilter relationshipFilter = new ActivityClientRelationshipFilter();
            relationshipFilter.ClientId = clientId;
            relationshipFilter.IsBilled = false;

            // Both filters are combined in one FilterCollection so they apply to the same query.
            // The activity side is limited by case and ToDate = periodEnd, and the relationship
            // side by client and IsBilled = false.
            Norlania.DataAccess.AbstractClasses.FilterCollection filter = new Norlania.DataAccess.AbstractClasses.FilterCollection();
            filter.AddFilter(activityFilter);
            filter.AddFilter(relationshipFilter);

            return GetRelationship(filter, ActivityCrud.Instance);
        }

    }
}
