using Norlania.DataAccess.AbstractClasses;

namespace Norlania.DataAccess.DataCommands
{
    /// <summary>
    ///     Interfce to a factory class for data commands.
    /// </summary>
    public interface IDataCommandFactory
    {
        /// <summary>
        ///     Create a "select" type data command.
        /// </summary>
        /// <returns>An empty MySQL "select" command</returns>
        IDbSelectCommand GetSelectDataCommand();

        /// <summary>
        ///     Create a "delete" type data command.
        /// </summary>
        /// <returns>An empty MySQL "delete" command</returns>
        IDbDeleteCommand GetDeleteDataCommand();

        /// <summary>
        ///     Create an "insert" type data command.
        /// </summary>
        /// <returns>An empty MySQL database "insert" command</returns>
        IDbInsertCommand GetInsertDataCommand();

        /// <summary>
        ///     Create an "update" data command.
        /// </summary>
        /// <returns>An empty MySQL database "update" command</returns>
        IDbUpdateCommand GetUpdateDataCommand();

        /// <summary>
        /// Returns a command for a stored procedure or raw SQL, separate from the select, insert,
        /// update and delete builders.
        /// </summary>
        IDbExecuteCommand GetExecuteCommand();

        /// <summary>
        /// Runs the SQL inside a transaction unless useTransaction is false.
        /// </summary>
        void ExecuteCommand(string sql, bool useTransaction = true);

        /// <summary>
        /// Turns a value into SQL literal text; strings are encrypted unless encryptString is
        /// false.
        /// </summary>
        string ConvertToSqlValue(object value, bool encryptString = true);

        /// <summary>
        /// This overload formats the literal for the chosen backend and takes no encryption flag.
        /// </summary>
        string ConvertToSqlValue(object value, DataCommandFactoryBase.DatabaseBackend databaseBackend);
        string GetDatabaseConnectionString();

        /// <summary>
        /// Returns a command for the caller to fill in, with AddParameter, and then run.
        /// </summary>
        System.Data.IDbCommand GetDatabaseCommand();

        void AddParameter(System.Data.IDbCommand command, string paramName, System.Data.DbType paramType, object paramValue);

        /// <summary>
        /// The transaction begun here is the one exposed through the Transaction property.
        /// </summary>
        System.Data.IDbTransaction BeginTransaction();

        System.Data.IDbTransaction BeginTransaction(System.Data.IsolationLevel isolationLevel);

        /// <summary>
        /// The caller owns the returned open connection and must close or dispose it.
        /// </summary>
        System.Data.IDbConnection CreateNewOpenConnection();

        System.Data.IDbTransaction Transaction { get; }
    }
}
