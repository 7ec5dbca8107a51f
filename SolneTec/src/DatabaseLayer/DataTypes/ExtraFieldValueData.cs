/*
 * Stores a record with two Guid columns, FieldGUID and EntityGUID, and a string Value column, in
 * the table named by ExtraFieldValueCrud.Instance. The fields come from initializers.
 * InitializeFieldList registers them in that order, and CloneFields replaces them with clones from
 * another ExtraFieldValueData.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using System.Collections.Generic;

namespace SolneTec.DatabaseLayer.DataTypes
{
    class ExtraFieldValueData : RecordAbstract
    {
        private DataField<Guid> _fieldGUID = new DataField<Guid>("FieldGUID");
        private DataField<Guid> _entityGUID = new DataField<Guid>("EntityGUID");
        private DataStringField _value = new DataStringField("Value");

        public ExtraFieldValueData()
        {
            this.RecordInformation.TableName = ExtraFieldValueCrud.Instance.TableName;
        }


        protected override void InitializeFields()
        {
        }
        protected override void InitializeFieldList()
        {
            _dataFields = new List<Norlania.DataAccess.AbstractClasses.IDataField>();
            _dataFields.Add(_fieldGUID);
            _dataFields.Add(_entityGUID);
            _dataFields.Add(_value);
        }

        /// <summary>
        /// The cast means a record of any other type throws before any field changes.
        /// </summary>
        protected override void CloneFields(IData that)
        {
            CloneFields((ExtraFieldValueData)that);
        }

        protected void CloneFields(ExtraFieldValueData that)
        {
            // All three members are swapped for clones, so the field objects of that are not
            // shared with this record.
            _fieldGUID = that._fieldGUID.Clone();
            _entityGUID = that._entityGUID.Clone();
            _value = that._value.Clone();
        }


        public DataField<Guid> FieldGUID => _fieldGUID;

        public DataField<Guid> EntityGUID => _entityGUID;

        public DataStringField Value => _value;
    }
}
