/*
 * Signals that no record with a given id was found in a table, and carries the table name and id
 * in a DataNotFoundInfo next to the message; Crud.Read throws it when TryRead finds no row.
 */
using System;
using System.Runtime.Serialization;
using Norlania.DataAccess.Info;

namespace Norlania.DataAccess.AbstractClasses
{
    [Serializable()]
    public class DataNotFoundException: Exception
    {
        private DataNotFoundInfo _info;

        /// <summary>
        /// Builds a default message that names both the id and the table, then passes it to the
        /// three-argument constructor.
        /// </summary>
        public DataNotFoundException(string tableName, Guid id)
            : this(tableName, id, "Could not find data object with id " + id.ToString() + " in table " + tableName)
        {
        }

        public DataNotFoundException(string tableName, Guid id, string message)
            : base(message)
        {
            _info = new DataNotFoundInfo( tableName, id );
        }

        protected DataNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public DataNotFoundInfo Info
        {
          get { return _info; }
        }
    }
}
