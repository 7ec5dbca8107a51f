/*
 * Links a disbursement to a client with a percentage and a billed flag. The record is stored in
 * the table named by DisbursementClientRelationshipCrud. Through
 * IActivityOrDisbursementClientRelationship, the link can be handled like its activity
 * counterpart. Fields are created in InitializeFields, registered in InitializeFieldList and
 * copied by CloneFields.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class DisbursementClientRelationship : RecordAbstract, IActivityOrDisbursementClientRelationship
    {
        private DataField<Guid> _clientId;
        private DataField<Guid> _disbursementId;
        /// <summary>
        /// The percentage is held as a decimal; nothing in this class checks its range.
        /// </summary>
        private DataField<decimal> _percentage;
        private DataField<bool> _isBilled;

        public DisbursementClientRelationship()
        {
            RecordInformation.TableName = DisbursementClientRelationshipCrud.Instance.TableName;
        }

        protected override void InitializeFields()
        {
            _clientId = new DataField<Guid>("ClientGUID");
            _disbursementId = new DataField<Guid>("DisbursementGUID");
            _percentage = new DataField<decimal>("Percentage");
            _isBilled = new DataField<bool>("IsBilled");
        }

        protected override void InitializeFieldList()
        {
            _dataFields = new List<IDataField>(3);
            _dataFields.Add(_clientId);
            _dataFields.Add(_disbursementId);
            _dataFields.Add(_percentage);
            _dataFields.Add(_isBilled);
        }

        protected override void CloneFields(IData that)
        {
            CloneFields((DisbursementClientRelationship)that);
        }

        protected void CloneFields(DisbursementClientRelationship that)
        {
            _clientId = that._clientId.Clone();
            _disbursementId = that._disbursementId.Clone();
            _percentage = that._percentage.Clone();
            _isBilled = that._isBilled.Clone();
        }

        public DataField<Guid> ClientId => _clientId;

        public DataField<Guid> DisbursementId => _disbursementId;

        /// <summary>
        /// ItemId returns the same field object as DisbursementId, so a value set through either
        /// property lands in the one DisbursementGUID column.
        /// </summary>
        public DataField<Guid> ItemId => _disbursementId;

        public DataField<decimal> Percentage => _percentage;

        public DataField<bool> IsBilled => _isBilled;
    }
}
