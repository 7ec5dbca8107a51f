/*
 * Gives named access to cached Type objects for common types, including the library types
 * Trivalent, Language and IDataValue, and adds an IsNumber extension for Type. The properties
 * return the same Type instances that typeof yields, so they can be compared with == against
 * typeof or GetType() results.
 */
using Norlania.Library.DataTypes;
using System;

namespace Norlania.Library
{
	public static class TypeOf
	{
		private static readonly Type _typeOfString = typeof(string);
		private static readonly Type _typeOfBool = typeof(bool);
		private static readonly Type _typeOfTrivalent = typeof(Trivalent);
		private static readonly Type _typeOfByte = typeof(byte);
		private static readonly Type _typeOfInt = typeof(int);
		private static readonly Type _typeOfUInt = typeof(uint);
		private static readonly Type _typeOfLong = typeof(long);
		private static readonly Type _typeOfDecimal = typeof(decimal);
		private static readonly Type _typeOfDateType = typeof(DateTime);
		private static readonly Type _typeOfGuid = typeof(Guid);
		private static readonly Type _typeOfLanguage = typeof(Language);
		/// <summary>
		/// DataValue holds the interface type itself, so comparing an implementing class's Type
		/// with it by == gives false, and IsAssignableFrom is needed for that test.
		/// </summary>
		private static readonly Type _typeOfDataValue = typeof(IDataValue);
		private static readonly Type _typeOfDouble = typeof(double);
		private static readonly Type _typeOfFloat = typeof(float);
		private static readonly Type _typeOfShort = typeof(short);

		private static readonly Type _typeOfDBNull = typeof(DBNull);


		public static Type String => _typeOfString;
		public static Type Boolean => _typeOfBool;
		public static Type Trivalent => _typeOfTrivalent;

		public static Type Byte => _typeOfByte;
		public static Type Int => _typeOfInt;
		public static Type UInt => _typeOfUInt;
		public static Type Long => _typeOfLong;
		public static Type Decimal => _typeOfDecimal;

		public static Type DateTime => _typeOfDateType;
		public static Type Guid => _typeOfGuid;
		public static Type Language => _typeOfLanguage;
		public static Type DataValue => _typeOfDataValue;
		public static Type Double => _typeOfDouble;
		public static Type Float => _typeOfFloat;
		public static Type Short => _typeOfShort;

		public static Type DBNull => _typeOfDBNull;


		/// <summary>
		/// True only for the eleven built-in numeric types. Char, bool, enums, nullable forms such
		/// as int? and a null argument all give false.
		/// </summary>
		public static bool IsNumber(this Type type)
		{
			return
				type == typeof(sbyte) ||
				type == typeof(byte) ||
				type == typeof(short) ||
				type == typeof(ushort) ||
				type == typeof(int) ||
				type == typeof(uint) ||
				type == typeof(long) ||
				type == typeof(ulong) ||
				type == typeof(float) ||
				type == typeof(double) ||
				type == typeof(decimal);
		}
	}
}
