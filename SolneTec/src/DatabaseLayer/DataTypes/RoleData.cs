/*
 * Holds one role with an int Number column and string Name and Code columns, in the table named by
 * RoleCrud.Instance. The fields come from initializers. InitializeFieldList registers them as
 * Number, Name, Code, and CloneFields replaces each one with a clone of the matching field on
 * another RoleData.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using System.Collections.Generic;

namespace SolneTec.DatabaseLayer.DataTypes
{
    class RoleData : RecordAbstract
    {
        public RoleData()
        {
            this.RecordInformation.TableName = RoleCrud.Instance.TableName;
        }
        /// <summary>
        /// These fields are declared after the constructor, but C# runs field initializers before
        /// the constructor body, so they exist when it runs.
        /// </summary>
        private DataField<int> _number = new DataField<int>("Number");
        private DataStringField _name = new DataStringField("Name");
        private DataStringField _code = new DataStringField("Code");

        protected override void InitializeFields()
        {
        }
        protected override void InitializeFieldList()
        {
            _dataFields = new List<Norlania.DataAccess.AbstractClasses.IDataField>();
            _dataFields.Add(_number);
            _dataFields.Add(_name);
            _dataFields.Add(_code);
        }

        protected override void CloneFields(IData that)
        {
            CloneFields((RoleData)that);
        }

        protected void CloneFields(RoleData that)
        {
            _number = that._number.Clone();
            _name = that._name.Clone();
            _code = that._code.Clone();
        }

        public DataField<int> Number => _number;
        public DataStringField Name => _name;
        public DataStringField Code => _code;
    }
}
