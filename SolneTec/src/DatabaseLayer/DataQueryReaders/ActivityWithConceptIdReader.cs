/*
 * Reads the ActivitiesWithConceptId query into a dictionary of Activity objects keyed by the
 * concept-activity record id. The first two overloads both end in
 * ReadQuery(ConceptActivityFilter): one runs it with no filter and the other filters on a single
 * concept id. Field lists from both ActivityCrud and ConceptActivityCrud go on one command, so
 * each row holds the activity data and the concept-activity GUID.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.DataCommands;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
namespace SolneTec.DatabaseLayer.DataQueryReaders
{
    public static class ActivityWithConceptIdReader
    {
        public const string QUERY_NAME = "ActivitiesWithConceptId";

        public static IDictionary<Guid, Activity> ReadQuery()
        {
            return ReadQuery((ConceptActivityFilter)null);
        }

        public static IDictionary<Guid, Activity> ReadQuery(Guid conceptId)
        {
            // The concept id is given to the filter through its InvoiceId property.
            return ReadQuery(new ConceptActivityFilter() { InvoiceId = conceptId });
        }

        /// <summary>
        /// A null filter adds no where clauses, so every row of the query is read. Dictionary.Add
        /// throws if two rows carry the same concept-activity GUID.
        /// </summary>
        public static IDictionary<Guid, Activity> ReadQuery(ConceptActivityFilter filter)
        {
            Dictionary<Guid, Activity> activities = new Dictionary<Guid, Activity>();

            using (IDbSelectCommand readActivityCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                readActivityCommand.TableName = QUERY_NAME;

                ActivityCrud.Instance.SetRecordInformationFields(readActivityCommand);
                ActivityCrud.Instance.SetDataFields(readActivityCommand);

                ConceptActivityCrud.Instance.SetRecordInformationFields(readActivityCommand);
                ConceptActivityCrud.Instance.SetDataFields(readActivityCommand);

                if (filter != null) filter.SetWhereClauses(readActivityCommand);

                readActivityCommand.Execute();

                while (ActivityCrud.Instance.ReadFromSelectCommand(readActivityCommand, out var data))
                {
                    // The key column is the ConceptActivity table name plus "GUID", not the
                    // activity's own id.
                    Guid conceptActivityId = readActivityCommand.GetGuid(ConceptActivityCrud.Instance.TableName + "GUID"); ;
                    Activity activity = new Activity(data);

                    activities.Add(conceptActivityId, activity);
                }

                return activities;
            }
        }
    }
}
