/*
 * Describes one mobile device record, with its model, OS, LawyerGUID link, MobileDeviceState and
 * latest login, as typed data fields. The RecordAbstract base reaches these fields through
 * _dataFields and stores them under the table name of MobileDeviceCrud.
 */
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataTypes
{
    class MobileDeviceData : RecordAbstract
    {
        #region Variables

        /// <summary>
        /// These fields are built by their initializers, which run before the base constructor.
        /// They therefore exist even if the base class calls InitializeFieldList during
        /// construction, and InitializeFields below has nothing to create.
        /// </summary>
        private DataStringField _model = new DataStringField ("Model");
        private DataStringField _oS = new DataStringField ("OS");
        private DataField<Guid> _lawyerId = new DataField<Guid>("LawyerGUID");
        private DataField<MobileDeviceState> _state = new DataField<MobileDeviceState>("State");
        private DataField<DateTime> _latestLogin = new DataField<DateTime>("LatestLogin");
        #endregion Private member variables

        #region Constructors

        public MobileDeviceData()
        {
            // The table name comes from the MobileDeviceCrud singleton, so the record and its CRUD
            // class use one name.
            RecordInformation.TableName = DataCrud.MobileDeviceCrud.Instance.TableName;
        }

        protected override void InitializeFields()
        {
        }

        protected override void InitializeFieldList()
        {
            // A new list is built on each call, so calling this again replaces the entries rather
            // than duplicating them; all five fields are listed.
            _dataFields = new List<IDataField>();
           
            _dataFields.Add(_model);
            _dataFields.Add(_oS);
            _dataFields.Add(_lawyerId);
            _dataFields.Add(_state);
            _dataFields.Add(_latestLogin);
        }

        protected override void CloneFields(IData that)
        {
            // Casts to this type, so passing any other IData record throws InvalidCastException.
            CloneFields((MobileDeviceData)that);
        }

        protected void CloneFields(MobileDeviceData that)
        {
            _model = that._model.Clone();
            _oS = that._oS.Clone();
            _lawyerId = that._lawyerId.Clone();
            _state = that._state.Clone();
            _latestLogin = that._latestLogin.Clone();
        }

        #endregion Constructors

        #region Public member variables

        /// <summary>
        /// The properties hand out the field objects themselves, not their values, so callers work
        /// directly on this record's fields.
        /// </summary>
        public DataStringField Model
        {
            get
            {
                return _model;
            }
        }
        public DataStringField OS
        {
            get
            {
                return _oS;
            }
        }
        public DataField<Guid> LawyerId
        {
            get
            {
                return _lawyerId;
            }
        }
        public DataField<MobileDeviceState> State
        {
            get
            {
                return _state;
            }
        }
        public DataField<DateTime> LatestLogin
        {
            get
            {
                return _latestLogin;
            }
        }
        #endregion
    }
}
