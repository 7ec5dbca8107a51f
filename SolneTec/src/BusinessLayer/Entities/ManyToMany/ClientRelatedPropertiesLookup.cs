/*
 * Looks up per-client factors for activities and disbursements. Each Get call loads the client's
 * relationship records through the matching CRUD singleton and indexes them by activity or
 * disbursement id. It then returns the stored Percentage, or 1 when no record matches. The two
 * paths run in parallel and share no state except the lazily created singleton, so every call
 * reads the relationship records again. While indexing, a record for another client stops the
 * lookup with InvalidOperationException. A second record for the same activity or disbursement is
 * left out after a modal message box names the client, the item and its case.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Norlania.Library;
using Internationalization;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.ManyToMany
{
    public class ClientRelatedPropertiesLookup
    {
        static ClientRelatedPropertiesLookup()
        {
            _instance = null;
        }

        private ClientRelatedPropertiesLookup()
        {
        }

        private static ClientRelatedPropertiesLookup _instance;
        /// <summary>
        /// Created on first access. The private constructor leaves Instance as the only way to get
        /// an object.
        /// </summary>
        public static ClientRelatedPropertiesLookup Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ClientRelatedPropertiesLookup();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Example: if the client has a relationship to activityId with Percentage 0.5, the result
        /// is 0.5. With no relationship for that activity the result is 1.
        /// </summary>
        public decimal GetActivityClientFactor(Guid clientId, Guid activityId)
        {
            ActivityClientRelationship activityClientRelationship;

            // The dictionary is rebuilt on every call, so repeated lookups for the same client
            // repeat the ReadList call.
            if (InitializeActivityRelationshipList(clientId).TryGetValue(activityId, out activityClientRelationship))
            {
                return activityClientRelationship.Percentage.Value;
            }
            else
            {
                return 1;
            }
        }

        public decimal GetDisbursementClientFactor(Guid clientId, Guid disbursementId)
        {
            DisbursementClientRelationship disbursementClientRelationship;

            if (InitializeDisbursementRelationshipList(clientId).TryGetValue(disbursementId, out disbursementClientRelationship))
            {
                return disbursementClientRelationship.Percentage.Value;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Maps ActivityId to the client's relationship record. When two records share an
        /// ActivityId, the first one read is kept.
        /// </summary>
        private Dictionary<Guid, ActivityClientRelationship> InitializeActivityRelationshipList(Guid clientId)
        {
            var ret = new Dictionary<Guid, ActivityClientRelationship>();

            var filter = new ActivityClientRelationshipFilter();
            filter.ClientId = clientId;

            foreach (ActivityClientRelationship activityClientRelationship in ActivityClientRelationshipCrud.Instance.ReadList(filter))
            {
                // Checks that the filter returned only rows for this client. Any other row aborts
                // the whole lookup instead of yielding a factor from another client's record.
                if (activityClientRelationship.ClientId.Value != clientId)
                {
                    throw new InvalidOperationException();
                }
                try
                {
                    // Dictionary.Add throws ArgumentException on a duplicate key, and that is how
                    // a duplicate relationship is detected. The catch keeps the earlier entry and
                    // lets the loop continue.
                    ret.Add(activityClientRelationship.ActivityId.Value, activityClientRelationship);
                }
                catch (ArgumentException)
                {
                    // The activity and the client are loaded only to fill in the message.
                    // MessageBox.Show blocks until the user closes it, so each duplicate pauses
                    // the lookup once.
                    var activity = new Activity(activityClientRelationship.ActivityId.Value);
                    MessageBox.Show(I.T("Dubbele relatie-tijdregel relatie.") + Environment.NewLine + I.T("Relatie {0} is reeds gekoppeld aan tijdregel {1} ({2} min) in dossier {3}.", new Client(clientId).FullName, activity.Description, activity.Duration, activity.Case.Name) + Environment.NewLine + I.T("Verwijder deze relatie uit de tijdregel en het bijbehorende dossier."));
                }
            }

            return ret;
        }

        /// <summary>
        /// Follows the same flow as the activity version, keyed by DisbursementId. The message
        /// shows the disbursement amount formatted with its currency symbol.
        /// </summary>
        private Dictionary<Guid, DisbursementClientRelationship> InitializeDisbursementRelationshipList(Guid clientId)
        {
            var ret = new Dictionary<Guid, DisbursementClientRelationship>();

            var filter = new DisbursementClientRelationshipFilter();
            filter.ClientId = clientId;

            foreach (DisbursementClientRelationship disbursementClientRelationship in DisbursementClientRelationshipCrud.Instance.ReadList(filter))
            {
                if (disbursementClientRelationship.ClientId.Value != clientId)
                {
                    throw new InvalidOperationException();
                }
                try
                {
                    // For a duplicate DisbursementId the first record stays in the map and the
                    // later one is only reported.
                    ret.Add(disbursementClientRelationship.DisbursementId.Value, disbursementClientRelationship);
                }
                catch (ArgumentException)
                {
                    var disbursement = new Disbursement(disbursementClientRelationship.DisbursementId.Value);
                    MessageBox.Show(I.T("Dubbele relatie-verschot relatie.") + Environment.NewLine + I.T("Relatie {0} is reeds gekoppeld aan verschot {1} van {2} in dossier {3}.", new Client(clientId).FullName, disbursement.Description, GlobalMethods.MoneyToPrintableStringWithCurrencySymbol(disbursement.Amount), disbursement.Case.Name) + Environment.NewLine + I.T("Verwijder deze relatie uit het verschot en het bijbehorende dossier."));
                }
            }

            return ret;
        }
    }
}
