namespace Norlania.DataAccess.DataCommands
{
    /// <summary>
    ///     Interface for MySQL select, insert, update, and delete commands.
    /// </summary>
    public interface IDataCommand
    {
        /// <summary>
        ///     Set the table of the SQL you are about to run
        /// </summary>
        string TableName { set; }

        /// <summary>
        ///     Returns the actual SQL.
        /// </summary>
        string CommandText { get; }

        /// <summary>
        ///     Command the SQL to run.
        /// </summary>
        void Execute();

        /// <summary>
        ///     For testing purpose only, if DebugMode is true the SQL will be 
        ///     stored in property CommandText, but not actually run.
        /// </summary>
        bool DebugMode { get; set; }
    }
}
