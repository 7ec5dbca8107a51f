/*
 * Stores one log entry: a timestamp, the component that wrote it, a description, a byte-sized type
 * code, the user and an IxmemexVersion string. InitializeFields creates the six fields,
 * InitializeFieldList registers them in that order, and CloneFields copies them from another
 * LogData. The table name comes from the LogCrud singleton.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class LogData : RecordAbstract
    {
        DataField<DateTime> _timestamp;
        DataStringField _component;
        DataStringField _description;
        /// <summary>
        /// The field is declared with the System.Byte alias and created with byte, which name the
        /// same type, so its values range from 0 to 255.
        /// </summary>
        DataField<Byte> _type;
        DataStringField _user;
        DataStringField _ixmemexVersion;

        public LogData()
        {
            RecordInformation.TableName = LogCrud.Instance.TableName;
        }

        /// <summary>
        /// This must run before InitializeFieldList, which adds these references to the base list.
        /// </summary>
        protected override void InitializeFields()
        {
            _timestamp = new DataField<DateTime>("Timestamp");
            _component = new DataStringField("Component");
            _description = new DataStringField("Description");
            _type = new DataField<byte>("Type");
            _user = new DataStringField("User");
            _ixmemexVersion = new DataStringField("IxmemexVersion" );
            
            
        }

        protected override void InitializeFieldList()
        {
            _dataFields = new List<IDataField>();
            _dataFields.Add(_timestamp);
            _dataFields.Add(_component);
            _dataFields.Add(_description);
            _dataFields.Add(_type);
            _dataFields.Add(_user);
            _dataFields.Add(_ixmemexVersion );
        }

        /// <summary>
        /// Throws InvalidCastException if the argument is not a LogData.
        /// </summary>
        protected override void CloneFields(IData that)
        {
            CloneFields( (LogData) that );
        }

        protected void CloneFields ( LogData that )
        {
            _timestamp = that._timestamp.Clone();
            _component = that._component.Clone();
            _description = that._description.Clone();
            _type = that._type.Clone();
            _user = that._user.Clone();
            _ixmemexVersion = that._ixmemexVersion.Clone();
        }

        /// <summary>
        /// Returns the field object, so callers read and write the timestamp through its value.
        /// </summary>
        public DataField<DateTime> Timestamp
        {
            get { return _timestamp; }
        }

        public DataStringField Component
        {
            get { return _component; }
        }

        public DataStringField Description
        {
            get { return _description; }
        }

        /// <summary>
        /// Exposes the raw byte code, and nothing here maps it to a named kind.
        /// </summary>
        public DataField<byte> Type
        {
            get { return _type; }
        }

        public DataStringField User
        {
            get { return _user; }
        }
        public DataStringField IxmemexVersion
        {
            get { return _ixmemexVersion; }
        }    
    }
}
