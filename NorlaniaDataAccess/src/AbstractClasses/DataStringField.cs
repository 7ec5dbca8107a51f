using System;
using Norlania.Library;

namespace Norlania.DataAccess.AbstractClasses
{
	/// <summary>
	/// Represents a database string
	/// </summary>
	public class DataStringField : IDataField
	{
		private bool _dirty;
		private string _value;
		private string _dbField;
		private int _maxLength = -1;

		/// <summary>Don't use Default constructor.</summary>
		private DataStringField()
		{
		}

		/// <summary>
		/// Clone constructor, used because ICloneable does not return new object type.
		/// </summary>
		/// <param name="that">The field that is copied.</param>
		protected DataStringField(DataStringField that)
		{
			if (that == null)
				throw new ArgumentNullException("that");

			_dirty = that._dirty;
			_value = that._value;
			_dbField = that._dbField;
			_maxLength = that._maxLength;
		}

		/// <summary>
		/// Sets the field in the database that the value corresponds to.
		/// </summary>
		/// <param name="databaseField">Field in database</param>
		public DataStringField(string databaseField)
		{
			_dbField = databaseField;
			_dirty = false;
			_value = "";
		}

		/// <summary>
		/// Clones the field
		/// </summary>
		/// <returns></returns>
		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Clones the field
		/// </summary>
		/// <returns></returns>
		public DataStringField Clone()
		{
			return new DataStringField(this);
		}

		/// <summary>The string value.
		/// Setting null stores an empty string.
		/// </summary>
		public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				if (value == null)
					value = "";
				if (_value == null || _value.Equals(value) == false)
				{
					_value = value;
					_dirty = true;
				}
			}
		}

		public bool HasValue
		{
			get
			{
				return !string.IsNullOrWhiteSpace(_value);
			}
		}

		/// <summary>
		/// The maximum string length allowed by the column the data is stored in. -1 means the max length is undefined.
		/// </summary>
		public int MaxLength
		{
			get
			{
				return _maxLength;
			}
			set
			{
				_maxLength = value;
			}
		}

		/// <summary>The string value, returned as an object.
		/// </summary>
		object IDataField.Value
		{
			get
			{ return Value; }
			set
			{ this.Value = (string)value; }
		}

		public bool Dirty
		{
			get { return _dirty; }
			set { _dirty = value; }
		}

		public Type DataType
		{
			get { return TypeOf.String; }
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
