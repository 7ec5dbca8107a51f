/*
 * Builds a stored-procedure call for the current backend from a name and parameters kept in
 * insertion order. It then runs the call through the factory's executer, either as a scalar or as
 * a reader.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Norlania.DataAccess.DataCommands
{
    public class ExecuteDataCommand : IDbExecuteCommand, IDisposable
    {
        private string _procedureName;

        public ExecuteDataCommand() { }

        private object _result;
        public object Result
        {
            get { return _result; }
        }

        private IDataReader _dataReader;
        public IDataReader DataReader
        {
            get { return _dataReader; }
        }

        private Dictionary<string, string> _parameters = new Dictionary<string, string>();
        public string CommandText
        {
            get
            {
                // With neither backend selected, the bare procedure name is returned.
                var command = _procedureName;
                if (DataCommandFactory.Instance.IsMicrosoftSQL)
                {
                    command = "exec " + _procedureName;

                    foreach (var parameter in _parameters)
                    {
                        // Parameters p and q with converted values 1 and 2 give exec Proc @p=1,
                        // @q=2 once the last comma is trimmed.
                        command += " @" + parameter.Key + "=" + parameter.Value + ",";
                    }
                    command = command.TrimEnd(new[] {','});
                }
                if (DataCommandFactory.Instance.IsMySQL)
                {
                    command = "call " + _procedureName + " (";

                    foreach (var parameter in _parameters)
                    {
                        // MySQL receives the values by position in the order they were added, and
                        // the names are dropped; with no parameters the result is call Proc ().
                        command += parameter.Value.ToString() + ",";
                    }
                    command = command.TrimEnd(new[] { ',' }) + ")";
                }
                return command;
            }
        }

        public string ProcedureName
        {
            get { return _procedureName; }
            set { _procedureName = value; }
        }

        public void AddParameter(string paramName, object value)
        {
            // Values are converted without encryption; adding the same name twice throws from the
            // dictionary.
            _parameters.Add(paramName, DataCommandFactory.Instance.ConvertToSqlValue(value, false ));
        }

        public void Execute()
        {
            var commandExecuter = DataCommandFactory.Instance.GetCommandExecuter();
            // Stores the first column of the first row.
            _result = commandExecuter.ExecuteScalar(this);
        }

        public void ExecuteReader()
        {
            var commandExecuter = DataCommandFactory.Instance.GetCommandExecuter();
            // The caller owns the reader; without a transaction, closing it also closes its
            // connection.
            _dataReader = commandExecuter.ExecuteReader(CommandText);
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        ~ExecuteDataCommand()
        {
            Dispose(false);
        }
        protected void Dispose(bool disposing)
        {

        }
    }
}
