using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace Norlania.DataAccess.DataCommands
{
    /// <summary>
    /// An instance of an IDbUpdateCommand, for updating data in a database.
    /// </summary>
    public class UpdateDataCommand : DataCommand, IDbUpdateCommand
    {
        private List<AbstractColumnValuePair> _fields;
        private WhereClause _where;
        private List<string> _set = new List<string>();

        #region constructor
        /// <summary>
        /// Constructs a new instance of an IDbUpdateCommand
        /// </summary>
        public UpdateDataCommand()
        {
            _fields = new List<AbstractColumnValuePair>();
            _where = new WhereClause();
        }
        #endregion
        
        #region CommandText
        /// <summary>
        /// Gets the command text of this instance
        /// </summary>
        public override string CommandText
        {
            get
            {
                var sb = new StringBuilder("UPDATE ");
                // TableName may be a comma-separated list; its first entry is the table whose
                // timestamp is set.
                var tableNames = TableName.Split(',').Select(t => t.Trim());

                if (DataCommandFactory.Instance.IsMicrosoftSQL)
                {
                    // SQL Server updates only the bracketed first table. The full list goes into a
                    // FROM clause below when there is more than one table.
                    sb.Append("[").Append(tableNames.First()).Append("]");
                }
                if (DataCommandFactory.Instance.IsMySQL)
                {
                    // MySQL takes the whole list as a multi-table update.
                    sb.Append(TableName);
                }
                sb.Append(" SET ");

                for (int i = 0; i < _fields.Count; i++)
                {
                    sb.Append(_fields[i].Column).Append("=");
                    sb.Append(_fields[i].Value);
                    sb.Append(", ");
                }
                foreach (string s in _set)
                {
                    sb.Append(s);
                    sb.Append(", ");
                }

                // The timestamp assignment is always appended. Because of that, every field and
                // expression before it can end with ", ", and SET is never empty. The column is
                // the first table name followed by LastModifiedTime: TableName "Orders, Lines"
                // sets OrdersLastModifiedTime.
                sb.Append(tableNames.First());
                sb.Append("LastModifiedTime = CURRENT_TIMESTAMP");

                if (DataCommandFactory.Instance.IsMicrosoftSQL && tableNames.Count() > 1)
                {
                    sb.Append(" FROM ");
                    sb.Append(TableName);
                }

                // WHERE is written only when conditions exist; with none, every row is updated.
                if (_where.Count > 0)
                {
                    sb.Append(" WHERE ");
                    _where.AppendToString(sb);
                }

                FixEscapingForMySql(sb);
                return TranslateSqlKeywords(sb.ToString());
            }
        }
        #endregion
        
        #region AddValue
        /// <summary>
        /// Adds a specific value to the list of values that must be updated.
        /// </summary>
        /// <param name="column">The column to update</param>
        /// <param name="value">The new value</param>
        public void AddValue(string column, object value)
        {
            _fields.Add(DataCommandFactory.Instance.GetColumnValuePair(column, value));
        }

        /// <summary>
        /// Adds an expression to the list of statments that must be updated. E.g. ("Vote = Vote + 1")
        /// This can be used to add votes, comments or any other value without doing an extra database hit.
        /// </summary>
        /// <param name="set">The SET statement. Form: (Vote = Vote + 1)</param>
        public void AddValue(string set)
        {
            // Only the equal sign is checked. The text goes into SET verbatim, so nothing in it is
            // escaped. set must not be null.
            if (!set.Contains('='))
            {
                throw new ArgumentException("Argument should contain an equal-sign (=).");
            }
            _set.Add(set);
        }

        /// <summary>
        /// Replaces all values in the given  column, that match oldValue, by newValue
        /// </summary>
        /// <param name="column">The column</param>
        /// <param name="oldValue">The value to replace</param>
        /// <param name="newValue">The replace-value</param>
        public void Replace(string column, string oldValue, string newValue)
        {
            // Both values become SQL literals before they are placed in REPLACE. The column name
            // is used as given, on both sides of the assignment.
            oldValue = DataCommandFactory.Instance.ConvertToSqlValue(oldValue, true);
            newValue = DataCommandFactory.Instance.ConvertToSqlValue(newValue, true);
            AddValue(column + "=REPLACE(" + column + ", " + oldValue + ", " + newValue + ")");
        }
        #endregion
        
        /// <summary>
        /// Gets the number of fields to update
        /// </summary>
        public Int32 FieldCount
        {
            get
            {
                return _fields.Count;
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Disposes this instance
        /// </summary>
        public new void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~UpdateDataCommand()
        {
            Dispose(false);
        }

        /// <summary>
        /// Disposes underlying resources
        /// </summary>
        /// <param name="disposing">indicates from where this method is called</param>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeObject(_fields);
            }
        }
        #endregion

        #region IDbWhereClause members
        /// <summary>
        /// Gets or set the where object for this query
        /// </summary>
        public WhereClause Where
        {
            get
            {
                return _where;
            }
            set
            {
                // Must not be null, because CommandText reads its Count.
                _where = value;
            }
        }
        #endregion
    }
}
