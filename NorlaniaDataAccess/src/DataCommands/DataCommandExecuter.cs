using System;
using System.Data;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;


namespace Norlania.DataAccess.DataCommands
{
    /// <summary>
    /// Runs SQL text on the given transaction, or on a short-lived connection of its own when no
    /// transaction is given.
    /// </summary>
    public class DataCommandExecuter : IDataCommandExecuter
    {

        protected IDbTransaction _transaction;

        public DataCommandExecuter(IDbTransaction transaction)
        {
            _transaction = transaction;
        }

        public void ExecuteNonQuery(IDataCommand dataCommand)
        {
            ExecuteSqlCommand(dataCommand.CommandText, SqlStatementType.NonQuery);
        }

        public object ExecuteScalar(string commandText)
        {
            return ExecuteSqlCommand(commandText, SqlStatementType.Scalar);
        }

        public object ExecuteScalar(IDbSelectCommand selectCommand)
        {
            return ExecuteSqlCommand(selectCommand.CommandText, SqlStatementType.Scalar);
        }

        public object ExecuteScalar(IDbExecuteCommand executeCommand)
        {
            return ExecuteSqlCommand(executeCommand.CommandText, SqlStatementType.Scalar);
        }

        public IDataReader ExecuteReader(IDbSelectCommand selectCommand)
        {
            return (IDataReader)ExecuteSqlCommand(selectCommand.CommandText, SqlStatementType.Reader);
        }

        public IDataReader ExecuteReader(string sqlStatement)
        {
            return (IDataReader)ExecuteSqlCommand(sqlStatement, SqlStatementType.Reader);
        }

        /// <summary>
        /// Execute actual Sql command.
        /// </summary>
        /// <remarks>If DataCommandExecuter is instantiated with a transaction,
        /// this transaction is used and the connection is not closed.
        /// But if DataCommandExecuter is instantiated without a transaction,
        /// a new connection is created and opened (outside a transaction)
        /// and after executing the Sql command this connection is closed.
        /// </remarks>
        /// <param name="sqlStatement"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        protected virtual object ExecuteSqlCommand(string sqlStatement, SqlStatementType type)
        {
            IDbCommand command = null;
            

            IDbConnection connection = null;
            // The transaction's connection is reused only while no data reader is open on it,
            // because a connection with an open reader cannot run another command. Otherwise a
            // separate connection is opened outside the transaction.
            bool useTransaction = _transaction != null && !DataCommandFactory.IsDataReaderRunning(_transaction.Connection);
            if (useTransaction)
            {
                connection = _transaction.Connection; // take over connection of transaction
            }
            else
            {
                connection = DataCommandFactory.Instance.CreateNewOpenConnection();
            }

            try {

                command = connection.CreateCommand();
                // Zero or a negative value keeps the provider's default command timeout.
                if (DataCommandFactory.Instance.CommandTimeoutSeconds > 0) command.CommandTimeout = DataCommandFactory.Instance.CommandTimeoutSeconds;
                if (useTransaction) command.Transaction = _transaction;
                command.CommandText = sqlStatement;

                    // The transaction argument only decides whether a reader closes its connection
                    // when it is closed.
                    return command.Execute(type, useTransaction ? _transaction : null);

            }               
            
            catch (Exception exc) { 
                throw exc; 
            }
            finally
            {
                // A returned reader still needs its connection, so that connection is left open
                // here. Only connections created in this method are closed.
                if (!useTransaction && type != SqlStatementType.Reader)
                {
                    // close connection and dispose it if created by this class
                    // do not close connection if between sql commands

                    connection.Close();
                    connection.Dispose();
                    connection = null;
                }
                if (command != null)
                {
                    command.Dispose();
                    command = null;
                }
            }
        }

        /// <summary>
        /// Selects ExecuteNonQuery, ExecuteScalar or ExecuteReader in Execute.
        /// </summary>
        public enum SqlStatementType { NonQuery, Scalar, Reader };

    }
}
