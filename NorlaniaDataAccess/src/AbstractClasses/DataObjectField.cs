using System;
using System.Reflection;
using Norlania.Library.DataTypes;
#pragma warning disable 660,661

namespace Norlania.DataAccess.AbstractClasses
{
	/// <summary>Base class for dataobjects that are inside a SingleObject.
	/// ObjectType is the type that you will use in the system.
	/// Like Url.
	/// DatabaseType is the type that is used in the database.
	/// Like string.</summary>
	/// <example>
	/// SingleObject class Mail for table "Mail":
	/// public DataMappedStringField personalName = new DataMappedStringField("personalName");
	/// public DataField<Url, string> url = new DataField&lt;Url, string&gt;("url");
	/// </example>
	/// <typeparam name="ObjectType">Object type</typeparam>
	/// <typeparam name="DatabaseType">Database type</typeparam>

	public class DataObjectField<ObjectType, DatabaseType> : IDataObjectField
		where ObjectType : DataValue<DatabaseType>
		where DatabaseType : struct
	{
		private bool _dirty;
		private ObjectType _value;
		private string _dbField;

		/// <summary>Don't use Default constructor.</summary>
		private DataObjectField()
		{
		}

		/// <summary>
		/// Clone constructor, used because ICloneable does not return new object type.
		/// </summary>
		/// <param name="that">The field that is copied.</param>
		protected DataObjectField(DataObjectField<ObjectType, DatabaseType> that)
		{
			_dirty = that._dirty;
			_value = that._value;
			_dbField = that._dbField;
		}

		/// <summary>
		/// Sets the field in the database that the value corresponds to.
		/// </summary>
		/// <param name="databaseField">Field in database</param>
		public DataObjectField(string databaseField)
		{
			_dbField = databaseField;
			_dirty = false;
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		public DataObjectField<ObjectType, DatabaseType> Clone()
		{
			return new DataObjectField<ObjectType, DatabaseType>(this);
		}

		/// <summary>The object type value.
		/// Get returns the defined object if one exists, otherwise the undefined value.
		/// </summary>
		public ObjectType Value
		{
			get
			{
				if (_value == null)
				{
					_value = GetUndefinedValue();
				}
				return _value;
			}
			set
			{
				if (value == null)
				{
					_value = GetUndefinedValue();
					_dirty = true; // ALways update when set to null, might be an undefined value
				}
				else if (_value == null || _value.Equals(value) == false)
				{
					_value = value;
					_dirty = true;
				}
			}
		}

		/// <summary>
		/// The static constructor must run first, or a static Undefined member read by reflection
		/// could still be unset. Returns null when ObjectType has no Undefined member. In that case
		/// the Value getter returns null and repeats this lookup on every read.
		/// </summary>
		private ObjectType GetUndefinedValue()
		{
			// First invoked statics for entity
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ObjectType).TypeHandle);

			// Then return the static member
			MemberInfo[] undefinedMembers = typeof(ObjectType).GetMember("Undefined");
			if (undefinedMembers.Length > 0)
			{
				if (undefinedMembers[0] is FieldInfo)
					return (ObjectType)((FieldInfo)undefinedMembers[0]).GetValue(typeof(ObjectType));
				else if (undefinedMembers[0] is PropertyInfo)
					return (ObjectType)((PropertyInfo)undefinedMembers[0]).GetValue(typeof(ObjectType), null);
			}

			return null;
		}

		/// <summary>The object type value, but return an object type instead.
		/// This also means that it can return an undefined value if the field is undefined
		/// </summary>
		object IDataField.Value
		{
			get
			{ return Value; }
			set
			{
				// Accepts either representation. A raw DatabaseType value goes through
				// ObjectType's static GetByDbValue, so that method must exist on ObjectType.
				if (value is ObjectType)
					this.Value = (ObjectType)value;
				else if (value is DatabaseType)
				{
					// First invoked statics for entity
					System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ObjectType).TypeHandle);

					// Then return the Value
					this.Value = (ObjectType)typeof(ObjectType).GetMethod("GetByDbValue").Invoke(typeof(ObjectType), new object[] { value });
				}
				else
					throw new ArgumentException("Value should be of type ObjectType or DatabaseType.");
			}
		}

		public bool Dirty
		{
			get { return _dirty; }
			set { _dirty = value; }
		}

		public Type DataType
		{
			get { return typeof(DatabaseType); }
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
