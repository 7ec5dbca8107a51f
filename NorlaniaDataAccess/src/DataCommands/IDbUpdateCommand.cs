#region

using System;

#endregion

namespace Norlania.DataAccess.DataCommands
{
    /// <summary>
    ///     Interface for a MySQL "update" command.
    /// </summary>
    public interface IDbUpdateCommand : IDbInsertOrUpdateCommand, IDataCommand, IDisposable, IDbWhereClause
    {
        /// <summary>
        ///     Update statement is in the form of:
        ///     UPDATE table SET field1=newvalue1;
        ///     AddValue() method can only add newvalue1 to the update command.
        /// </summary>
        /// <param name="value">new value for field1</param>
        void AddValue(string value);

        /// <summary>
        ///     Replace a column with a new value.
        ///     For example: UPDATE [Table] SET columnName = REPLACE(columnName, oldValue, newValue);
        /// </summary>
        /// <param name="column">The column to be updated</param>
        /// <param name="oldValue">Replace all occurances of this value</param>
        /// <param name="newValue">With this value</param>
        void Replace(string column, string oldValue, string newValue);
    }
}
