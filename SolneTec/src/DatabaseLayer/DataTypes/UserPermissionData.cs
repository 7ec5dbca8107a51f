/*
 * Models one stored user permission row as five named column fields on a record base class. The
 * constructor points the record at the table name held by the permission CRUD singleton. The field
 * list exposes the fields in a fixed order, and cloning replaces each field with a copy taken from
 * the source record.
 */
using System;
using System.Collections.Generic;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataTypes
{
    /// <summary>
    /// One stored permission row: user, category, action, whitelist and profile text.
    /// </summary>
    internal class UserPermissionData : RecordAbstract
    {
        /// <summary>
        /// Each field's string argument is its column name; the user id maps to the UserGUID
        /// column.
        /// </summary>
        private DataField<Guid> _userId = new DataField<Guid>("UserGUID");
        private DataStringField _dataType = new DataStringField("DataType");
        private DataStringField _action = new DataStringField("Action");
        private DataStringField _whiteList = new DataStringField("WhiteList");
        private DataStringField _profile = new DataStringField("Profile");

        public UserPermissionData()
        {
            // Taking the name from the CRUD singleton keeps this record and its data access on the
            // same table.
            RecordInformation.TableName = UserPermissionCrud.Instance.TableName;
        }

        public DataField<Guid> UserId
        {
            get { return _userId; }
        }

        public DataStringField DataType
        {
            get { return _dataType; }
        }

        public DataStringField Action
        {
            get { return _action; }
        }

        public DataStringField WhiteList
        {
            get { return _whiteList; }
        }

        public DataStringField Profile
        {
            get { return _profile; }
        }

        /// <summary>
        /// Left empty because every field is already created by its initializer.
        /// </summary>
        protected override void InitializeFields()
        {
        }

        /// <summary>
        /// The list order is the field order used for the record's columns.
        /// </summary>
        protected override void InitializeFieldList()
        {
            _dataFields = new List<IDataField>();
            _dataFields.Add(_userId);
            _dataFields.Add(_dataType);
            _dataFields.Add(_action);
            _dataFields.Add(_whiteList);
            _dataFields.Add(_profile);
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws InvalidCastException when that is not a UserPermissionData.
            CloneFields((UserPermissionData)that);
        }

        /// <summary>
        /// Each field is cloned so the copy does not share field objects with the source.
        /// </summary>
        protected void CloneFields(UserPermissionData that)
        {
            _userId = that._userId.Clone();
            _dataType = that._dataType.Clone();
            _action = that._action.Clone();
            _whiteList = that._whiteList.Clone();
            _profile = that._profile.Clone();
        }
    }
}
