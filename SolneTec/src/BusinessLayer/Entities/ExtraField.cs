using System;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
    /// <summary>
    /// Definition of a user defined field of clients or cases (table ExtraFields). The loaded
    /// definitions are cached by ClientLogic and CaseLogic and used as dictionary keys.
    /// </summary>
    public class ExtraField : IBusinessObject
    {
        private ExtraFieldData _data;

        public ExtraField()
        {
            _data = ExtraFieldCrud.Instance.Create();
        }

        internal ExtraField(ExtraFieldData data)
        {
            _data = data;
        }

        public Guid Id
        {
            get { return _data.RecordInformation.Id; }
        }

        public void Delete()
        {
            ExtraFieldCrud.Instance.Delete(this.Id);
        }

        public void Save()
        {
            ExtraFieldCrud.Instance.Write(_data);
        }

        public void Open(Guid id)
        {
            _data = ExtraFieldCrud.Instance.Read(id);
        }

        public void SetData(IData data)
        {
            _data = (ExtraFieldData)data;
        }

        public DataValidation Validate()
        {
            var validation = new DataValidation();
            validation.ValidateMaxLength(ExtraFieldCrud.Instance, _data);
            return validation;
        }

        public string Code
        {
            get { return _data.Code.Value; }
        }

        public string Name
        {
            get { return _data.Name.Value; }
        }

        /// <summary>
        /// The FlatTextBoxType of the field, as a number.
        /// </summary>
        public int Type
        {
            get { return _data.Type.Value; }
        }

        public string DefaultStringValue
        {
            get { return _data.DefaultValue.Value; }
        }

        /// <summary>
        /// The default converted for the field's type (a decimal, a DateTime or the text), or null
        /// when there is none.
        /// </summary>
        public object DefaultValue
        {
            get { return ExtraFieldLogic.ConvertValueStringToObject(this.Type, this.DefaultStringValue); }
        }

        /// <summary>
        /// True when the code or the name equals the given text, ignoring case.
        /// </summary>
        public bool NameOrCodeEquals(string nameOrCode)
        {
            return string.Equals(this.Code, nameOrCode, StringComparison.OrdinalIgnoreCase)
                || string.Equals(this.Name, nameOrCode, StringComparison.OrdinalIgnoreCase);
        }
    }
}
