/*
 * Provides the shared data-access object for the Disbursements table and recomputes each
 * disbursement's billed fraction from its DisbursementForClient rows. A correlated subquery sums
 * the percentages of billed, not deleted client rows, and one update stores that sum. A second
 * update then replaces the NULL left where no billed row exists with 0. No progress events are
 * raised here.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud{
    internal class DisbursementCrud : Crud<DisbursementData> {
        private static DisbursementCrud _instance;

        private DisbursementCrud() {
        }

        public static DisbursementCrud Instance {
            get {
                if (_instance == null) {
                    _instance = new DisbursementCrud();
                }
                return _instance;
            }
        }

        public override string TableName => @"Disbursements";

        /// <summary>
        /// Hides a base member of the same name with new. Guid.Empty means all disbursements and is
        /// passed on as null; any other id goes into a one-item collection.
        /// </summary>
        public new void ResetIsBilled(Guid disbursementId) {
            if (disbursementId == Guid.Empty) {
                this.ResetIsBilled(null as ICollection<Guid>);
            } else {
                ICollection<Guid> tmpActivityIds = new System.Collections.ObjectModel.Collection<Guid>();
                tmpActivityIds.Add(disbursementId);
                this.ResetIsBilled(tmpActivityIds);
            }
        }

        /// <summary>
        /// An empty collection returns at once, while null checks every disbursement.
        /// </summary>
        public void ResetIsBilled(ICollection<Guid> disbursementIds) {
            if (disbursementIds != null && disbursementIds.Count == 0) {
                return;
            }

            DisbursementData tmpDisbursement = new DisbursementData();
            string subQuery;
            // The subquery is only rendered to text, and DisbursementsGUID binds to the outer
            // update's row. Example: shares of 0.5 and 0.5 with one of them billed give 0.5.
            using (IDbSelectCommand tmpSubCommand = DataCommandFactory.Instance.GetSelectDataCommand()) {
                tmpSubCommand.TableName = @"DisbursementForClient";
                tmpSubCommand.AddSum("DisbursementForClientPercentage");
                tmpSubCommand.Where.AddWhere("DisbursementForClientDisbursementGUID=DisbursementsGUID");
                tmpSubCommand.Where.AddWhere("DisbursementForClientIsBilled=1");
                tmpSubCommand.Where.AddWhere("DisbursementForClientIsDeleted=0");
                tmpSubCommand.AddGroupByField("DisbursementForClientDisbursementGUID");
                subQuery = tmpSubCommand.CommandText;
            }

            // Bijwerken van is_gedeclareerd status
            // welke aangeduid wordt met een cijfer (de waarde) tussen 0 en 1 (de som van alle tussenbedragen)
            using (IDbUpdateCommand tmpCommand = DataCommandFactory.Instance.GetUpdateDataCommand()) {
                tmpCommand.TableName = @"Disbursements";
                tmpCommand.AddValue($"DisbursementsIsBilled=({subQuery})");
                if (disbursementIds != null) {
                    tmpCommand.Where.AddWhere($"{this.TableName}GUID", disbursementIds);
                }
                
                tmpCommand.Execute();
            }

            // cleanup
            using (IDbUpdateCommand tmpCommand = DataCommandFactory.Instance.GetUpdateDataCommand()) {
                tmpCommand.TableName = TableName;
                tmpCommand.AddValue($"{this.TableName}{tmpDisbursement.IsBilled.DatabaseField}", 0M);

                // Runs after the first update and turns its NULL results into 0 for the same set
                // of ids.
                tmpCommand.Where.AddWhereIsNull($"{this.TableName}{tmpDisbursement.IsBilled.DatabaseField}");
                if (disbursementIds != null) {
                    tmpCommand.Where.AddWhere($"{this.TableName}GUID", disbursementIds);
                }
                
                tmpCommand.Execute();
            }
        }
    }
}
