/*
 * Runs one SQL statement on the given transaction when its connection has no open data reader, and
 * otherwise on a fresh open connection from the factory. The timeout is set only when the
 * factory's value is positive.
 */
using System.Data;
using System.Data.SqlClient;

namespace Norlania.DataAccess.DataCommands.WebDataCommands
{
	public class WebDataCommandExecuter : DataCommandExecuter
	{
		public WebDataCommandExecuter(IDbTransaction transaction) : base(transaction)
		{
			_transaction = transaction;
		}

		protected override object ExecuteSqlCommand(string sqlStatement, SqlStatementType type)
		{
			IDbCommand cmd = null;
			IDbConnection con = null;
			// A running reader on the transaction's connection blocks reuse, so the statement
			// falls back to its own connection outside the transaction.
			bool usingTransaction =
				(_transaction != null) &&
				(!DataCommandFactoryBase.IsDataReaderRunning(_transaction.Connection));
			if (usingTransaction)
				con = _transaction.Connection;
			else
				con = DataCommandFactory.Instance.CreateNewOpenConnection();
			try
			{
				cmd = con.CreateCommand();
				if (DataCommandFactory.Instance.CommandTimeoutSeconds > 0)
					cmd.CommandTimeout = DataCommandFactory.Instance.CommandTimeoutSeconds;
				if (usingTransaction)
					cmd.Transaction = _transaction;
				cmd.CommandText = sqlStatement;
				return cmd.Execute(type, usingTransaction ? _transaction : null);
			}
			finally
			{
				// A reader result still needs its connection, so only non-reader calls on a
				// private connection close and dispose it here; the transaction's connection is
				// never closed.
				if ((usingTransaction == false) && (type != SqlStatementType.Reader))
				{
					con.Close();
					con.Dispose();
					con = null;
				}
				if (cmd != null)
				{
					cmd.Dispose();
					cmd = null;
				}
			}
		}
	}
}
