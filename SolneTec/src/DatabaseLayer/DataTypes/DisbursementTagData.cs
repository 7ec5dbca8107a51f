/*
 * Links a tag to a disbursement as one row with two GUID columns, TagGUID and DisbursementGUID,
 * and takes its table name from DisbursementTagCrud. It implements ITagRelationshipData by
 * exposing the disbursement GUID a second time as ObjectId.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class DisbursementTagData : RecordAbstract, ITagRelationshipData
    {
        private DataField<Guid> _tagId = new DataField<Guid>("TagGUID");
        private DataField<Guid> _disbursementId = new DataField<Guid>("DisbursementGUID");

        public DisbursementTagData()
        {
            base.RecordInformation.TableName = DisbursementTagCrud.Instance.TableName; 
        }

        protected override void InitializeFields() { }

        protected override void InitializeFieldList()
        {
            // Only the two GUID fields are added; ObjectId adds no column of its own.
            _dataFields = new List<IDataField>();
            _dataFields.Add(_tagId);
            _dataFields.Add(_disbursementId);
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws when that is not a DisbursementTagData.
            CloneFields((DisbursementTagData)that);
        }

        protected void CloneFields(DisbursementTagData that)
        {
            _tagId = that._tagId.Clone();
            _disbursementId = that._disbursementId.Clone();
        }

        public DataField<Guid> TagId
        {
            get { return _tagId; }
        }

        public DataField<Guid> DisbursementId
        {
            get { return _disbursementId; }
        }

        /// <summary>
        /// This returns the same field instance as DisbursementId, so a value set through either
        /// property is seen through the other.
        /// </summary>
        public DataField<Guid> ObjectId
        {
            get { return _disbursementId; }
        }
    }
}
