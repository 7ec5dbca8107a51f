/*
 * Exception types for the data layer, each keeping the values that built its message so callers
 * can read them back.
 */
using System;

namespace Norlania.DataAccess
{
    public class FieldNotFoundException : ApplicationException
    {
        private string _fieldName;
        private string _sqlCommand;

        /// <summary>
        /// The message names the field and the full SQL text.
        /// </summary>
        public FieldNotFoundException(string fieldName, string sqlCommand)
            : base("Field '" + fieldName + "' not found in result set of '" + sqlCommand + "'.")
        {
            _fieldName = fieldName;
            _sqlCommand = sqlCommand;
        }

        public string FieldName
        {
            get { return _fieldName; }
        }

        public string SqlCommand
        {
            get { return _sqlCommand; }
        }
    }

    public class DataNotFoundException : ApplicationException
    {
        private Guid _id;
        private string _tableName;

        /// <summary>
        /// The message shows the id in braces with the table name.
        /// </summary>
        public DataNotFoundException(string tableName, Guid id)
            : base("Record identified by {" + id.ToString() + "} not found in relation '" + tableName + "'.")
        {
            _id = id;
            _tableName = tableName;
        }

        public Guid DataId
        {
            get { return _id; }
        }

        public string TableName
        {
            get { return _tableName; }
        }
    }

    public class NoDatabaseBackendDefinedException : ApplicationException
    {
        /// <summary>
        /// Fixed message with no backend detail.
        /// </summary>
        public NoDatabaseBackendDefinedException()
            : base("Unknown database backend defined.")
        {
        }
    }

    /// <summary>
    /// Thrown by CommitTransaction after an inner RollbackTransaction made it roll back the whole
    /// transaction; carries only the default message.
    /// </summary>
    public class RollbackNestedTransactionException : ApplicationException
    {
        public RollbackNestedTransactionException()
        {
        }
    }
}
