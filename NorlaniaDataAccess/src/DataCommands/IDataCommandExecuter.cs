namespace Norlania.DataAccess.DataCommands
{
    /// <summary>
    ///     Interface for actually executing SQL with MySqlCommand and MySqlDataReader.
    /// </summary>
    internal interface IDataCommandExecuter
    {
        /// <summary>
        ///     Execute the SQL specified in the IDataCommand argument.
        /// </summary>
        /// <param name="dataCommand">
        ///     SQL defined in the IDataCommand object. MySqlCommand's ExecuteNonQuery is used to execute the SQL in
        ///     the IDataCommand object
        /// </param>
        void ExecuteNonQuery(IDataCommand dataCommand);

        /// <summary>
        ///     Run the SQL specfied on a select command object.
        /// </summary>
        /// <param name="selectCommand">
        ///     Object of MySqlCommand, whose ExecuteScalar method will be called.
        /// </param>
        object ExecuteScalar(IDbSelectCommand selectCommand);

        /// <summary>
        ///     Execute SQL againt the database using a service method of MySql.Data.MySqlClient.MySqlCommand.
        /// </summary>
        /// <param name="executeCommand">
        ///     This should contain the SQL statement to run, executed againt MySql.Data.MySqlClient.MySqlCommand.
        /// </param>
        object ExecuteScalar(IDbExecuteCommand executeCommand);

        /// <summary>
        ///     Run the SQL specfied on a select command object.
        /// </summary>
        /// <param name="selectCommand">
        ///     Object of MySqlCommand, whose ExecuteReader method will be called.
        /// </param>
        /// <returns>
        ///     Object of MySqlDataReader, whose Read() method needs to be called repeatedly to read data from DB.
        /// </returns>
        System.Data.IDataReader ExecuteReader(IDbSelectCommand selectCommand);

        /// <summary>
        ///     Execute the SQL specfied in the string argument.
        /// </summary>
        /// <param name="sqlStatement">SQL</param>
        /// <returns>
        ///     Object of MySqlDataReader, whose Read() method needs to be called repeatedly to read data from DB.
        /// </returns>
        System.Data.IDataReader ExecuteReader(string sqlStatement);
    }
}
