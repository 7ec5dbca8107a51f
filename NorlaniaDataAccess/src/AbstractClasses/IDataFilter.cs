#region

using Norlania.DataAccess.DataCommands;

#endregion

namespace Norlania.DataAccess.AbstractClasses
{
    /// <summary>
    ///     Interface for a data filter. A data filter defines the SQL condition
    ///     for a SQL select command.
    /// </summary>
    public interface IDataFilter
    {
        /// <summary>
        ///     Reset this filter by removing all SQL where condition.
        /// </summary>
        void Reset();

        /// <summary>
        ///     Set SQL where conditions for select command specified.
        /// </summary>
        /// <param name="selectCmd">Where clauses to be set for this select command</param>
        void SetWhereClauses(IDbWhereClause selectCmd);

        /// <summary>
        ///     Return the where condition in a string that can be appended
        ///     to a SQL statement directly.
        /// </summary>
        string GetWhereString();
    }
}
