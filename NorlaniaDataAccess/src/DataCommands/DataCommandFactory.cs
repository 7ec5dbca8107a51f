/*
 * Hands out one factory per thread, each with its own connection, transaction and nesting counters
 * inherited from DataCommandFactoryBase, while all share the backend and connection strings of the
 * first one created. Instance is the entry point: the first thread's factory is set up by
 * configuration, and later threads get a copy of its settings. The command getters, value
 * conversion and field quoting then branch on that backend.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Norlania.Library;
using Norlania.Library.DataTypes;

namespace Norlania.DataAccess.DataCommands
{
    public class DataCommandFactory : DataCommandFactoryBase
    {
        #region Factored instances: One per thread!
        /// <summary>
        /// Keyed by ManagedThreadId, so every thread that reads Instance has its own entry for as
        /// long as the process runs.
        /// </summary>
        private static ConcurrentDictionary<int, DataCommandFactory> _instances;
        /// <summary>
        /// The template whose backend, database, debug flag and connection strings are copied to
        /// each later thread's factory.
        /// </summary>
        private static DataCommandFactory _firstInstance;
        private readonly int _threadId;
        #endregion

        public DataCommandFactory()
        {
            // Recorded so IsOtherThreadInTransaction and IsOtherThreadInConnection can skip this
            // factory when scanning all threads.
            this._threadId = Thread.CurrentThread.ManagedThreadId;
        }


        /// <summary>
        /// Singleton implementation with thread-based "instances" (different variable
        /// sets per thread - but using the same configuration).
        /// 
        /// USE WITH CARE - THIS IS NOT FULLY TESTED YET!!!!!
        /// </summary>
        public static DataCommandFactory Instance
        {
            get
            {
                DataCommandFactory instance;
                int threadId = Thread.CurrentThread.ManagedThreadId;
                // The first caller's factory is registered with no settings copied; these are
                // applied to it afterwards and become the template for other threads.
                if (_instances == null)
                {
                    _instances = new ConcurrentDictionary<int, DataCommandFactory>();
                    instance = new DataCommandFactory();
                    _firstInstance = instance;
                    _instances.TryAdd(threadId, instance);
                }
                else
                {
                    if (_instances.TryGetValue(threadId, out instance))
                    {
                        return instance;
                    }
                    // The copy is made once, when a thread first asks. Settings changed later on
                    // the first factory do not reach factories already created.
                    instance = new DataCommandFactory();
                    instance._backend = _firstInstance._backend;
                    instance._database = _firstInstance._database;
                    instance.DebugMode = _firstInstance.DebugMode;
                    instance.MsSqlConnectionString = _firstInstance.MsSqlConnectionString;
                    instance.MySqlConnectionString = _firstInstance.MySqlConnectionString;
                    _instances.TryAdd(threadId, instance);
                }
                return instance;
            }
        }



        /// <summary>
        /// Quotes a name for SQL Server, so " Name " becomes "[Name]". MySQL names and names that
        /// already start with "[" or hold "(" are returned only trimmed.
        /// </summary>
        internal static string GetSafeFieldName(string fieldName)
        {
            fieldName = fieldName.Trim();
            if (DataCommandFactory.Instance.IsMySQL) return fieldName;

            if ((fieldName.StartsWith("[") || fieldName.Contains("("))) return fieldName;
            // Splits at the first dot only, so "t.col" gives "[t].[col]" and "a.b.c" gives
            // "[a].[b.c]".
            if (fieldName.Contains("."))
            {
                int idx = fieldName.IndexOf('.');
                fieldName = "[" + fieldName.Substring(0, idx) + "].[" + fieldName.Substring(idx + 1) + "]";
                return fieldName;
            }

           

            return ("[" + fieldName + "]");
        }

        /// <summary>
        /// Retrieve a database independent data retrieval command.
        /// </summary>
        /// <returns></returns>
        public override IDbSelectCommand GetSelectDataCommand()
        {
            IDbSelectCommand s = new SelectDataCommand();
            s.DebugMode = this.DebugMode;
            return (s);
        }



        public override IDbDeleteCommand GetDeleteDataCommand()
        {
            IDbDeleteCommand d = new DeleteDataCommand();
            d.DebugMode = this.DebugMode;
            return (d);
        }


        public override IDbInsertCommand GetInsertDataCommand()
        {
            IDbInsertCommand i = new InsertDataCommand();
            i.DebugMode = this.DebugMode;
            return (i);

        }

        public override IDbUpdateCommand GetUpdateDataCommand()
        {
            IDbUpdateCommand u = new UpdateDataCommand();
            u.DebugMode = this.DebugMode;
            return (u);
        }

        public override IDbExecuteCommand GetExecuteCommand()
        {
            return (new ExecuteDataCommand());
        }


        public override void ExecuteCommand(string sql, bool useTransaction = true)
        {
            ExecuteNonQuery ec = new ExecuteNonQuery();
            // On SQL Server the script is split and each part runs through the same
            // ExecuteNonQuery. The transaction is taken on the calling thread's factory via
            // Instance, so it nests inside one the caller already has open. Any failure rolls it
            // back and is rethrown.
            if (_backend == DatabaseBackend.MicrosoftSQL)
            {
                if (useTransaction) Instance.BeginTransaction();
                try
                {
                    string[] cmds = StringTools.SplitSqlCommands(sql);
                    foreach (string cmd in cmds)
                    {
                        ec.SetCommand(cmd);
                        ec.Execute();
                    }
                }
                catch
                {
                    if (useTransaction) Instance.RollbackTransaction();
                    throw;
                }
                if (useTransaction) Instance.CommitTransaction();
            }
            else
            {
                // On MySQL the text is sent as one command with no transaction, so the server must
                // accept several statements at once.
                ec.SetCommand(sql);
                ec.Execute();
            }
        }


        public CreateTemporaryTable GetCreateTemporaryTableCommand()
        {
            CreateTemporaryTable ctt;
            // Any backend other than MySQL, NoBackend included, gets the SQL Server variant.
            if (_backend == DatabaseBackend.MySQL)
            {
                ctt = new MySqlCreateTemporaryTable();
            }
            else
            {
                ctt = new MsSqlCreateTemporaryTable();
            }
            return (ctt);
        }


        internal override IDataCommandExecuter GetCommandExecuter()
        {
            // The current transaction is passed in, so the executed commands join it, or run
            // without one when it is null.
            if (_backend == DatabaseBackend.MySQL)
            {
                return new MySqlDataCommandExecuter(_transaction);
            }
            else
            {
                return new DataCommandExecuter(_transaction);
            }
        }


        internal override AbstractColumnValuePair GetColumnValuePair(string column, object value)
        {
            switch (_backend)
            {
                case DatabaseBackend.MicrosoftSQL:
                    {
                        return new MsSqlColumnValuePair(column, value);
                    }
                case DatabaseBackend.MySQL:
                    {
                        return new MySqlColumnValuePair(column, value);
                    }
                default:
                    {
                        // NoBackend ends up here, so a backend must be set before any column value
                        // pairs are built.
                        throw new NoDatabaseBackendDefinedException();
                    }
            }
        }


        public override string ConvertToSqlValue(object value, bool encryptString = true)
        {
            switch (_backend)
            {
                case DatabaseBackend.MicrosoftSQL:
                    {
                        return MsSqlColumnValuePair.ToSqlValue(value, encryptString);
                    }
                case DatabaseBackend.MySQL:
                    {
                        return MySqlColumnValuePair.ToSqlValue(value, encryptString);
                    }
                default:
                    {
                        throw new NoDatabaseBackendDefinedException();
                    }
            }
        }


        /// <summary>
        /// Uses the backend passed in rather than this factory's own, and calls ToSqlValue without
        /// the encryptString argument.
        /// </summary>
        public override string ConvertToSqlValue(object value, DatabaseBackend databaseBackend)
        {
            switch (databaseBackend)
            {
                case DatabaseBackend.MicrosoftSQL:
                    {
                        return MsSqlColumnValuePair.ToSqlValue(value);
                    }
                case DatabaseBackend.MySQL:
                    {
                        return MySqlColumnValuePair.ToSqlValue(value);
                    }
                default:
                    {
                        throw new NoDatabaseBackendDefinedException();
                    }
            }
        }

        public bool IsOtherThreadInTransaction()
        {
            // Reads the registry that Instance creates, so Instance must have been read at least
            // once before this is called.
            return _instances.Values.Any(factory => factory._threadId != _threadId && factory.InTransaction);
        }

        public bool IsOtherThreadInConnection()
        {
            // A non-null Connection means that thread still holds uses of its shared connection.
            return _instances.Values.Any(factory => factory._threadId != _threadId && factory.Connection != null);
        }


        /// <summary>
        /// Performs an update on a specific column for an arbitrary number of records.
        /// </summary>
        public void MultiRecordUpdate<TValue>(string tableName, string columnName, TValue newValue,
            IEnumerable<System.Guid> recordIds)
        {
            if (recordIds == null) throw new System.ArgumentNullException("recordIds");
            using (IDbUpdateCommand updateCommand = Instance.GetUpdateDataCommand())
            {
                updateCommand.TableName = tableName;
                // Column and key names are built from the table name as a prefix: table "Case"
                // with column "Name" updates "CaseName" where "CaseGUID" is one of the ids.
                updateCommand.AddValue(tableName + columnName, newValue);
                updateCommand.Where.AddWhere(tableName + "GUID", recordIds);
                updateCommand.Execute();
            }
        }

        public System.DateTime GetServerTime()
        {
            using (IDbSelectCommand cmd = GetSelectDataCommand())
            {
                // Reads the database server's clock, not the local one, from column 0 of the
                // single result row.
                cmd.Execute(IsMySQL ? "SELECT NOW()" : "SELECT getdate()");
                cmd.Read();
                return cmd.GetDateTime(0);
            }
        }
    }
}
