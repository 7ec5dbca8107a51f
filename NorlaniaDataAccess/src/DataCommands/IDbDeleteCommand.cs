using System;

namespace Norlania.DataAccess.DataCommands
{
    /// <summary>
    ///     Interface for a MySQL "delete" command.
    /// </summary>
    public interface IDbDeleteCommand : IDataCommand, IDisposable, IDbWhereClause
    {
    }
}
