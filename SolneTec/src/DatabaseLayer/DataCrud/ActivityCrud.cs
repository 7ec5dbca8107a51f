/*
 * Provides the single shared data-access object for the Activities table and adds two batch
 * maintenance jobs on top of the generic Crud operations. ResetIsBilled recomputes each activity's
 * billed fraction from its client split rows in two SQL updates, and the second update turns NULL
 * results into 0. ResetInsolvencyStatus first fills missing retainer request dates from the linked
 * report. It then reads every activity of cases with type 2, compares its stored status with one
 * derived from reports, retainer requests and invoices, and writes only the changed ones in groups
 * of 20. Both jobs bracket their work with ProcessStarted and ProcessFinished and report their
 * steps through ProgressMessage.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library;
using System;
using System.Collections.Generic;
using System.Linq;
using SolneTec.BusinessLayer;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud{

    /// <summary>
    /// Implements IProgressMessenger, so a caller can subscribe to the start, finish and progress
    /// events before starting a job. All three events are raised with this instance as sender and
    /// null arguments.
    /// </summary>
    internal class ActivityCrud : Crud<ActivityData>, IProgressMessenger{
        #region Fields and attributes
        /// <summary>
        /// Holds the one instance created by Instance; because the constructor is private, no other
        /// instance can be made outside this class.
        /// </summary>
        private static ActivityCrud _instance = null;
        #endregion

        #region Properties
        /// <summary>
        /// Hides the base class's Instance member with new, so access through ActivityCrud returns
        /// this type. The instance is created on first read and reused afterwards.
        /// </summary>
        public new static ActivityCrud Instance{
            get{
                if (_instance == null){
                    _instance = new ActivityCrud();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Also serves as the prefix for column names built below, such as ActivitiesGUID.
        /// </summary>
        public override string TableName => "Activities";

        /// <summary>
        /// Backing field for ProgressMessage; it stays empty until a job sets its first step
        /// message.
        /// </summary>
        private string _progressMessage = string.Empty;
        #endregion

        private ActivityCrud() {
        }

        #region Operations
        /// <summary>
        /// Corrigeert de is_gedeclareerd status van de verstuurde tijdregels.
        /// </summary>
        /// <param name="activityIds">De tijdregels waarvan de is_gedeclareerd status gecontroleerd en eventueel moet worden bijgewerkt. Als er geen tijdregel-id's zijn opgegeven worden alle tijdregels gecontroleerd.</param>
        public void ResetIsBilled(ICollection<Guid> activityIds) {
            // An empty collection means there is nothing to check and returns before any event is
            // raised, while null means every activity, so callers must not mix the two up.
            if (activityIds != null && activityIds.Count == 0) {
                return;
            }

            OnProcessStarted();
            try {
                ProgressMessage = Internationalization.I.T("Bezig met opbouwen van database opdrachten.");

                // Only used to read the IsBilled field's DatabaseField, which is appended to the
                // table name to form the column name in the cleanup step.
                ActivityData tmpActivity = new ActivityData();
                string subQuery;
                // Builds, but never executes, a correlated subquery: ActivitiesGUID refers to the
                // row of the outer update, so each activity gets the sum of the percentages of its
                // billed, not deleted client rows. Only its CommandText is kept.
                using (IDbSelectCommand tmpSubCommand = DataCommandFactory.Instance.GetSelectDataCommand()) {
                    tmpSubCommand.TableName = @"ActivityForClient";
                    tmpSubCommand.AddSum("ActivityForClientPercentage");
                    tmpSubCommand.Where.AddWhere("ActivityForClientActivityGUID=ActivitiesGUID");
                    tmpSubCommand.Where.AddWhere("ActivityForClientIsBilled", true);
                    tmpSubCommand.Where.AddWhere("ActivityForClientIsDeleted", false);
                    tmpSubCommand.AddGroupByField("ActivityForClientActivityGUID");
                    subQuery = tmpSubCommand.CommandText;
                }

                // Bijwerken van is_gedeclareerd status
                // welke aangeduid wordt met een cijfer (de waarde) tussen 0 en 1 (de som van alle tussenbedragen)
                using (IDbUpdateCommand tmpCommand = DataCommandFactory.Instance.GetUpdateDataCommand()) {
                    tmpCommand.TableName = @"Activities";
                    // Sets the column to the subquery result. Example: an activity split 0.6 and
                    // 0.4 over two clients, with only the first billed, gets 0.6. With no billed
                    // client row the subquery returns no row, which SQL turns into NULL.
                    tmpCommand.AddValue($"ActivitiesIsBilled=({subQuery})");
                    // Without ids the update has no GUID filter and rewrites every activity.
                    if (activityIds != null) {
                        tmpCommand.Where.AddWhere($"{this.TableName}GUID", activityIds);
                    }

                    ProgressMessage = Internationalization.I.T("Bezig met bepalen van tijdregel status 'is gedeclareerd'.");

                    tmpCommand.Execute();
                }


                // cleanup
                using (IDbUpdateCommand tmpCommand = DataCommandFactory.Instance.GetUpdateDataCommand()) {
                    tmpCommand.TableName = TableName;
                    tmpCommand.AddValue($"{this.TableName}{tmpActivity.IsBilled.DatabaseField}", 0M);

                    // Must run after the update above: it turns the NULLs left for activities
                    // without billed client rows into 0, limited to the same ids, so every checked
                    // activity ends up with a number.
                    tmpCommand.Where.AddWhereIsNull($"{this.TableName}{tmpActivity.IsBilled.DatabaseField}");
                    if (activityIds != null) {
                        tmpCommand.Where.AddWhere($"{this.TableName}GUID", activityIds);
                    }

                    tmpCommand.Execute();
                }

            } finally {
                // Raised in finally so that ProcessFinished always follows ProcessStarted, even
                // when a command throws; the exception still propagates to the caller.
                OnProcessFinished();
            }
        }

        /// <summary>
        /// Corrigeert de is_gedeclareerd status van de verstuurde tijdregels.
        /// </summary>
        /// <param name="activityId">De tijdregel waarvan de is_gedeclareerd status gecontroleerd en eventueel moet worden bijgewerkt. Als er geen tijdregel-id is opgegeven worden alle tijdregels gecontroleerd.</param>
        public void ResetIsBilled(Guid activityId) {
            // Guid.Empty stands for all activities and is passed on as null; any other id is
            // wrapped in a one-item collection.
            if (activityId == Guid.Empty) {
                this.ResetIsBilled(null as ICollection<Guid>);
            } else {
                ICollection<Guid> tmpActivityIds = new System.Collections.ObjectModel.Collection<Guid>();
                tmpActivityIds.Add(activityId);
                this.ResetIsBilled(tmpActivityIds);
            }
        }

        /// <summary>
        /// Fills missing begin and end dates of retainer requests, then recomputes the insolvency
        /// status of the activities. The change event is raised in the finally block, so
        /// listeners are notified even when an update fails.
        /// </summary>
        public void ResetInsolvencyStatus() {
            OnProcessStarted();
            try {
                ProgressMessage = Internationalization.I.T("Bezig met zetten van faillissementsfase ...");

                // Begin dates are filled before end dates, and both before the status query,
                // because that query matches retainer requests by date range. A comparison with a
                // missing date fails, so such a request would match no activity.
                this.SetRecofaRetainerRequestsBeginDateIfNull();
                this.SetRecofaRetainerRequestsEndDateIfNull();
                this.SetActivitiesInsolvencyStatus();
            } finally {
                OnProcessFinished();
                DataChangedEventListener.Instance.RaiseActivityChangeEvent(this);
            }
        }

        /// <summary>
        /// Reads the stored and derived status of every activity in cases of type 2, collects the
        /// ids whose status differs grouped by the derived status, and then writes each group.
        /// </summary>
        private void SetActivitiesInsolvencyStatus() {
            // Pre-seeded with the four values the CASE expression can return, so the lookup below
            // always finds a key.
            Dictionary<int, List<Guid>> tmpListOfGuidsPerStatus = new Dictionary<int, List<Guid>>() {
                { 1, new List<Guid>() },
                { 2, new List<Guid>() },
                { 3, new List<Guid>() },
                { 4, new List<Guid>() }
            };

            using (IDbSelectCommand tmpCommand = DataCommandFactory.Instance.GetSelectDataCommand()) {
                string tmpSql = this.GetSqlSelectCurrentAndCorrectInsolvencyStatus();
                tmpCommand.Execute(tmpSql);

                while (tmpCommand.Read()) {
                    int tmpCurrentStatus = tmpCommand.GetInteger("CurrentStatus");
                    int tmpCorrectStatus = tmpCommand.GetInteger("CorrectStatus");

                    // Activities already at the right status are skipped, so only changed rows are
                    // written.
                    if (tmpCorrectStatus != tmpCurrentStatus) {
                        Guid tmpGuid = tmpCommand.GetGuid("ActivitiesGUID");
                        tmpListOfGuidsPerStatus[tmpCorrectStatus].Add(tmpGuid);
                    }
                }
            }

            // The updates start after the select command's using block has ended, so all reading
            // is finished before any write.
            for (int tmpNewStatus = 1; tmpNewStatus <= 4; tmpNewStatus++) {
                this.UpdateInsolvencyStatus(tmpNewStatus, tmpListOfGuidsPerStatus[tmpNewStatus]);
            }
        }

        /// <summary>
        /// Writes one status to at most 20 ids per command, then calls itself with the rest.
        /// Example: 45 ids give commands for 20, 20 and 5, and the fourth call sees an empty
        /// sequence and returns. The recursion depth grows by one for every 20 ids.
        /// </summary>
        private void UpdateInsolvencyStatus(int newStatus, IEnumerable<Guid> activityIds) {
            // Any is evaluated on the Skip chain built by the earlier calls, so the end condition
            // is an empty remainder.
            if (!activityIds.Any()) {
                return;
            }

            using (IDbUpdateCommand tmpCommand = DataCommandFactory.Instance.GetUpdateDataCommand()) {
                tmpCommand.TableName = @"Activities";
                tmpCommand.AddValue(@"ActivitiesInsolvencyStatus", newStatus);
                tmpCommand.Where.AddWhere("ActivitiesGUID", activityIds.Take(20));
                tmpCommand.Execute();
            }

            this.UpdateInsolvencyStatus(newStatus, activityIds.Skip(20));
        }

        /// <summary>
        /// The CASE takes the highest stage found. A linked invoice that is not a concept, deleted
        /// or credited gives 4; otherwise a retainer request whose date range includes the activity
        /// date gives 3; otherwise such a report gives 2; otherwise 1. Example: an activity dated
        /// inside a report's range with no matching retainer request gets 2. Range bounds are
        /// inclusive, and because of the inner join only cases with CasesType 2 are read.
        /// </summary>
        private string GetSqlSelectCurrentAndCorrectInsolvencyStatus() {
            return @"
SELECT      ActivitiesGUID, 
            ActivitiesInsolvencyStatus AS CurrentStatus,
            
            CASE WHEN InvoicesGUID                  IS NOT NULL THEN 4
                 WHEN RecofaRetainerRequestsGUID    IS NOT NULL THEN 3
                 WHEN RecofaReportsGUID             IS NOT NULL THEN 2
                                                                ELSE 1
            END AS CorrectStatus,
            CasesGUID,
            CasesNumber,
            RecofaReportsGUID,
            RecofaRetainerRequestsGUID,
            InvoicesGUID
FROM        Activities
INNER JOIN  Cases
    ON      ActivitiesCaseGUID=CasesGUID 
    AND     CasesType=2  
LEFT JOIN   RecofaReports 
    ON      RecofaReportsCaseGUID=CasesGUID 
    AND     ActivitiesDate>=RecofaReportsBeginDate
    AND     ActivitiesDate<=RecofaReportsEndDate
    AND     RecofaReportsIsDeleted=0 
LEFT JOIN   RecofaRetainerRequests 
    ON      RecofaRetainerRequestsCaseGUID=CasesGUID
    AND     ActivitiesDate>=RecofaRetainerRequestsBeginDate
    AND     ActivitiesDate<=RecofaRetainerRequestsEndDate
    AND     RecofaRetainerRequestsIsDeleted=0
LEFT JOIN   Invoices 
    ON      InvoicesRecofaRetainerRequestGUID=RecofaRetainerRequestsGUID 
    AND     InvoicesIsConcept=0 
    AND     InvoicesIsDeleted=0 
    AND     InvoicesIsCredited=0";
        }

        /// <summary>
        /// Copies the end date of the not deleted report of the same case whose number equals the
        /// request's FirstReport into requests that have no end date. Requests that already have a
        /// date are left as they are.
        /// </summary>
        private void SetRecofaRetainerRequestsEndDateIfNull() {
            using (IDbUpdateCommand tmpCommand = DataCommandFactory.Instance.GetUpdateDataCommand()) {
                tmpCommand.TableName = "RecofaRetainerRequests, RecofaReports";
                tmpCommand.AddValue("RecofaRetainerRequestsEndDate=RecofaReportsEndDate");
                tmpCommand.Where.AddWhereIsNull("RecofaRetainerRequestsEndDate");
                tmpCommand.Where.AddWhere("RecofaRetainerRequestsCaseGUID=RecofaReportsCaseGUID");
                tmpCommand.Where.AddWhere("RecofaRetainerRequestsFirstReport=RecofaReportsNumber");
                tmpCommand.Where.AddWhere("RecofaReportsIsDeleted", false);
                tmpCommand.Execute();
            }
        }

        /// <summary>
        /// Works like the end date variant, but for the begin date.
        /// </summary>
        private void SetRecofaRetainerRequestsBeginDateIfNull() {
            using (IDbUpdateCommand tmpCommand = DataCommandFactory.Instance.GetUpdateDataCommand()) {
                tmpCommand.TableName = "RecofaRetainerRequests, RecofaReports";
                tmpCommand.AddValue("RecofaRetainerRequestsBeginDate=RecofaReportsBeginDate");
                tmpCommand.Where.AddWhereIsNull("RecofaRetainerRequestsBeginDate");
                tmpCommand.Where.AddWhere("RecofaRetainerRequestsCaseGUID=RecofaReportsCaseGUID");
                tmpCommand.Where.AddWhere("RecofaRetainerRequestsFirstReport=RecofaReportsNumber");
                tmpCommand.Where.AddWhere("RecofaReportsIsDeleted", false);
                tmpCommand.Execute();
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised with null EventArgs, so handlers must not rely on the argument.
        /// </summary>
        public event EventHandler ProcessFinished;
        private void OnProcessFinished() {
            if (this.ProcessFinished != null) {
                this.ProcessFinished(this, null);
            }
        }

        public event EventHandler ProcessStarted;
        private void OnProcessStarted() {
            if (this.ProcessStarted != null) {
                this.ProcessStarted(this, null);
            }
        }

        /// <summary>
        /// Every assignment raises ProgressMessageChanged, even when the text is unchanged.
        /// </summary>
        public string ProgressMessage {
            get => _progressMessage;
            set {
                _progressMessage = value;
                this.OnProgressMessageChanged();
            }
        }
        public event EventHandler ProgressMessageChanged;
        private void OnProgressMessageChanged() {
            if (this.ProgressMessageChanged != null) {
                this.ProgressMessageChanged(this, null);
            }
        }
        #endregion
    }
}
