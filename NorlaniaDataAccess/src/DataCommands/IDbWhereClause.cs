namespace Norlania.DataAccess.DataCommands
{
    /// <summary>
    ///     Interface for a select command or an update command.
    ///     A select command or an update command uses "where" clause to 
    ///     specify conditions to find a record.
    /// </summary>
    public interface IDbWhereClause
    {
        /// <summary>
        ///     WhereClause object is added to a select command or an update
        ///     command to limit the data object that will be returned or modified.
        /// </summary>
        WhereClause Where { get; set; }
    }
}
