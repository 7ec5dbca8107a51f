/*
 * Gives one shared data-access object for the InvoiceLines table, created on the first read of
 * Instance, which hides a base member with new. Record operations come from the Crud base.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class InvoiceLineCrud : Crud<InvoiceLineData> {
        private static InvoiceLineCrud _instance = null;

        public static new InvoiceLineCrud Instance {
            get {
                if (_instance == null) {
                    _instance = new InvoiceLineCrud();
                }
                return _instance;
            }
        }

        public override string TableName {
            get { return "InvoiceLines"; }
        }
    }
}
