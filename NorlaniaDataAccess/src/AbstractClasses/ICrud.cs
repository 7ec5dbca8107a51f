#region

using System;
using System.Collections.Generic;

#endregion


namespace Norlania.DataAccess.AbstractClasses
{
    /// <summary>
    ///     An implementation of the "Data Layer Object" design pattern.
    ///     Create, Read, Update, and Delete (CRUD) can be done to a data object object and
    ///     its table.
    ///     <p>
    ///         An "IData" object represents one data field in a table.
    ///         An "ICrud" object represents one data record.
    ///     </p>
    ///     <p>
    ///         An "IData" object can also perform the functions of an "ICrud" object.
    ///         This is useful when one "ICrud" object and one database table is all that is
    ///         needed.
    ///     </p>
    /// </summary>
    public interface ICrud
    {
        /// <summary>
        ///     Event is triggered after deleting, updating data but not after adding data.
        /// </summary>
        event DataChangedEventHandler DataChanged;

        /// <summary>
        ///     Event is triggered after adding data.
        /// </summary>
        event DataChangedEventHandler DataAdded;

        /// <summary>
        ///     Event is triggered after deleting data.
        /// </summary>
        event DataChangedEventHandler DataRemoved;

        /// <summary>
        /// Returns a fresh data object for this table; the contract does not say whether NewData is
        /// set on it.
        /// </summary>
        IData Create();
        /// <summary>
        /// Unlike Clone below, the contract does not promise distinct field objects, so changes to
        /// the copy may reach the source.
        /// </summary>
        IData Copy(IData data);

        /// <summary>
        ///     Creates an "IData" object that is deep cloned from the supplied "IData" object.
        ///     Every property of the new object is equal to, but distinct from, the current
        ///     object.
        /// </summary>
        /// <param name="data">Reference to the original</param>
        /// <returns>A new "IData" object with same information but distinct properties</returns>
        IData Clone(IData data);

        /// <summary>
        ///     Result of whether the data record specified is present in database.
        /// </summary>
        /// <param name="id">Id of the database record</param>
        /// <returns>Boolean</returns>
        bool Exists(Guid id);

        /// <summary>
        ///     Retrieve a data object from database using id.
        /// </summary>
        /// <param name="id">Id of the database record</param>
        /// <returns>IData</returns>
        IData Read(Guid id);

        /// <summary>
        ///     Read() method will only retrieve a record that is not marked "Deleted = True"
        ///     in the database. To retrieve a record that is marked "Deleted = True", use ReadIncludingDeletedRecord().
        /// </summary>
        /// <returns>All non-deleted records from database</returns>
        ICollection<IData> ReadList();

        /// <summary>
        ///     Read() method will only retrieve records that is not marked "Deleted = True"
        ///     in the database. To retrieve a record that is marked "Deleted = True", use ReadIncludingDeletedRecord().
        /// </summary>
        /// <param name="filter">Filter used to read specific records then all</param>
        /// <returns>All non-deleted records from database</returns>
        ICollection<IData> ReadList(IDataFilter filter);

        /// <summary>
        ///     Read all including the records that were marked "Deleted = True".
        /// </summary>
        /// <returns>All records from database, including deleted ones</returns>
        ICollection<IData> ReadListIncludingDeletedRecords();

        /// <summary>
        ///     Read all including the records that were marked "Deleted = True".
        /// </summary>
        /// <param name="filter">Filter used to read specific records then all</param>
        /// <returns>All records from database, including deleted ones</returns>
        ICollection<IData> ReadListIncludingDeletedRecords(IDataFilter filter);

        /// <summary>
        ///     Read into a collection of data object drom database.
        ///     Records marked "Deleted = True" will NOT be retrieved.
        /// </summary>
        /// <returns>A collection of non-deleted records</returns>
        IDictionary<System.Guid, IData> ReadDictionary();

        /// <summary>
        ///     Read into a collection of data object drom database.
        ///     Records marked "Deleted = True" will NOT be retrieved.
        /// </summary>
        /// <param name="filter">Filter used to read specific records then all</param>
        /// <returns>Dictionary of non-deleted records</returns>
        IDictionary<System.Guid, IData> ReadDictionary(IDataFilter filter);

        /// <summary>
        ///     Write a data object in database. Only data fields marked "dirty" will be written.
        /// </summary>
        /// <param name="data">Data object that stores a record to be saved to database</param>
        void Write(IData data);

        /// <summary>
        ///     Write a data object in database.
        ///     If ignoreDirtyFlag is true, the data object will be saved regardless weather it has been changed.
        ///     If ignoreDirtyFlag is false, only dirty field will be saved.
        /// </summary>
        /// <param name="data">Data object that stores a record to be saved to database</param>
        /// <param name="ignoreDirtyFlag">Weather to ignore the "dirty" flag for all fields</param>
        void Write(IData data, bool ignoreDirtyFlag);

        /// <summary>
        ///     Delete a data record from database based on ID supplied.
        /// </summary>
        /// <param name="id">ID the data</param>
        void Delete(System.Guid id);

        /// <summary>
        ///     Return name of the table this object represents
        /// </summary>
        string TableName { get; }

        /// <summary>
        ///     Retrieves the information from the current
        ///     row in a select command into a data object.
        /// </summary>
        /// <param name="selectCmd">MySQL command used to store row of fields</param>
        /// <param name="data">Object to be filled</param>
        bool ReadFromSelectCommand(DataCommands.IDbSelectCommand selectCmd, out IData data);

        /// <summary>
        ///     All fields from the current row in the select command
        ///     will be read into an IData object.
        /// </summary>
        /// <param name="selectCmd">
        ///     Command to be stored in the object that will be returned
        /// </param>
        /// <returns>IData object with no fields selected</returns>
        IData GetCurrentData(DataCommands.IDbSelectCommand selectCmd);

        /// <summary>
        ///     Special fields handling
        /// </summary>
        void SetRecordInformationFields(DataCommands.IDbSelectCommand selectCmd);

        /// <summary>
        /// Fills the data fields from the current row of the select command; call it only after
        /// Read() has returned true.
        /// </summary>
        void SetDataFields(DataCommands.IDbSelectCommand selectCmd);

        /// <summary>
        ///     Method to validate maximum length of data
        /// </summary>
        /// <param name="data">dataobject</param>
        ValidateResult ValidateMaxLength(IData data);

        /// <summary>
        ///     Method to initialize the maximum fields length
        /// </summary>
        void InitializeMaxLengths();

        /// <summary>
        ///     Encrypts all string fields.
        /// </summary>
        void EncryptAllStrings();

        /// <summary>
        ///     Decrypts all string fields.
        /// </summary>
        void DecryptAllStrings();
    }
}
