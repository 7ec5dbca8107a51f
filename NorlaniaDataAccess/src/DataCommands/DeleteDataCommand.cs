using System;

namespace Norlania.DataAccess.DataCommands
{
    /// <summary>
    /// Class to create an SQL DELETE statement.
    /// </summary>
    public class DeleteDataCommand : DataCommand, IDbDeleteCommand
    {
        private WhereClause _where;

        /// <summary>
        /// Creates a DELETE statement.
        /// </summary>
        public DeleteDataCommand()
        {
            this._where = new WhereClause();
        }



        /// <summary>
        /// Builds the SQL statement. Beware - changes to the where clause is
        /// reflected in the SQL statement.
        /// </summary>
        public override string CommandText
        {
            get
            {
                // Built fresh on every read, so later changes to Where show up. With no conditions
                // there is no WHERE and every row is deleted.
                string sqlCommand = "DELETE FROM " + TableName;
                if (_where.Count > 0)
                    sqlCommand += " WHERE " + _where;
                // Escaping runs before keyword translation.
                sqlCommand = FixEscapingForMySql(sqlCommand);
                sqlCommand = TranslateSqlKeywords(sqlCommand);
                return (sqlCommand);
            }
        }

        /// <summary>
        /// WHERE-clause of the SQL DELETE statement.
        /// </summary>
        public WhereClause Where
        {
            get { return this._where; }
            set { this._where = value; }
        }


        #region IDisposable Members


        /// <summary>
        /// Frees ressources used.
        /// </summary>
        public void Dispose()
        {
            // Disposing:
            Dispose(true);

            // Prevent destructors to be ran later:
            GC.SuppressFinalize(this);
        }

        ~DeleteDataCommand()
        {
            Dispose(false);
        }


        /// <summary>
        /// Only managed state is cleaned up, so the finalizer path does nothing.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeObject(_where);
            }
        }
        #endregion
    }
}
