/*
 * Wraps one LogData record describing a logged event (timestamp, component, description, type,
 * user and version text) and persists it through the LogCrud singleton. A new Log starts from a
 * record created by LogCrud. Setters only change that record until Save writes it. Open and
 * SetData replace the record, and Delete removes the row by Id.
 */
using System;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using Norlania.Library.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
    public class Log : IBusinessObject
    {
        private DatabaseLayer.DataTypes.LogData _data;

        public Log()
        {
            _data = LogCrud.Instance.Create();
        }

        internal Log(DatabaseLayer.DataTypes.LogData data)
        {
            _data = data;
        }
        public Guid Id
        {
            get { return _data.RecordInformation.Id; }
        }

        public DateTime Timestamp
        {
            get { return _data.Timestamp.Value; }
            set { _data.Timestamp.Value = value; }
        }

        public string Component
        {
            get { return _data.Component.Value; }
            set { _data.Component.Value = value; }
        }

        public string Description
        {
            get { return _data.Description.Value; }
            set { _data.Description.Value = value; }
        }

        public LogType Type
        {
            get { return (LogType)_data.Type.Value; }
            // The type is stored as a byte, so the enum cast keeps only its low 8 bits; LogType
            // values above 255 would not come back unchanged.
            set { _data.Type.Value = (byte)value; }
        }

        public string User
        {
            get { return _data.User.Value; }
            set { _data.User.Value = value; }
        }

        public string IxmemexVersion
        {
            get { return _data.IxmemexVersion.Value; }
            set { _data.IxmemexVersion.Value = value; }
        }

        public string GetTypeName
        {
            // Enum.GetName gives the name of the LogType constant matching the stored byte, and
            // null when no defined constant matches it.
            get { return Enum.GetName(typeof(LogType), this.Type); }
        }

        public void Delete()
        {
            LogCrud.Instance.Delete(this.Id);
        }

        public void Save()
        {
            LogCrud.Instance.Write(_data);
        }

        public void Open(Guid id)
        {
            _data = LogCrud.Instance.Read(id);
        }

        public DataValidation Validate()
        {
            var validation = new DataValidation();
            validation.ValidateMaxLength(LogCrud.Instance, _data);
            return validation;
        }

        public void SetData(IData data)
        {
            _data = (DatabaseLayer.DataTypes.LogData)data;
        }

        public static void Delete(Guid id)
        {
            // Deletes by id without loading the record first.
            LogCrud.Instance.Delete(id);
        }
    }
}
