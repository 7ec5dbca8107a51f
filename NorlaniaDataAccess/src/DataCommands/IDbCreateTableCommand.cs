/*
 * Declares a disposable command that defines a table's columns through one Add method per column
 * type, with table name, command text and execution inherited from IDataCommand.
 */
#region

using System;

#endregion

namespace Norlania.DataAccess.DataCommands
{
    public interface IDbCreateTableCommand : IDataCommand, IDisposable
    {
        void AddStringField(string fieldName, int fieldLength);

        void AddByteField(string fieldName);

        void AddIntegerField(string fieldName);

        void AddLongField(string fieldName);

        void AddGuidField(string fieldName);

        void AddDateTimeField(string fieldName);

        void AddMoneyField(string fieldName);

        void AddPercentageField(string fieldName);

        /// <summary>
        /// Precision and scale are bytes, so each is limited to 0 to 255.
        /// </summary>
        void AddDecimalField(string fieldName, byte precision, byte scale);

        void AddBooleanField(string fieldName);
    }
}
