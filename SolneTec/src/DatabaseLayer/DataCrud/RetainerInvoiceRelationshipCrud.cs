/*
 * Binds RetainerInvoiceRelationship records to the RetainerOnInvoice table through the generic
 * Crud base and exposes one shared instance through Instance.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataCrud
{
    class RetainerInvoiceRelationshipCrud : Crud<RetainerInvoiceRelationship>
    {
        private RetainerInvoiceRelationshipCrud() { }

        /// <summary>
        /// Built during type initialisation, so Instance needs no null check.
        /// </summary>
        private static RetainerInvoiceRelationshipCrud _instance = new RetainerInvoiceRelationshipCrud();
        public static RetainerInvoiceRelationshipCrud Instance
        {
            get { return _instance; }
        }

        public override string TableName
        {
            get { return "RetainerOnInvoice"; }
        }
    }
}
