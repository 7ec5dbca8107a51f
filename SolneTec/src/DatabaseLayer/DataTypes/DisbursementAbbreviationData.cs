/*
 * Describes a reusable disbursement shortcut: an abbreviation with a description, an amount and a
 * VAT value, stored in the table named by DisbursementAbbreviationCrud. The four fields are
 * created in InitializeFields, listed in InitializeFieldList and copied one by one by CloneFields
 * from another instance of the same type.
 */
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class DisbursementAbbreviationData : RecordAbstract
    {
        private DataStringField _abbreviation;
        private DataStringField _description;
        /// <summary>
        /// Amount and VAT are decimals, so they keep exact base-10 values instead of binary
        /// floating-point ones.
        /// </summary>
        private DataField<decimal> _amount;
        private DataField<decimal> _vat;

        public DisbursementAbbreviationData()
        {
            RecordInformation.TableName = DisbursementAbbreviationCrud.Instance.TableName;
        }

        /// <summary>
        /// InitializeFieldList adds these four objects, so they have to be created before the list
        /// is built.
        /// </summary>
        protected override void InitializeFields()
        {
            _abbreviation = new DataStringField("Abbreviation");
            _description = new DataStringField("Description");
            _amount = new DataField<decimal>("Amount");
            _vat = new DataField<decimal>("Vat");

        }

        protected override void InitializeFieldList()
        {
            _dataFields = new List<IDataField>(4);
            _dataFields.Add(_abbreviation);
            _dataFields.Add(_description);
            _dataFields.Add(_amount);
            _dataFields.Add(_vat);
        }

        protected override void CloneFields(IData that)
        {
            CloneFields((DisbursementAbbreviationData)that);
        }

        /// <summary>
        /// Takes a Clone of each of the source's four fields; a field added later must be copied
        /// here too, or it keeps this record's old value.
        /// </summary>
        protected void CloneFields(DisbursementAbbreviationData that)
        {
            _abbreviation = that._abbreviation.Clone();
            _description = that._description.Clone();
            _amount = that._amount.Clone();
            _vat = that._vat.Clone();
        }

        public DataStringField Abbreviation => _abbreviation;

        public DataStringField Description => _description;

        public DataField<decimal> Amount => _amount;

        public DataField<decimal> Vat => _vat;
        
    }
}
