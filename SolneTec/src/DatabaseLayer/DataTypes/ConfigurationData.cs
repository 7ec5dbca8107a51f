/*
 * Holds a key, a value and a user name as three string fields of a RecordAbstract record. The
 * constructor sets no table name, unlike the other record types here.
 */
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class ConfigurationData : RecordAbstract
    {
        private DataStringField _key;
        private DataStringField _value;
        private DataStringField _userName;

        public ConfigurationData()
        {
        }

        /// <summary>
        /// Creates the three fields that InitializeFieldList registers, so these must exist before
        /// the list is built; otherwise the list would hold nulls.
        /// </summary>
        protected override void InitializeFields()
        {
            _key = new DataStringField("Key");
            _value = new DataStringField("Value");
            _userName = new DataStringField("UserName");
        }

        protected override void InitializeFieldList()
        {
            _dataFields = new List<IDataField>();
            _dataFields.Add(_key);
            _dataFields.Add(_value);
            _dataFields.Add(_userName);
        }

        protected override void CloneFields(IData that)
        {
            CloneFields((ConfigurationData)that);
        }

        protected void CloneFields(ConfigurationData that)
        {
            _key = that._key.Clone();
            _value = that._value.Clone();
            _userName = that._userName.Clone();
        }

        public DataStringField Key => _key;

        public DataStringField Value => _value;

        public DataStringField UserName => _userName;
    }
}
