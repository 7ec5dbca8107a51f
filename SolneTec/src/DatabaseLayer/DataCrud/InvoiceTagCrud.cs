/*
 * Binds InvoiceTagData to the InvoiceTags table through the generic Crud base and exposes one
 * shared instance.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataCrud
{
	class InvoiceTagCrud : Crud<InvoiceTagData>
    {
        private InvoiceTagCrud() { }

        /// <summary>
        /// Built during type initialisation, so Instance is a plain getter.
        /// </summary>
        private static InvoiceTagCrud _instance = new InvoiceTagCrud();
        public static InvoiceTagCrud Instance
        {
            get { return _instance; }
        }

        public override string TableName
        {
            get { return "InvoiceTags"; }
        }
    }
}
