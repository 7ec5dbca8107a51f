/*
 * Holds one phase row as two fields, a number and a name, with its table name taken from
 * PhaseCrud. Like the other records, it lists its fields for the base class and copies them from
 * another PhaseData in CloneFields.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class PhaseData : RecordAbstract
    {
        /// <summary>
        /// The field is declared as DataField&lt;Int32&gt; and built as DataField&lt;int&gt;; both
        /// name System.Int32.
        /// </summary>
        private DataField<Int32> _number = new DataField<int>("Number");
        private DataStringField _name = new DataStringField("Name");

        public PhaseData()
        {
            base.RecordInformation.TableName = PhaseCrud.Instance.TableName; 
        }

        protected override void InitializeFields() { }

        protected override void InitializeFieldList()
        {
            // The two fields are added in declaration order.
            _dataFields = new List<IDataField>();
            _dataFields.Add(_number);
            _dataFields.Add(_name);
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws for any type other than PhaseData.
            CloneFields((PhaseData) that);
        }

        protected void CloneFields(PhaseData that)
        {
            _number = that._number.Clone();
            _name = that._name.Clone();
        }

        public DataField<int> Number
        {
            get { return _number; }
        }
        public DataStringField Name
        {
            get { return _name; }
        }
    }
}
