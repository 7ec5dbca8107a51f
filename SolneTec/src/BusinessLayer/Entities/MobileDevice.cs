/*
 * Wraps one MobileDeviceData record behind typed properties and sends every load, save and delete
 * through the shared MobileDeviceCrud.Instance. An instance gets its record in one of three ways:
 * empty from the default constructor, read by id in the id constructor or Open, or handed over by
 * SetData or the internal constructor. Property setters change only the held record, and Save
 * writes that record through the same crud instance. The Employee property keeps a cached owner in
 * step with LawyerId.
 */
using Norlania.BusinessLogic;
using System;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer.Entities
{
    public class MobileDevice : IBusinessObject
    {

        #region Properties

        /// <summary>
        /// Every property reads and writes this record, so replacing it through Open or SetData
        /// changes the state that all of them see.
        /// </summary>
        private MobileDeviceData _data;

        public Guid Id
        {
            get
            {
                return _data.RecordInformation.Id;
            }
        }

        #endregion

        #region Constructors

        public MobileDevice()
        {
            _data = new MobileDeviceData();
        }

        public MobileDevice(Guid id)
        {
            _data = MobileDeviceCrud.Instance.Read(id);
        }

        internal MobileDevice(MobileDeviceData data)
        {
            _data = data;
        }

        #region Methods

        public void Delete()
        {
            MobileDeviceCrud.Instance.Delete(Id);
        }

        public void Save()
        {
            MobileDeviceCrud.Instance.Write(_data);
        }

        public void Open(Guid id)
        {
            _data = MobileDeviceCrud.Instance.Read(id);
        }

        public DataValidation Validate()
        {
            DataValidation validation = new DataValidation();
            // Only maximum lengths are checked, against this record and the crud instance; the
            // result is handed back for the caller to inspect.
            validation.ValidateMaxLength(MobileDeviceCrud.Instance, _data);
            return validation;
        }

        public void SetData(Norlania.DataAccess.AbstractClasses.IData data)
        {
            // The cast throws InvalidCastException if data is another IData type.
            _data = (MobileDeviceData)data;
        }

        /// <summary>
        /// Removes a record by id without loading it or needing an instance.
        /// </summary>
        public static void Delete(Guid id)
        {
            MobileDeviceCrud.Instance.Delete(id);
        }

        #endregion

        #endregion
        #region Public Members
        
        public string Model
        {
            get
            {
                return _data.Model.Value;
            }
            set
            {
                _data.Model.Value = value;
            }
        }

        public string OS
        {
            get
            {
                return _data.OS.Value;
            }

            set
            {
                _data.OS.Value = value;
            }
        }

        public Guid LawyerId
        {
            get
            {
                return _data.LawyerId.Value;
            }

            set
            {
                _data.LawyerId.Value = value;
            }
        }

        public MobileDeviceState State
        {
            get
            {
                return _data.State.Value;
            }

            set
            {
                _data.State.Value = value;
            }
        }

        public DateTime LatestLogin
        {
            get
            {
                return _data.LatestLogin.Value;
            }

            set
            {
                _data.LatestLogin.Value = value;
            }
        }

        private Employee _employee;
        public Employee Employee
        {
            get
            {
                // An unset owner id yields a fresh Employee rather than null, and that object is
                // not cached.
                if(_data.LawyerId.Value.Equals(Guid.Empty)) { return new Employee(); }
                // The owner is loaded on first access and reused while the stored owner id matches it.
                if(_employee == null || !_employee.Id.Equals(_data.LawyerId.Value)) { _employee = new Employee(_data.LawyerId.Value); }
                return _employee;
            }
            set
            {
                // Clearing the owner also resets LawyerId to Guid.Empty, so the getter then
                // returns a new empty Employee.
                if(value == null)
                {
                    _employee = null;
                    _data.LawyerId.Value = Guid.Empty;
                }
                else
                {
                    _employee = value;
                    _data.LawyerId.Value = value.Id;
                }
            }
        }

        #endregion
    }
}
