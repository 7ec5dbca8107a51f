using System;

namespace Norlania.DataAccess.AbstractClasses
{
    /// <summary>
    /// DataField declares a single field within a data object. It allows
    /// for two things, first to keep track of whether the data is dirty,
    /// secondly to match up the database field with the database that it resides in
    /// when it is saved.
    /// </summary>
    public class DataField<T> : IDataField, ICloneable where T : struct
    {
        private bool _dirty;
        private T _value;
        private string _dbField;

        /// <summary>
        /// Constructor.
        /// </summary>
        private DataField()
        {
        }

        /// <summary>
        /// Copies the dirty flag too, so a clone of a changed field is still dirty and gets
        /// written.
        /// </summary>
        protected DataField(DataField<T> that)
        {
            _dirty = that._dirty;
            _value = that._value;
            _dbField = that._dbField;
        }
        
        /// <summary>
        /// Constructor, that sets the database field name.
        /// </summary>
        /// <param name="databaseField"></param>
        public DataField(string databaseField)
        {
            _dbField = databaseField;
            _dirty = false;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public DataField<T> Clone()
        {
            return new DataField<T>(this);
        }

        public T Value
        {
            get { return _value; }
            set
            {
                // Setting an equal value leaves the field clean, so only real changes are saved.
                if(!_value.Equals( value ))
                {
                    _value = value;
                    _dirty = true;
                }
            }
        }

        object IDataField.Value
        {
            get { return Value; }
            // Unboxing needs exactly T: an int into a DataField<long> throws InvalidCastException,
            // and null throws NullReferenceException.
            set { Value = (T)value; }
        }

        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }

        public Type DataType
        {
            get { return typeof(T); }
        }

        public string DatabaseField
        {
            get { return _dbField; }
        }

        public override string ToString()
        {
            return _value.ToString();
        }
    }
}
