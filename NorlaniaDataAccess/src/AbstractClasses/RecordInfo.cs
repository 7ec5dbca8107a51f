#region

using System;

#endregion

namespace Norlania.DataAccess.AbstractClasses
{
    /// <summary>
    ///     Record information for IData object. It is an implementation of
    ///     the "Data Layer Object" design pattern.
    /// </summary>
    public class RecordInfo : ICloneable
    {
        #region Fields

        /// <summary>
        /// Defaults to Guid.Empty until a caller assigns an id; nothing here generates one.
        /// </summary>
        private Guid _id;
        private string _tableName;
        private bool _deleted;
        /// <summary>
        /// Deleted and NewData are plain flags with no coupling; setting one never clears the
        /// other.
        /// </summary>
        private bool _newData;
        private DateTime _lastModified;

        #endregion



        #region Properties

        /// <summary>
        ///     Record ID in MySQL database
        /// </summary>
        public Guid Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }                                           
        }

        /// <summary>
        ///     Last Modified Date & Time
        /// </summary>
        public DateTime LastModifiedTime
        {
            get
            {
                return _lastModified;
            }
            set
            {
                _lastModified = value;
            }
        }

        /// <summary>
        ///     Table Name of data source
        /// </summary>
        public string TableName
        {
            get
            {
                return _tableName;
            }
            set
            {
                _tableName = value;
            }
        }


        /// <summary>
        ///     Whether this data object represents a record that has been deleted in the database.
        /// </summary>
        public bool Deleted
        {
            get
            {
                return _deleted;
            }
            set
            {
                _deleted = value;
            }
        }

        /// <summary>
        ///     Whether this data object represents a new record in the database.
        /// </summary>
        public bool NewData
        {
            get
            {
                return _newData;
            }
            set
            {
                _newData = value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        ///     Constructor
        /// </summary>
        public RecordInfo()
        {
            // Starts as an empty string rather than null so TableName can be read without a null
            // check.
            _tableName = "";
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        ///     Inherited from Object class.
        /// </summary>
        public override int GetHashCode()
        {
            // Hashing stays reference-based, so two clones with equal fields hash differently.
            return base.GetHashCode();
        }

        /// <summary>
        ///     Implements ICloneable interface.
        /// </summary>
        /// <returns>A clone of this data object</returns>
        public object Clone()
        {
            // MemberwiseClone copies every field; the Guid, bools and DateTime are value types,
            // and the string is immutable, so the clone shares no mutable state with this object.
            return MemberwiseClone();
        }

        #endregion
    }
}
