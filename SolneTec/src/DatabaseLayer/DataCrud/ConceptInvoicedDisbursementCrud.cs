/*
 * Gives one lazily created Crud for the link rows between credit concepts and invoiced
 * disbursements, stored in InvoicedDisbursementsOnCreditConcept, and adds a bulk removal of those
 * links by invoiced disbursement id.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class ConceptInvoicedDisbursementCrud : Crud<ConceptInvoicedDisbursementRelationship>
    {
        private static ConceptInvoicedDisbursementCrud _instance;

        public static ConceptInvoicedDisbursementCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ConceptInvoicedDisbursementCrud();
                }
                return _instance;
            }
        }

        public override string TableName => "InvoicedDisbursementsOnCreditConcept";

        public void RemoveFromConcepts(ICollection<Guid> invoicedDisbursementIds)
        {
            // This empty object is built only to read the database field name of
            // InvoicedDisbursementId.
            var data = new ConceptInvoicedDisbursementRelationship();

            using (IDbUpdateCommand cmd = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                cmd.TableName = TableName;
                // Column names are the table name plus the field name; matching rows get IsDeleted
                // set to true by an update rather than being deleted.
                cmd.AddValue(TableName + "IsDeleted", true);
                cmd.Where.AddWhere(TableName + data.InvoicedDisbursementId.DatabaseField, invoicedDisbursementIds);
                cmd.Execute();
            }
        }
    }
}
