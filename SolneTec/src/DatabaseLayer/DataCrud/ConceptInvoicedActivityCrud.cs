/*
 * Gives one lazily created Crud for the link rows between credit concepts and invoiced activities,
 * stored in InvoicedActivitiesOnCreditConcept, and adds a bulk removal of those links by invoiced
 * activity id.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class ConceptInvoicedActivityCrud : Crud<ConceptInvoicedActivityRelationship>
    {
        private static ConceptInvoicedActivityCrud _instance;

        public static ConceptInvoicedActivityCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ConceptInvoicedActivityCrud();
                }
                return _instance;
            }
        }

        public override string TableName => "InvoicedActivitiesOnCreditConcept";

        public void RemoveFromConcepts(ICollection<Guid> invoicedActivityIds)
        {
            // This empty object is built only to read the database field name of
            // InvoicedActivityId.
            var data = new ConceptInvoicedActivityRelationship();

            using (IDbUpdateCommand cmd = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                cmd.TableName = TableName;
                // Column names are the table name plus the field name; matching rows get IsDeleted
                // set to true by an update rather than being deleted.
                cmd.AddValue(TableName + "IsDeleted", true);
                cmd.Where.AddWhere(TableName + data.InvoicedActivityId.DatabaseField, invoicedActivityIds);
                cmd.Execute();
            }
        }
    }
}
