/*
 * Wraps a raw struct database value and lets subclasses map a raw value back to one of their
 * predefined instances or to a fallback.
 */
using System.Collections.Generic;
using System.Linq;

namespace Norlania.Library.DataTypes
{
    public abstract class DataValue<D> : IDataValue 
        where D : struct
    {
        protected D _dbValue;

        public string GetSqlValue()
        {
            return _dbValue.ToString();
        }

        public D GetBaseValue()
        {
            return _dbValue;
        }

        protected static ObjectType GetByDbValue<ObjectType>(D value, IEnumerable<ObjectType> all, ObjectType undefined)
            where ObjectType : DataValue<D>
        {
            // Compared with the struct's Equals; if several instances share a value, the first one
            // in all is returned.
            var result = all.FirstOrDefault(dataObject => value.Equals(dataObject._dbValue));
            
            return result ?? undefined;
        }
    }
}
