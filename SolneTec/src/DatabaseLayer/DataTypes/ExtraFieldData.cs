/*
 * Describes one definition of an extra field as eight columns: a sort order, a code, a name, an
 * integer type, and the strings AvailableFor, DefaultValue, Categories and Options. Its table name
 * comes from ExtraFieldCrud. As in the other records, InitializeFieldList hands the fields to the
 * base class, and CloneFields copies them one by one from another ExtraFieldData.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class ExtraFieldData : RecordAbstract
    {
        /// <summary>
        /// The column is literally named "Order", so any SQL that is written by hand must treat it
        /// as a column name.
        /// </summary>
        private DataField<int> _order = new DataField<int>("Order");
        private DataStringField _code = new DataStringField("Code");
        private DataStringField _name = new DataStringField("Name");
        /// <summary>
        /// The type is held as a plain int, not an enum, so no range of allowed values is checked
        /// here.
        /// </summary>
        private DataField<int> _type = new DataField<int>("Type");
        /// <summary>
        /// AvailableFor, Categories and Options are each a single string column, and any structure
        /// inside them is left to the code that reads them.
        /// </summary>
        private DataStringField _availableFor = new DataStringField("AvailableFor");
        private DataStringField _defaultValue = new DataStringField("DefaultValue");
        private DataStringField _categories = new DataStringField("Categories");
        private DataStringField _options = new DataStringField("Options");

        public ExtraFieldData()
        {
            base.RecordInformation.TableName = ExtraFieldCrud.Instance.TableName;
        }

        protected override void InitializeFields() { }

        protected override void InitializeFieldList()
        {
            // The eight fields are added in declaration order.
            _dataFields = new List<IDataField>();
            _dataFields.Add(_order);
            _dataFields.Add(_code);
            _dataFields.Add(_name);
            _dataFields.Add(_type);
            _dataFields.Add(_availableFor);
            _dataFields.Add(_defaultValue);
            _dataFields.Add(_categories);
            _dataFields.Add(_options);
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws InvalidCastException for any other record type.
            CloneFields((ExtraFieldData) that);
        }

        protected void CloneFields(ExtraFieldData that)
        {
            _order = that._order.Clone();
            _code = that._code.Clone();
            _name = that._name.Clone();
            _type = that._type.Clone();
            _availableFor = that._availableFor.Clone();
            _defaultValue = that._defaultValue.Clone();
            _categories = that._categories.Clone();
            _options = that._options.Clone();
        }

        public DataField<int> Order
        {
            get { return _order; }
        }
        public DataStringField Code
        {
            get { return _code; }
        }
        public DataStringField Name
        {
            get { return _name; }
        }
        public DataField<int> Type
        {
            get { return _type; }
        }
        public DataStringField AvailableFor
        {
            get { return _availableFor; }
        }
        public DataStringField DefaultValue
        {
            get { return _defaultValue; }
        }
        public DataStringField Categories
        {
            get { return _categories; }
        }
        public DataStringField Options
        {
            get { return _options; }
        }
    }
}
