using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections;
using System.Data;
using System.Linq;
using Norlania.DataAccess.DataCommands;
using Norlania.DataAccess.Crypto;
using Norlania.Library.Crypto;
using Norlania.Library.DataTypes;

using TypeOf = Norlania.Library.TypeOf;

namespace Norlania.DataAccess.AbstractClasses
{
    /// <summary>
    /// Data access for one table. Every column is named TableName + field.DatabaseField, and each
    /// table needs GUID, IsDeleted and LastModifiedTime columns with that prefix. Deletes are soft:
    /// they set IsDeleted.
    /// </summary>
    public abstract class Crud<TData> : ICrud
        where TData : class, IData, new()
    {
        private object _maxLengthOfStringFieldsLock = new object();
        private ConcurrentDictionary<string, int> _maxLengthOfStringFields;

        /// <summary>
        /// The database name holding the table containing the data.
        /// </summary>
        public abstract string TableName {get;}

        /// <summary>
        /// Loads the maximum length of every varchar and nvarchar column in the
        /// table, so that string fields can be checked before they are stored.
        /// The lengths are only loaded once.
        /// </summary>
        public void InitializeMaxLengths()
        {
            if(_maxLengthOfStringFields != null)
                return;

            // The first check skips the lock once lengths are loaded; the second stops a thread
            // that waited on the lock from querying again.
            lock(_maxLengthOfStringFieldsLock)
            {
                if(_maxLengthOfStringFields != null)
                    return;

                var lengths = new ConcurrentDictionary<string, int>();

                using (IDbSelectCommand dbGetColumnSizes = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    dbGetColumnSizes.TableName = "INFORMATION_SCHEMA.COLUMNS";
                    dbGetColumnSizes.AddField("COLUMN_NAME");
                    dbGetColumnSizes.AddField("CHARACTER_MAXIMUM_LENGTH");

                    dbGetColumnSizes.Where.AddWhere("TABLE_NAME", TableName);
                    dbGetColumnSizes.Where.AddWhere("DATA_TYPE", new string[] {"varchar", "nvarchar"});

                    // MySQL lists the columns of every database in INFORMATION_SCHEMA, so without
                    // this filter a table of the same name in another database would add its
                    // lengths too.
                    if (DataCommandFactory.Instance.IsMySQL)
                        dbGetColumnSizes.Where.AddWhere("TABLE_SCHEMA", DataCommandFactory.Instance.Database);

                    dbGetColumnSizes.Execute();

                    while (dbGetColumnSizes.Read())
                    {
                        string columnName = dbGetColumnSizes.GetString("COLUMN_NAME");
                        int characterMaximumLength = dbGetColumnSizes.GetInteger("CHARACTER_MAXIMUM_LENGTH");
                        
                        // Schema column names already carry the table prefix, so keys look like
                        // "CustomerName" for table "Customer" and field "Name", matching the
                        // TableName + DatabaseField lookups below. A duplicate column name
                        // overwrites the earlier length.
                        lengths[columnName] = characterMaximumLength;
                    }
                }

                _maxLengthOfStringFields = lengths;
            }
        }

        /// <summary>
        /// This method is provided so if the data includes any strings, then the max lengths can be setup
        /// for those fields, so that they will be checked before saved.
        /// </summary>
        /// <param name="data"></param>
        protected void SetStringMaxLengths(TData data)
        {
            InitializeMaxLengths();

            foreach (IDataField field in data.DataFields)
            {
                if (field is DataStringField)
                {
                    int maxLength;
                    
                    // Columns without a schema length leave MaxLength as it was, which
                    // ValidateMaxLength then treats as unset.
                    if (_maxLengthOfStringFields.TryGetValue(TableName + field.DatabaseField, out maxLength))
                        ((DataStringField)field).MaxLength = maxLength;
                }
            }
        }

        public ValidateResult ValidateMaxLength(IData data)
        {
            TData typedData = data as TData;

            // as gives null both for a null argument and for a record of another type, so both
            // cases throw here.
            if (typedData == null)
                throw new NullReferenceException("ValidateMaxLength: data should not be null and of the correct type");

            return ValidateMaxLength(typedData);
        }

        public ValidateResult ValidateMaxLength(TData data)
        {
            if(data == null)
                throw new NullReferenceException("ValidateMaxLength: data should not be null");

            foreach (IDataField field in data.DataFields)
            {
                if (field is DataStringField)
                {
                    DataStringField dataStringField = field as DataStringField;

                    // Zero or less means no length has been set yet. If the column is not found,
                    // TryGetValue leaves maxLength at 0, so the field stays unchecked and the
                    // lookup repeats on every call.
                    if (dataStringField.MaxLength <= 0)
                    {
                        if(_maxLengthOfStringFields == null)
                            InitializeMaxLengths();

                        int maxLength;

                        _maxLengthOfStringFields.TryGetValue(TableName + field.DatabaseField, out maxLength);
                        dataStringField.MaxLength = maxLength;
                    }

                    // Check the length of the value as it will be stored, that is
                    // after encryption and encoding.
                    if (dataStringField.MaxLength > 0)
                    {
                        // Returns at the first field that is too long, so only that field is
                        // reported.
                        if (StringTools.EncodeAsSqlSafeAsciiString(DatabaseEncryption.Instance.Encrypt(dataStringField.Value, false)).Length > dataStringField.MaxLength)
                            return new ValidateResult { Valid = false, Field = dataStringField };
                    }
                }
            }
            return new ValidateResult { Valid = true };
        }

        public event DataChangedEventHandler DataChanged;

        public event DataChangedEventHandler DataAdded;

        public event DataChangedEventHandler DataRemoved;

        /// <summary>
        /// Creates a new data record
        /// </summary>
        public TData Create()
        {
            // The new record has a fresh Id and NewData set by the RecordAbstract constructor, so
            // writing it inserts a row.
            TData data = new TData();

            SetStringMaxLengths(data);

            data.RecordInformation.TableName = TableName;
            return data;
        }

        /// <summary>
        /// Clones the object, both it's data and recordset info. NewData will be false though.
        /// </summary>
        /// <param name="original"></param>
        /// <returns></returns>
        public IData Clone(IData original)
        {
            return Clone((TData)original);
        }

        /// <summary>
        /// Clones the object, both it's data and recordset info. NewData will be false though.
        /// </summary>
        /// <param name="original"></param>
        /// <returns></returns>
        public TData Clone(TData original)
        {
            TData clone = Copy(original);
            // Copy gave the clone a fresh Id; replacing its record information with a clone of the
            // original's makes it share the original's Id, so Equals treats both as the same
            // record.
            clone.RecordInformation = (RecordInfo)original.RecordInformation.Clone();

            return clone;
        }

        /// <summary>
        /// Copy data, except the recordset information.
        /// </summary>
        /// <param name="original"></param>
        /// <returns></returns>
        public IData Copy(IData original)
        {
            return Copy((TData)original);
        }

        /// <summary>
        /// Copies data, except the recordset information.
        /// </summary>
        /// <param name="original"></param>
        /// <returns></returns>
        public TData Copy(TData original)
        {
            // The copy keeps the fresh Id and NewData from Create, so writing it inserts a second
            // row rather than updating the original.
            TData data = Create();
            data.CopyDataFrom(original);

            return data;
        }

        /// <summary>
        /// Finds out if the id exists in this table.
        /// </summary>
        /// <param name="id">The unique id for the data</param>
        /// <returns>true if the data is found</returns>
        public bool Exists(Guid id)
        {
            // Soft-deleted rows still count as existing, since IsDeleted is not filtered here.
            using (IDbSelectCommand dbSelect = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                string GuidFieldName = TableName + "GUID";

                dbSelect.TableName = TableName;
                dbSelect.AddField(GuidFieldName);

                dbSelect.Where.AddWhere(GuidFieldName, id);
                dbSelect.Execute();

                return dbSelect.Read();
            }
        }

        /// <summary>
        /// Throws DataNotFoundException when no row has the id; use TryRead when absence is
        /// expected. Soft-deleted rows are returned too, with Deleted set.
        /// </summary>
        public TData Read(Guid id)
        {
            TData data;

            if (TryRead(id, out data))
                return data;

            throw new DataNotFoundException(TableName, id);
        }

        /// <summary>
        /// Reads the data with the id from this table, if it exists.
        /// </summary>
        /// <param name="id">The unique id for the data</param>
        /// <returns>true if the data is read</returns>
        public bool TryRead(Guid id, out TData result)
        {
            if (ReadFromDatabase(ref id, out result))
                return true;

            return false;
        }

        /// <summary>
        /// Reads a data object from the database.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool ReadFromDatabase(ref Guid id, out TData data)
        {
            using (IDbSelectCommand dbSelect = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dbSelect.TableName = TableName;

                dbSelect.Where.AddWhere(TableName + "GUID", id);
                SetRecordInformationFields(dbSelect);
                SetDataFields(dbSelect);

                dbSelect.Execute();
                return ReadFromSelectCommand(dbSelect, out data);
            }
        }

        /// <summary>
        /// Reads the next record of the select query and sets the object to its attributes.
        ///
        /// The select query has been executed, and this method calls the Read() method
        /// on the Select command.
        /// </summary>
        /// <param name="selectCmd"></param>
        /// <returns></returns>
        public bool ReadFromSelectCommand(IDbSelectCommand selectCmd, out TData data)
        {
            // data is always a new object, also when no row remains, so callers must check the
            // return value rather than test for null.
            data = new TData();
            SetStringMaxLengths(data);

            return ReadDataFromSelectCommand(selectCmd, data);
        }

        bool ICrud.ReadFromSelectCommand(IDbSelectCommand selectCmd, out IData data)
        {
            data = new TData();
            SetStringMaxLengths((TData)data);

            return ReadDataFromSelectCommand(selectCmd, data);
        }

        /// <summary>
        /// Reads the next record of the select query and sets the object to its attributes.
        ///
        /// The select query has been executed, and this method calls the Read() method
        /// on the Select command.
        /// </summary>
        /// <param name="selectCmd"></param>
        /// <returns></returns>
        protected bool ReadDataFromSelectCommand(IDbSelectCommand selectCmd, IData data)
        {
            // This advances the cursor, so callers must not call Read themselves first, or a row
            // is skipped.
            if (selectCmd.Read())
            {
                ReadRecordInformation(data.RecordInformation, selectCmd);
                ReadDataFields(data, selectCmd);

                return true;
            }

            return false;
        }

        /// <summary>
        /// This function returns just the fields for the current data in the selectCmd.
        /// It will not advance to the next set of fields in the select statement.
        /// 
        /// Please make sure that the selectCmd contains a valid set of results by calling read
        /// on it first.
        /// </summary>
        /// <param name="selectCmd"></param>
        /// <returns></returns>
        public TData GetCurrentData(IDbSelectCommand selectCmd)
        {
            // Reads the row the cursor is on; the caller must already have called Read and got
            // true.
            TData data = new TData();
            SetStringMaxLengths(data);

            ReadRecordInformation(data.RecordInformation, selectCmd);
            ReadDataFields(data, selectCmd);

            return data;
        }

        IData ICrud.GetCurrentData(IDbSelectCommand selectCmd)
        {
            return GetCurrentData(selectCmd);
        }

        /// <summary>
        /// This function sets up the readList with all the fields needed to match up with the 
        /// read record information function. Please first set the table name in the select command
        /// before calling this function.
        /// </summary>
        /// <param name="selectCmd"></param>
        /// <returns></returns>
        public void SetRecordInformationFields(IDbSelectCommand selectCmd)
        {
            // Every table must have these three columns with the table prefix, e.g. "CustomerGUID"
            // for table "Customer".
            selectCmd.AddField(TableName + "GUID");
            selectCmd.AddField(TableName + "IsDeleted");
            selectCmd.AddField(TableName + "LastModifiedTime");
        }

        /// <summary>
        /// This function sets up the readList with all the data fields. Please first set
        /// the table name in the select command before calling this function.
        /// </summary>
        /// <param name="selectCmd"></param>
        /// <returns></returns>
        public void SetDataFields(IDbSelectCommand selectCmd)
        {
            // A throwaway instance, used only to list the fields; its values are never read.
            TData t = new TData();

            foreach (IDataField field in t.DataFields)
                selectCmd.AddField(TableName + field.DatabaseField);
        }

        /// <summary>
        /// Check's the ordinal records in the select command and pulls out all the relevant records
        /// values and puts it into the record information instance.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="selectCmd"></param>
        public void ReadRecordInformation(RecordInfo info, IDbSelectCommand selectCmd)
        {
            // Column positions come from a cache keyed by the SQL text, so name lookups happen
            // once per distinct statement.
            var ordinalNumbers = GetRecordOrdinalNumbers(selectCmd);

            info.NewData = false;
            info.Id = selectCmd.GetGuid(ordinalNumbers.OrdinalGuid);
            info.Deleted = selectCmd.GetBoolean(ordinalNumbers.OrdinalIsDeleted);
            info.TableName = TableName;
            info.LastModifiedTime = selectCmd.GetDateTime(ordinalNumbers.OrdinalLastModifiedTime);
        }

        /// <summary>
        /// Keyed by CommandText, since the same SQL returns the same column order. Nothing removes
        /// entries, so the cache grows with each distinct statement, such as selects with different
        /// filters.
        /// </summary>
        private ConcurrentDictionary<string, RecordOrdinalNumbers> _recordOrdinalCache = new ConcurrentDictionary<string, RecordOrdinalNumbers>();

        private RecordOrdinalNumbers GetRecordOrdinalNumbers(IDbSelectCommand selectCmd)
        {
            RecordOrdinalNumbers ordinalNumber;
            string commandText = selectCmd.CommandText;

            // Two threads missing together both look up the ordinals; they compute the same
            // values, so the later write only replaces an equal entry.
            if (_recordOrdinalCache.TryGetValue(commandText, out ordinalNumber))
                return ordinalNumber;

            ordinalNumber = new RecordOrdinalNumbers();
            ordinalNumber.OrdinalGuid = selectCmd.LookUpOrdinal(TableName + "GUID");
            ordinalNumber.OrdinalIsDeleted = selectCmd.LookUpOrdinal(TableName + "IsDeleted");
            ordinalNumber.OrdinalLastModifiedTime = selectCmd.LookUpOrdinal(TableName + "LastModifiedTime");

            _recordOrdinalCache[commandText] = ordinalNumber;

            return ordinalNumber;
        }

        private struct RecordOrdinalNumbers
        {
            public int OrdinalGuid;
            public int OrdinalLastModifiedTime;
            public int OrdinalIsDeleted;
        }

        private ConcurrentDictionary<string, Dictionary<string, FieldMetaInfo>> _fieldMetaInfoCache = new ConcurrentDictionary<string, Dictionary<string, FieldMetaInfo>>();

        /// <summary>
        /// This function allows us to get the ordinal of each field in all the fields. It also returns
        /// a pointer to the specific method used to read the data associated with the ordinal.
        /// This improves performance because each statement is cached in both of these collections,
        /// so we can lookup the loaded command statement.
        /// </summary>
        /// <param name="selectCmd"></param>
        /// <returns></returns>
        private Dictionary<string, FieldMetaInfo> GetFieldMetaInfo(IDbSelectCommand selectCmd, IData data)
        {
            // The whole build runs under the lock, so a plain Dictionary is only published to the
            // cache once it is fully filled.
            lock (_fieldMetaInfoCache)
            {
                Dictionary<string, FieldMetaInfo> fieldMetaInfo;
                string commandText = selectCmd.CommandText;

                if (_fieldMetaInfoCache.TryGetValue(commandText, out fieldMetaInfo))
                    return fieldMetaInfo;

                ICollection<IDataField> DataFields = data.DataFields;
                FieldMetaInfo metaInfo;

                fieldMetaInfo = new Dictionary<string, FieldMetaInfo>(DataFields.Count);

                foreach (IDataField field in DataFields)
                {
                    metaInfo = new FieldMetaInfo();

                    Type fieldType = field.DataType;
                    string fieldName = TableName + field.DatabaseField;

                    // Ordinals are looked up by the prefixed column name, but the result is keyed
                    // by the bare DatabaseField, which is how ReadDataFields looks it up.
                    metaInfo.Ordinal = selectCmd.LookUpOrdinal(fieldName);
                    metaInfo.Type = fieldType;

                    // The read method is chosen once per statement rather than per row. Enums get
                    // none and are read as integers in ReadDataFields; any other type throws on
                    // the first read of a statement.
                    if (fieldType.Equals(TypeOf.String))
                        metaInfo.ReadFunction = ReadString;
                    else if (fieldType.Equals(TypeOf.Boolean))
                        metaInfo.ReadFunction = ReadBoolean;
                    else if (fieldType.Equals(TypeOf.Trivalent))
                        metaInfo.ReadFunction = ReadTrivalent;
                    else if (fieldType.Equals(TypeOf.Byte))
                        metaInfo.ReadFunction = ReadByte;
                    else if (fieldType.Equals(TypeOf.Int))
                        metaInfo.ReadFunction = ReadInteger;
                    else if (fieldType.Equals(TypeOf.Long))
                        metaInfo.ReadFunction = ReadLong;
                    else if (fieldType.Equals(TypeOf.Decimal))
                        metaInfo.ReadFunction = ReadDecimal;
                    else if (fieldType.Equals(TypeOf.DateTime))
                        metaInfo.ReadFunction = ReadDateTime;
                    else if (fieldType.Equals(TypeOf.Guid))
                        metaInfo.ReadFunction = ReadGuid;
                    else if (fieldType.Equals(TypeOf.Language))
                        metaInfo.ReadFunction = ReadLanguage;
                    else if (fieldType.IsEnum)
                        metaInfo.ReadFunction = null;
                    else
                        throw new NotSupportedException("Type " + fieldType.ToString() + " not supported in Crud.ReadDataFields"); 

                    // Add throws if two fields of the record share a DatabaseField.
                    fieldMetaInfo.Add(field.DatabaseField, metaInfo);
                }

                _fieldMetaInfoCache[commandText] = fieldMetaInfo;

                return fieldMetaInfo;
            }
        }

        struct FieldMetaInfo
        {
            public Type Type;
            public ReadTypedData ReadFunction;
            public int Ordinal;
        }

        delegate object ReadTypedData(IDbSelectCommand selectCmd, int ordinal);

        private object ReadString(IDbSelectCommand selectCmd, int ordinal)
        {
            return selectCmd.GetString(ordinal);
        }

        private object ReadBoolean(IDbSelectCommand selectCmd, int ordinal)
        {
            return selectCmd.GetBoolean(ordinal);
        }

        private object ReadTrivalent(IDbSelectCommand selectCmd, int ordinal)
        {
            return selectCmd.GetTrivalent(ordinal);
        }

        private object ReadByte(IDbSelectCommand selectCmd, int ordinal)
        {
            return selectCmd.GetByte(ordinal);
        }

        private object ReadInteger(IDbSelectCommand selectCmd, int ordinal)
        {
            return selectCmd.GetInteger(ordinal);
        }

        private object ReadLong(IDbSelectCommand selectCmd, int ordinal)
        {
            return selectCmd.GetLong(ordinal);
        }

        private object ReadDecimal(IDbSelectCommand selectCmd, int ordinal)
        {
            return selectCmd.GetDecimal(ordinal);
        }

        private object ReadDateTime(IDbSelectCommand selectCmd, int ordinal)
        {
            return selectCmd.GetDateTime(ordinal);
        }

        private object ReadGuid(IDbSelectCommand selectCmd, int ordinal)
        {
            return selectCmd.GetGuid(ordinal);
        }

        private object ReadLanguage(IDbSelectCommand selectCmd, int ordinal)
        {
            return selectCmd.GetLanguage(ordinal);
        }

        /// <summary>
        /// Check's the ordinal records in the select command and pulls out all the relevant records
        /// values and puts it into the Data Field instances that are in the data object.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="selectCmd"></param>
        public void ReadDataFields(IData data, IDbSelectCommand selectCmd)
        {
            ICollection<IDataField> DataFields = data.DataFields;
            IDictionary<string, FieldMetaInfo> fieldMetaInfo = GetFieldMetaInfo(selectCmd, data);

            foreach (IDataField field in DataFields)
            {
                FieldMetaInfo metaInfo;

                // A miss means this record's fields differ from those of the record the cache was
                // built from for the same SQL text; the message lists the cached keys and the
                // statement.
                if (!fieldMetaInfo.TryGetValue(field.DatabaseField, out metaInfo))
                {
                    string message = "Field " + field.DatabaseField + " not found in internal field dictionary." + Environment.NewLine;
                    message += "_fieldMetaInfo.Count = " + fieldMetaInfo.Count + Environment.NewLine;

                    foreach (string key in fieldMetaInfo.Keys)
                        message += key + ", ";

                    message += Environment.NewLine + "SQL Statement: " + selectCmd.CommandText;

                    throw new InvalidOperationException(message);
                }

                if (metaInfo.ReadFunction != null)
                {
                    field.Value = metaInfo.ReadFunction(selectCmd, metaInfo.Ordinal);
                }
                else if (metaInfo.Type.IsEnum)
                {
                    // Enum columns are stored as integers; Enum.ToObject also accepts values not
                    // defined in the enum.
                    field.Value = Enum.ToObject(metaInfo.Type, selectCmd.GetInteger(metaInfo.Ordinal));
                }
                else
                {
                    throw new InvalidOperationException("No ReadFunction defined for type " + metaInfo.Type.ToString());
                }

                // Setting Value marks a changed field dirty; clearing it here means a freshly read
                // record is not dirty, so Write skips it until something changes.
                field.Dirty = false;
            }
        }

        /// <summary>
        /// Returns a read only list of all the records.
        /// </summary>
        /// <returns></returns>
        public ICollection<TData> ReadList()
        {
            return ReadList((IDataFilter)null);
        }

        /// <summary>
        /// Returns a read only list of all the records, using the dataFilter to
        /// filter the types of records that are loaded.
        /// </summary>
        /// <param name="dataFilter"></param>
        /// <returns></returns>
        public ICollection<TData> ReadList(IDataFilter dataFilter)
        {
            var list = new List<TData>();

            ReadList(dataFilter, list);

            // The list is wrapped read-only; the records in it can still be changed and written.
            return list.AsReadOnly();
        }

        public IDictionary<Guid, TData> ReadDictionary()
        {
            return ReadDictionary((IDataFilter)null);
        }

        public IDictionary<Guid, TData> ReadDictionary(IDataFilter dataFilter)
        {
            var list = new List<TData>();

            ReadList(dataFilter, list);

            var result = new Dictionary<Guid, TData>(list.Count);

            foreach (TData data in list)
                result.Add(data.RecordInformation.Id, data);

            return result;
        }

        ICollection<IData> ICrud.ReadListIncludingDeletedRecords()
        {
            var list = new List<IData>();

            ReadList(null, list, false);

            return list.AsReadOnly();
        }

        public ICollection<TData> ReadListIncludingDeletedRecords()
        {
            var list = new List<TData>();

            ReadList(null, list, false);

            return list.AsReadOnly();
        }

        ICollection<IData> ICrud.ReadListIncludingDeletedRecords(IDataFilter dataFilter)
        {
            var list = new List<IData>();

            ReadList(dataFilter, list, false);

            return list.AsReadOnly();
        }

        public ICollection<TData> ReadListIncludingDeletedRecords(IDataFilter dataFilter)
        {
            var list = new List<TData>();

            ReadList(dataFilter, list, false);

            return list.AsReadOnly();
        }

        private void ReadList(IDataFilter dataFilter, IList result)
        {
            ReadList(dataFilter, result, true);
        }

        private void ReadList(IDataFilter dataFilter, IList result, bool excludeDeletedRecords)
        {
            // Loads the column lengths before the select is executed, so the SetStringMaxLengths
            // call for each row finds them loaded and runs no query.
            InitializeMaxLengths();

            // Load the records
            using (IDbSelectCommand selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                selectCmd.TableName = TableName;

                // Soft-deleted rows are left out unless the caller asks for them; the filter's
                // clauses are added after this one.
                if (excludeDeletedRecords)
                    selectCmd.Where.AddWhere(TableName + "IsDeleted", false);

                if (dataFilter != null)
                    dataFilter.SetWhereClauses(selectCmd);
                        
                SetRecordInformationFields( selectCmd );
                SetDataFields( selectCmd );

                selectCmd.Execute();

                TData data;
                
                while (ReadFromSelectCommand(selectCmd, out data))
                {
                    result.Add(data);
                }
            }
        }

        public void Write(TData data)
        {
            Write(data, false);
        }

        /// <summary>
        /// Writes the data object to the database
        /// </summary>
        /// <param name="data"></param>
        /// <param name="ignoreDirtyFlag"></param>
        public void Write(TData data, bool ignoreDirtyFlag )
        {
            bool isNewData = data.RecordInformation.NewData;

            // An existing record with no dirty field runs no command and raises no event. Deleted
            // is not a data field, so changing only Deleted does not count as dirty here.
            if (!isNewData && !ignoreDirtyFlag && !IsDirty(data))
                return;

            using (IDbInsertOrUpdateCommand saveDataCmd = isNewData
                ? DataCommandFactory.Instance.GetInsertDataCommand()
                : DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                // Use the where class just in case this is an Update statement.
                if (isNewData)
                    saveDataCmd.AddValue(TableName + "GUID", data.RecordInformation.Id);
                else
                    ((IDbUpdateCommand)saveDataCmd).Where.AddWhere(TableName + "GUID", data.RecordInformation.Id);

                saveDataCmd.TableName = TableName;
                // IsDeleted is written on every save, so an update always has at least one value
                // to set.
                saveDataCmd.AddValue(TableName + "IsDeleted", data.RecordInformation.Deleted);

                // New records write every field; updates write only dirty fields and leave the
                // other columns as stored.
                if (ignoreDirtyFlag || isNewData)
                    SetAllDataValues(data, saveDataCmd);
                else
                    SetDirtyDataValues(data, saveDataCmd);

                saveDataCmd.Execute();
                // Flags are cleared only after Execute returns; if it throws, the record stays new
                // or dirty and a retry writes the same values again.
                CleanDataFields(data);

                // Events fire only after the save. An existing record saved with Deleted set
                // raises DataRemoved instead of DataChanged; a new record always raises DataAdded,
                // even if Deleted.
                if (isNewData)
                    RaiseDataAdded(data.RecordInformation.Id);
                else if (data.RecordInformation.Deleted)
                    RaiseDataRemoved(data.RecordInformation.Id);
                else
                    RaiseDataChanged(data.RecordInformation.Id);
            }
        }

        private bool IsDirty(TData data)
        {
            foreach (IDataField field in data.DataFields)
            {
                if (field.Dirty == true)
                    return true;
            }

            return false;
        }

        private void SetDirtyDataValues(TData data, IDbInsertOrUpdateCommand saveDataCmd)
        {
            foreach (IDataField field in data.DataFields)
            {
                if (field.Dirty)
                    saveDataCmd.AddValue(TableName + field.DatabaseField, field.Value);
            }
        }

        private void SetAllDataValues(TData data, IDbInsertOrUpdateCommand saveDataCmd)
        {
            foreach (IDataField field in data.DataFields)
            {
                saveDataCmd.AddValue(TableName + field.DatabaseField, field.Value);
            }
        }

        private void CleanDataFields(TData data )
        {
            data.RecordInformation.NewData = false;

            foreach (IDataField field in data.DataFields)
            {
                field.Dirty = false;
            }
        }

        public void Delete(Guid id)
        {
            TData data;

            // An unknown id returns without a command or event. TryRead does not skip soft-deleted
            // rows, so deleting one again raises DataRemoved again.
            if(!TryRead(id, out data))
                return;

            data.RecordInformation.Deleted = true;

            using (IDbUpdateCommand saveDataCmd = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                saveDataCmd.Where.AddWhere(TableName + "GUID", id);
                saveDataCmd.TableName = TableName;
                saveDataCmd.AddValue(TableName + "IsDeleted", true);

                saveDataCmd.Execute();
            }

            RaiseDataRemoved(id);
        }

        /// <summary>
        /// Soft-deletes every row matching the filter in one update and raises no DataRemoved
        /// event. The filter must not be null.
        /// </summary>
        public void Delete(IDataFilter filter)
        {
            using (IDbUpdateCommand saveDataCmd = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                filter.SetWhereClauses(saveDataCmd);
                saveDataCmd.TableName = TableName;
                saveDataCmd.AddValue(TableName + "IsDeleted", true);

                saveDataCmd.Execute();
            }
        }

        /// <summary>
        /// Raise the DataChanged event.
        /// </summary>
        /// <param name="id"></param>
        private void RaiseDataChanged(Guid id)
        {
            if (DataChanged == null)
                return;

            var eventArgs = new DataChangedEventArgs();
            eventArgs.Id = id;
            eventArgs.Action = DataChangedEventArgs.DataAction.DataChanged;

            DataChanged(this, eventArgs);
        }

        /// <summary>
        /// Raise the DataAdded event.
        /// </summary>
        /// <param name="id"></param>
        private void RaiseDataAdded(Guid id)
        {
            if (DataAdded == null)
                return;

            var eventArgs = new DataChangedEventArgs();
            eventArgs.Id = id;
            eventArgs.Action = DataChangedEventArgs.DataAction.DataAdded;

            DataAdded(this, eventArgs);
        }

        /// <summary>
        /// Raise the DataRemoved event.
        /// </summary>
        /// <param name="id"></param>
        private void RaiseDataRemoved(Guid id)
        {
            if (DataRemoved == null)
                return;

            var eventArgs = new DataChangedEventArgs();
            eventArgs.Id = id;
            eventArgs.Action = DataChangedEventArgs.DataAction.DataRemoved;

            DataRemoved(this, eventArgs);
        }

        IData ICrud.Create()
        {
            return Create();
        }

        IData ICrud.Read(Guid id)
        {
            return Read(id);
        }

        ICollection<IData> ICrud.ReadList()
        {
            var list = new List<IData>();
            ReadList(null, list);

            return list.AsReadOnly();
        }

        ICollection<IData> ICrud.ReadList(IDataFilter filter)
        {
            var list = new List<IData>();
            ReadList(filter, list);

            return list.AsReadOnly();
        }

        IDictionary<Guid, IData> ICrud.ReadDictionary()
        {
            return ((ICrud)this).ReadDictionary((IDataFilter)null);
        }

        IDictionary<Guid, IData> ICrud.ReadDictionary(IDataFilter dataFilter)
        {
            var list = new List<IData>();

            ReadList(dataFilter, list);
            var result = new Dictionary<Guid, IData>(list.Count);

            foreach (IData datum in list)
            {
                TData data = (TData)datum;
                result.Add(data.RecordInformation.Id, data);
            }

            return result;
        }

        void ICrud.Write(IData data)
        {
            Write((TData)data);
        }

        void ICrud.Write(IData data, bool ignoreDirtyFlag)
        {
            Write((TData)data, ignoreDirtyFlag);
        }

        public void EncryptAllStrings()
        {
            ProcessAllStrings(true);
        }

        public void DecryptAllStrings()
        {
            ProcessAllStrings(false);
        }

        /// <summary>
        /// The select picks rows by whether their string columns start with the '#encrypted#'
        /// marker; each column's stored text is then checked again for the marker, so only columns
        /// that need it are written.
        /// </summary>
        protected void ProcessAllStrings(bool isEncryptionProcess)
        {
            // A lazy query, evaluated again on each use over the same field list; the names carry
            // the table prefix. Fields excluded by AbstractColumnValuePair are never touched.
            var stringDatabaseFields = new TData()
                .DataFields
                .Where(field => field is DataStringField && !AbstractColumnValuePair.ExcludeFieldFromEncryption(TableName + field.DatabaseField))
                .Select(field => TableName + field.DatabaseField);

            if (!stringDatabaseFields.Any())
                return;

            using (IDbSelectCommand dbSelect = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dbSelect.TableName = TableName;
                dbSelect.AddField(TableName + "GUID");

                var selectAllStrings = new List<string>();
                var notString = isEncryptionProcess ? "NOT" : string.Empty;

                foreach (string fieldName in stringDatabaseFields)
                {
                    dbSelect.AddField(fieldName);
                    // GetString returns the text decrypted, so the stored state is read from SQL.
                    dbSelect.AddFieldAs("CASE WHEN " + fieldName + " LIKE '#encrypted#%' THEN 1 ELSE 0 END", fieldName + "Encrypted");

                    // For a column "CustomerName" this gives "CustomerName NOT LIKE
                    // '#encrypted#%'" when encrypting and "CustomerName  LIKE '#encrypted#%'" when
                    // decrypting.
                    selectAllStrings.Add(fieldName + " " + notString + " LIKE '#encrypted#%'");
                }

                dbSelect.Where.AddWhereOr( selectAllStrings.ToArray() );

                dbSelect.Execute();

                while (dbSelect.Read())
                {
                    Guid id = dbSelect.GetGuid(TableName + "GUID");

                    using (IDbUpdateCommand dbUpdate = DataCommandFactory.Instance.GetUpdateDataCommand())
                    {
                        dbUpdate.TableName = TableName;
                        dbUpdate.Where.AddWhere(TableName + "GUID", id);

                        foreach (string fieldName in stringDatabaseFields)
                        {
                            string originalString = dbSelect.GetString(fieldName);
                            bool storedEncrypted = dbSelect.GetBoolean(fieldName + "Encrypted");

                            // encrypt if we need to.
                            if ( isEncryptionProcess && !storedEncrypted)
                            {
                                string encryptedString = DatabaseEncryption.Instance.Encrypt(originalString, true);

                                dbUpdate.AddValue(fieldName, encryptedString);
                            }
                            else if (!isEncryptionProcess && storedEncrypted)
                            {
                                dbUpdate.AddValue(fieldName, originalString);
                            }
                        }
                        
                        // A row whose columns are all already in the wanted state runs no update.
                        if(dbUpdate.FieldCount > 0)
                            dbUpdate.Execute();
                    }
                }
            }
        }
    }
}
