/*
 * Extension methods that classify exceptions as connection problems and run an IDbCommand in one
 * of the three DataCommandExecuter modes, returning rows affected, a scalar or an open reader.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Net.Sockets;
using System.Security.Authentication;
using MySql.Data.MySqlClient;

namespace Norlania.DataAccess.DataCommands
{
	public static class DbExtensionMethods
	{
		/// <summary>
		/// Placeholder for handling connection problems.
		/// </summary>
		/// <param name="exc"></param>
		/// <returns></returns>
		public static bool IsConnectionException(this Exception exc)
		{
			if (exc is TimeoutException) return true;
			// Any MySqlException counts, whatever its error code.
			if (exc is MySqlException) return true;
			if (exc is SocketException) return true;
			if (exc is AuthenticationException
				&& exc.InnerException is Win32Exception)
			{ return true; }
			return false;
		}

		public static object Execute(this IDbCommand dbCommand, DataCommandExecuter.SqlStatementType type,
			IDbTransaction transaction = null)
		{
			switch (type)
			{
				case DataCommandExecuter.SqlStatementType.NonQuery:
					return dbCommand.ExecuteNonQuery();
				case DataCommandExecuter.SqlStatementType.Scalar:
					return dbCommand.ExecuteScalar();
				case DataCommandExecuter.SqlStatementType.Reader:
                    // Without a transaction, the reader closes its connection when it is closed.
                    // The executer leaves reader connections open, so closing the reader is what
                    // releases them.
                    if (transaction == null)
                        return dbCommand.ExecuteReader(CommandBehavior.CloseConnection);
                    else
                        return dbCommand.ExecuteReader();
			}
			throw new ArgumentException("Unknown ExecuteType.");
		}
	}
}
