/*
 * Declares a disposable, parameterized procedure command; since Execute and ExecuteReader return
 * void, their outcomes are read through Result and DataReader.
 */
#region

using System;


#endregion

namespace Norlania.DataAccess.DataCommands
{
    public interface IDbExecuteCommand : IDisposable
    {
        string CommandText { get; }

        void Execute();

        void ExecuteReader();

        void AddParameter(string paramName, object value);

        string ProcedureName { get; set; }

        object Result { get; }

        System.Data.IDataReader DataReader { get; }
    }
}
