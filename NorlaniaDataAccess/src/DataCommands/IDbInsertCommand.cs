using System;

namespace Norlania.DataAccess.DataCommands
{
    /// <summary>
    ///     Interface for a MySQL "insert" command.
    /// </summary>
    public interface IDbInsertCommand : IDbInsertOrUpdateCommand, IDataCommand, IDisposable
    {
    }
}
