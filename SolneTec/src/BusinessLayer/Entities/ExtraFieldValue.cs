/*
 * Wraps one ExtraFieldValueData record, a text Value tied to a field GUID and an entity GUID, and
 * routes all persistence through the ExtraFieldValueCrud singleton. An instance is built empty,
 * read by id, or handed existing data. Save writes the current record, Open and SetData replace
 * it, and Delete removes the row by the record's Id. Property setters change only the in-memory
 * record until Save is called.
 */
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using System;

namespace SolneTec.BusinessLayer.Entities
{
    public class ExtraFieldValue : IBusinessObject
    {
        private SolneTec.DatabaseLayer.DataTypes.ExtraFieldValueData _data;

        public ExtraFieldValue()
        {
            _data = new DatabaseLayer.DataTypes.ExtraFieldValueData();
        }

        public ExtraFieldValue(Guid id)
        {
            _data = DatabaseLayer.DataCrud.ExtraFieldValueCrud.Instance.Read(id);
        }

        internal ExtraFieldValue(DatabaseLayer.DataTypes.ExtraFieldValueData data)
        {
            _data = data;
        }

        public Guid Id
        {
            get { return _data.RecordInformation.Id; }
        }

        public void Delete()
        {
            DatabaseLayer.DataCrud.ExtraFieldValueCrud.Instance.Delete(this.Id);
        }

        public void Save()
        {
            DatabaseLayer.DataCrud.ExtraFieldValueCrud.Instance.Write(_data);
        }

        public void Open(Guid id)
        {
            _data = DatabaseLayer.DataCrud.ExtraFieldValueCrud.Instance.Read(id);
        }

        /// <summary>
        /// Checks the record's fields against the length limits the CRUD object holds; no other
        /// rule is applied here.
        /// </summary>
        public DataValidation Validate()
        {
            var validation = new DataValidation();
            validation.ValidateMaxLength(DatabaseLayer.DataCrud.ExtraFieldValueCrud.Instance, _data);
            return validation;
        }

        public void SetData(IData data)
        {
            // The cast throws InvalidCastException if data is not an ExtraFieldValueData.
            _data = (DatabaseLayer.DataTypes.ExtraFieldValueData)data;
        }

        public static void Delete(Guid id)
        {
            DatabaseLayer.DataCrud.ExtraFieldValueCrud.Instance.Delete(id);
        }

        public Guid FieldGUID
        {
            get { return _data.FieldGUID.Value; }
            set { _data.FieldGUID.Value = value; }
        }

        public Guid EntityGUID
        {
            get { return _data.EntityGUID.Value; }
            set { _data.EntityGUID.Value = value; }
        }

        public string Value
        {
            get { return _data.Value.Value; }
            set { _data.Value.Value = value; }
        }

        public override string ToString()
        {
            // Returns the raw Value, so a null Value gives a null string.
            return this.Value;
        }
    }
}
