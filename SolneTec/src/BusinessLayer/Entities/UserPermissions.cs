/*
 * Wraps one user permission record held in a UserPermissionData and exposes its fields as typed
 * properties. Loading, saving and deleting go through the shared UserPermissionCrud instance. The
 * record starts empty, is read by id, or is handed in directly, and Open or SetData replace it
 * whole. Property accessors convert between stored string values and typed wrappers.
 */
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using System;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer.Entities
{
    public class UserPermissions : IBusinessObject
    {
        /// <summary>
        /// Every constructor assigns this record. Open and SetData swap it out, so unsaved edits to
        /// the previous record are dropped.
        /// </summary>
        private UserPermissionData _data = null;

        public UserPermissions()
        {
            _data = new UserPermissionData();
        }

        public UserPermissions(Guid id)
        {
            _data = UserPermissionCrud.Instance.Read(id);
        }

        internal UserPermissions(UserPermissionData data)
        {
            _data = data;
        }

        public Guid Id => _data.RecordInformation.Id;

        public void Delete() => UserPermissionCrud.Instance.Delete(Id);
        /// <summary>
        /// Deletes by id without loading the record first.
        /// </summary>
        public static void Delete(Guid id) => UserPermissionCrud.Instance.Delete(id);
        public void Save() => UserPermissionCrud.Instance.Write(_data);

        public void Open(Guid id) => _data = UserPermissionCrud.Instance.Read(id);

        public DataValidation Validate() => new DataValidation();

        /// <summary>
        /// The cast throws InvalidCastException if the data is not a UserPermissionData.
        /// </summary>
        public void SetData(IData data) => _data = (UserPermissionData)data;


        public Guid UserId
        {
            get => _data.UserId.Value;
            set => _data.UserId.Value = value;
        }

        public UserPermissionDataType DataType
        {
            get => UserPermissionDataType.FromDatabaseValue(_data.DataType.Value);
            // A null value is stored as an empty string rather than null.
            set => _data.DataType.Value = value?.DatabaseValue ?? "";
        }

        public UserPermissionAction Action
        {
            get => UserPermissionAction.FromDatabaseValue(_data.Action.Value);
            set => _data.Action.Value = value?.DatabaseValue ?? "";
        }

        public Modules.UserPermissions.WhiteList WhiteList
        {
            get => Modules.UserPermissions.WhiteList.FromDatabaseValue(_data.WhiteList.Value);
            // As with DataType and Action, null becomes an empty string; otherwise the value is
            // serialized through ToDatabaseValue.
            set => _data.WhiteList.Value = value?.ToDatabaseValue() ?? "";
        }

        public string Profile
        {
            get => _data.Profile.Value;
            set => _data.Profile.Value = value;
        }
    }
}
