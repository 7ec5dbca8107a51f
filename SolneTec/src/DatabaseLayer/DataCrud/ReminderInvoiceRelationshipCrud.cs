/*
 * Gives one shared data-access object for the InvoiceOnReminder table, which links reminders to
 * invoices. It is created on the first read of Instance, and the Crud base supplies the
 * operations.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud{
    internal class ReminderInvoiceRelationshipCrud : Crud<ReminderInvoiceRelationship> {

        private static ReminderInvoiceRelationshipCrud _instance;

        private ReminderInvoiceRelationshipCrud() {
        }

        public static ReminderInvoiceRelationshipCrud Instance{
            get{
                if (_instance == null){
                    _instance = new ReminderInvoiceRelationshipCrud();
                }
                return _instance;
            }
        }

        public override string TableName => "InvoiceOnReminder";
    }
}
