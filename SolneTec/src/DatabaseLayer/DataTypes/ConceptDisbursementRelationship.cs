/*
 * Describes one row linking an invoice to a disbursement, holding only the two keys as Guid fields
 * named after their columns. The constructor takes the table name from ConceptDisbursementCrud,
 * the two initialisation hooks create and list both fields, and CloneFields copies both from
 * another record of this type.
 */
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataTypes
{
    /// <summary>
    /// The data type of a record in the table of <see cref="ConceptDisbursementCrud"/>.
    /// </summary>
    class ConceptDisbursementRelationship
        : RecordAbstract
    {
        private DataField<Guid> _invoiceId;
        private DataField<Guid> _disbursementId;

        /// <remarks>
        /// Default constructor for a data record.
        /// </remarks>
        public ConceptDisbursementRelationship()
            : base()
        {
            // The table that owns this record is named by ConceptDisbursementCrud, not by a crud
            // that shares this class's name.
            RecordInformation.TableName = ConceptDisbursementCrud.Instance.TableName;
        }

        protected override void InitializeFields()
        {
            _invoiceId = new DataField<Guid>("InvoiceGUID");
            _disbursementId = new DataField<Guid>("DisbursementGUID");
        }

        protected override void InitializeFieldList()
        {
            _dataFields = new List<IDataField>(3)
            {
                _invoiceId, _disbursementId
            };
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws InvalidCastException for any other record type.
            CloneFields((ConceptDisbursementRelationship)that);
        }

        protected void CloneFields(ConceptDisbursementRelationship that)
        {
            _invoiceId = that._invoiceId.Clone();
            _disbursementId = that._disbursementId.Clone();
        }

        public DataField<Guid> InvoiceId
        {
            get { return _invoiceId; }
        }
        public DataField<Guid> DisbursementId
        {
            get { return _disbursementId; }
        }
    }
}
