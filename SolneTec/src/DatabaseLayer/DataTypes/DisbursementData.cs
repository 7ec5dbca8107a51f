/*
 * Represents one disbursement row: a date, a description, an amount, a case key, a VAT percentage,
 * and canceled and billed markers. The table name comes from DisbursementCrud. Fields are built in
 * their initializers, so InitializeFields is empty. InitializeFieldList registers all seven
 * fields, and CloneFields copies them from another DisbursementData.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    /// <summary>
    /// Shares IActivityOrDisbursementData with ActivityData, which declares fields with the same
    /// names and types for Date, Description, CaseId, IsCanceled and IsBilled.
    /// </summary>
    internal class DisbursementData : RecordAbstract, IActivityOrDisbursementData
    {
        /// <summary>
        /// Each string names the column the field is bound to; field initializers run before the
        /// base constructor, so the fields exist before any base-class call.
        /// </summary>
        private DataField<DateTime> _date = new DataField<DateTime>("Date");
        private DataStringField _description = new DataStringField("Description");
        private DataField<decimal> _amount = new DataField<decimal>("Amount");
        private DataField<Guid> _caseId = new DataField<Guid>("CaseGUID");
        private DataField<decimal> _vatPercentage = new DataField<decimal>("VatPercentage");
        private DataField<bool> _isCanceled = new DataField<bool>("IsCanceled");
        private DataField<decimal> _isBilled = new DataField<decimal>("IsBilled");

        public DisbursementData()
        {
            RecordInformation.TableName = DisbursementCrud.Instance.TableName;
        }

        protected override void InitializeFields() { }

        protected override void InitializeFieldList()
        {
            _dataFields = new List<IDataField>(7);
            _dataFields.Add(_date);
            _dataFields.Add(_description);
            _dataFields.Add(_amount);
            _dataFields.Add(_caseId);
            _dataFields.Add(_vatPercentage);
            _dataFields.Add(_isCanceled);
            _dataFields.Add(_isBilled);
        }

        protected override void CloneFields(IData that)
        {
            CloneFields((DisbursementData)that);
        }

        /// <summary>
        /// Replaces each of the seven field references with a Clone of the source's field; the
        /// properties below then return the copies.
        /// </summary>
        protected void CloneFields(DisbursementData that)
        {
            _date = that._date.Clone();
            _description = that._description.Clone();
            _amount = that._amount.Clone();
            _caseId = that._caseId.Clone();
            _vatPercentage = that._vatPercentage.Clone();
            _isCanceled = that._isCanceled.Clone();
            _isBilled = that._isBilled.Clone();
        }

        public DataField<DateTime> Date => _date;

        public DataStringField Description => _description;

        public DataField<decimal> Amount => _amount;

        public DataField<Guid> CaseId => _caseId;

        public DataField<decimal> VatPercentage => _vatPercentage;

        public DataField<bool> IsCanceled => _isCanceled;

        public DataField<decimal> IsBilled => _isBilled;

    }
}
