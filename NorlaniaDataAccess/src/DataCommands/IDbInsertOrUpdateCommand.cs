using System;

namespace Norlania.DataAccess.DataCommands
{
    /// <summary>
    ///     Interface for common functions between a MySQL insert command
    ///     and a MySQL update command.
    /// </summary>
    public interface IDbInsertOrUpdateCommand : IDataCommand, IDisposable
    {
        /// <summary>
        ///     Add a column name and a corresponding value to the MySQL "insert" command 
        ///     or an MySQL "update" command.
        /// </summary>
        /// <param name="columnName">column name in MySQL table</param>
        /// <param name="value">value of the column name</param>
        void AddValue(string columnName, object value);

        /// <summary>
        ///     There may different values of FieldCount depending on the concrete class.
        ///     Generally, it tells you how many fields you added to this update command.
        /// </summary>
        int FieldCount { get; }
    }
}
