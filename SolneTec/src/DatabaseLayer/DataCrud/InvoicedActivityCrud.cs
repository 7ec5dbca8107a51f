/*
 * Provides the shared data-access object for the InvoicedActivities table, along with a bulk
 * update that flags the given rows as credited in a single command.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud{
    internal class InvoicedActivityCrud : Crud<InvoicedActivityData> {
        private static InvoicedActivityCrud _instance;

        private InvoicedActivityCrud() {
        }

        public static InvoicedActivityCrud Instance{
            get{
                if (_instance == null){
                    _instance = new InvoicedActivityCrud();
                }
                return _instance;
            }
        }

        public override string TableName => "InvoicedActivities";

        /// <summary>
        /// Null and empty collections both return without a database call. The flag is only ever
        /// set to true here, so this class offers no way to clear it. Rows are matched by GUID
        /// alone, whatever their other state.
        /// </summary>
        public void MarkAsCredited(ICollection<Guid> invoicedActivityIds) {
            if (invoicedActivityIds == null) {
                return;
            }

            if (invoicedActivityIds.Count == 0) {
                return;
            }

            // Only used to read the IsCredited column suffix, which is appended to the table name.
            InvoicedActivityData tmpInvoicedActivityData = new InvoicedActivityData();

            using (IDbUpdateCommand tmpCommand = DataCommandFactory.Instance.GetUpdateDataCommand()) {
                tmpCommand.TableName = this.TableName;
                tmpCommand.AddValue($"{this.TableName}{tmpInvoicedActivityData.IsCredited.DatabaseField}", true);
                tmpCommand.Where.AddWhere($"{this.TableName}GUID", invoicedActivityIds);

                tmpCommand.Execute();
            }
        }
    }
}
