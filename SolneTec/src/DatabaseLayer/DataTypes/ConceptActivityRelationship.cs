/*
 * Links an invoice to an activity through two Guid columns, InvoiceGUID and ActivityGUID, in the
 * table named by ConceptActivityCrud.Instance. Both fields are created in InitializeFields rather
 * than in initializers. That method therefore has to run before InitializeFieldList registers
 * them, and before another record clones its fields from this one.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using System.Collections.Generic;

namespace SolneTec.DatabaseLayer.DataTypes
{
    class ConceptActivityRelationship : RecordAbstract
    {
        private DataField<Guid> _invoiceId;
        private DataField<Guid> _activityId;

        public ConceptActivityRelationship()
        {
            this.RecordInformation.TableName = ConceptActivityCrud.Instance.TableName;
        }
        protected override void InitializeFields()
        {
            // Both fields are null until this runs, so InitializeFieldList called earlier would
            // put two nulls into _dataFields.
            _invoiceId = new DataField<Guid>("InvoiceGUID");
            _activityId = new DataField<Guid>("ActivityGUID");
        }

        protected override void InitializeFieldList()
        {
            _dataFields = new List<Norlania.DataAccess.AbstractClasses.IDataField>(3);
            _dataFields.Add(_invoiceId);
            _dataFields.Add(_activityId);
        }

        protected override void CloneFields(IData that)
        {
            CloneFields((ConceptActivityRelationship)that);
        }

        /// <summary>
        /// Clone() is called on each field of that, so that must already have run InitializeFields.
        /// </summary>
        protected void CloneFields(ConceptActivityRelationship that)
        {
            _invoiceId = that._invoiceId.Clone();
            _activityId = that._activityId.Clone();
        }

        public DataField<Guid> InvoiceId => _invoiceId;

        public DataField<Guid> ActivityId => _activityId;
    }
}
