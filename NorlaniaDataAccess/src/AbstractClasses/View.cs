/*
 * Gives read-only access to records stored behind a database view, turning each selected row into
 * a new TData whose record information and data fields are filled from columns named by prefixing
 * TableName. Reads build a select command from DataCommandFactory against ViewName, add the GUID
 * and IsDeleted columns plus one column per data field, execute it, and then pull rows one at a
 * time through ReadDataFromSelectCommand. Single-record reads go through an optional in-memory
 * dictionary that derived classes switch on or off, while list reads always query the database and
 * by default skip rows flagged as deleted. Every create, copy, write and delete entry point throws
 * NotSupportedException.
 */
using Norlania.DataAccess.DataCommands;
using Norlania.Library;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Norlania.DataAccess.AbstractClasses
{
    /// <summary>
    /// Derived classes supply TableName, which prefixes every column name, and ViewName, which is
    /// the source queried; TData needs a parameterless constructor because rows and field templates
    /// are built with new TData().
    /// </summary>
    public abstract class View<TData> : ICrud
        where TData : IData, new()
    {
        /// <summary>
        /// Id-keyed store used by Read; null means caching is off, and ReadFromCache then reports a
        /// miss without looking anything up.
        /// </summary>
        private Dictionary<Guid, TData> _cache = null;

        public event DataChangedEventHandler DataChanged;

        public event DataChangedEventHandler DataAdded;

        public event DataChangedEventHandler DataRemoved;

        protected abstract void Init();

        /// <summary>
        /// Always installs a fresh, empty dictionary, so calling it while caching is already on
        /// discards every record held so far.
        /// </summary>
        protected void TurnCacheOn()
        {
            _cache = new Dictionary<Guid, TData>();
        }

        /// <summary>
        /// Dropping the dictionary makes Read go to the database every time and stop storing
        /// results.
        /// </summary>
        protected void TurnCacheOff()
        {
            _cache = null;
        }

        #region Basic CRUD operations

        /// <summary>
        /// Like every writing member in this class, this throws so that callers, including those
        /// going through ICrud, learn that a view cannot produce records.
        /// </summary>
        public TData Create()
        {
            throw new NotSupportedException("This is a viewer, not designed to add data.");
        }

        public IData Clone(IData original)
        {
            throw new NotSupportedException("This is a viewer, not designed to add data.");
        }

        public IData Copy(IData original)
        {
            throw new NotSupportedException("This is a viewer, not designed to add data.");
        }

        public bool Exists(Guid id)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Looks in the cache first, then queries the view; a record found in the database is
        /// stored in the cache only while caching is on, and if neither source has the id a
        /// DataNotFoundException naming TableName and the id is thrown.
        /// </summary>
        public TData Read(Guid id)
        {
            if (ReadFromCache(ref id, out TData data))
            {
                return data;
            }

            if (ReadFromDatabase(ref id, out data))
            {
                if (_cache != null)
                {
                    // The key is the GUID column value read back from the row.
                    _cache.Add(data.RecordInformation.Id, data);
                }

                return data;
            }

            throw new DataNotFoundException(TableName, id);
        }

        /// <summary>
        /// Returns false with default(TData) both when caching is off and when the id is not
        /// cached, so the caller cannot tell these cases apart and simply falls through to the
        /// database.
        /// </summary>
        private bool ReadFromCache(ref Guid id, out TData data)
        {
            if (_cache == null)
            {
                data = default(TData);
                return false;
            }

            TData cachedData = new TData();
            if (_cache.TryGetValue(id, out cachedData))
            {
                data = cachedData;
                return true;
            }
            else
            {
                data = default(TData);
                return false;
            }
        }

        /// <summary>
        /// Filters the view on the GUID column for the id and reads only the first returned row;
        /// false means the query returned no rows.
        /// </summary>
        private bool ReadFromDatabase(ref Guid id, out TData data)
        {
            using (IDbSelectCommand selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                selectCmd.TableName = ViewName;

                // With TableName "Customer" the filter column is "CustomerGUID".
                selectCmd.Where.AddWhere(TableName + "GUID", id);

                SetRecordInformationFields(selectCmd);
                SetDataFields(selectCmd);

                selectCmd.Execute();

                return ReadFromSelectCommand(selectCmd, out data);
            }
        }

        /// <summary>
        /// Always assigns a fresh TData, even when it returns false, so callers must check the
        /// result before using data.
        /// </summary>
        public bool ReadFromSelectCommand(IDbSelectCommand selectCmd, out TData data)
        {
            data = new TData();

            return ReadDataFromSelectCommand(selectCmd, data);
        }

        /// <summary>
        /// Explicit ICrud form of the same step, handing the new TData back typed as IData.
        /// </summary>
        bool ICrud.ReadFromSelectCommand(IDbSelectCommand selectCmd, out IData data)
        {
            data = new TData();

            return ReadDataFromSelectCommand(selectCmd, data);
        }

        /// <summary>
        /// Advances the command by one row; on success fills data in place, record information
        /// first, and returns true, and once rows run out it returns false without touching data.
        /// </summary>
        protected bool ReadDataFromSelectCommand(IDbSelectCommand selectCmd, IData data)
        {
            if (selectCmd.Read())
            {
                ReadRecordInformation(data.RecordInformation, selectCmd);
                ReadDataFields(data, selectCmd);

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike ReadDataFromSelectCommand this does not advance the command, so the caller must
        /// already have positioned it on a row.
        /// </summary>
        public TData GetCurrentData(IDbSelectCommand selectCmd)
        {
            TData result = new TData();

            ReadRecordInformation(result.RecordInformation, selectCmd);
            ReadDataFields(result, selectCmd);

            return result;
        }

        IData ICrud.GetCurrentData(IDbSelectCommand selectCmd)
        {
            return GetCurrentData(selectCmd);
        }

        /// <summary>
        /// Must be called before Execute so the command returns the two columns
        /// ReadRecordInformation reads.
        /// </summary>
        public void SetRecordInformationFields(IDbSelectCommand selectCmd)
        {
            selectCmd.AddField(TableName + "GUID");
            selectCmd.AddField(TableName + "IsDeleted");
        }

        /// <summary>
        /// A throwaway TData is built only to enumerate its DataFields, so the selected columns
        /// match the fields ReadDataFields later fills.
        /// </summary>
        public void SetDataFields(IDbSelectCommand selectCmd)
        {
            TData dummyData = new TData();

            foreach (IDataField dataField in dummyData.DataFields)
            {
                selectCmd.AddField(TableName + dataField.DatabaseField);
            }
        }

        /// <summary>
        /// Marks the record as already stored, takes its id and deleted flag from the prefixed
        /// columns, and stamps it with TableName.
        /// </summary>
        public void ReadRecordInformation(RecordInfo info, IDbSelectCommand selectCmd)
        {
            info.NewData = false;
            info.Id = selectCmd.GetGuid(TableName + "GUID");
            info.Deleted = selectCmd.GetBoolean(TableName + "IsDeleted");
            info.TableName = TableName;
        }

        /// <summary>
        /// Picks the typed getter from each field's DataType, checked in a fixed order; a type
        /// outside the nine handled ones stops the whole read with NotSupportedException.
        /// </summary>
        public void ReadDataFields(IData data, IDbSelectCommand selectCmd)
        {
            foreach (IDataField dataField in data.DataFields)
            {
                // For TableName "Customer" and a field whose DatabaseField is "Name", this reads
                // the column "CustomerName".
                string dataFieldName = TableName + dataField.DatabaseField;

                if (dataField.DataType.Equals(TypeOf.String))
                {
                    dataField.Value = selectCmd.GetString(dataFieldName);
                }
                else if (dataField.DataType.Equals(TypeOf.Boolean))
                {
                    dataField.Value = selectCmd.GetBoolean(dataFieldName);
                }
                else if (dataField.DataType.Equals(TypeOf.Trivalent))
                {
                    dataField.Value = selectCmd.GetTrivalent(dataFieldName);
                }
                else if (dataField.DataType.Equals(TypeOf.Byte))
                {
                    dataField.Value = selectCmd.GetByte(dataFieldName);
                }
                else if (dataField.DataType.Equals(TypeOf.Int))
                {
                    dataField.Value = selectCmd.GetInteger(dataFieldName);
                }
                else if (dataField.DataType.Equals(TypeOf.Long))
                {
                    dataField.Value = selectCmd.GetLong(dataFieldName);
                }
                else if (dataField.DataType.Equals(TypeOf.Decimal))
                {
                    dataField.Value = selectCmd.GetDecimal(dataFieldName);
                }
                else if (dataField.DataType.Equals(TypeOf.DateTime))
                {
                    dataField.Value = selectCmd.GetDateTime(dataFieldName);
                }
                else if (dataField.DataType.Equals(TypeOf.Guid))
                {
                    dataField.Value = selectCmd.GetGuid(dataFieldName);
                }
                else
                {
                    throw new NotSupportedException("Type " + dataField.DataType.ToString() +
                        " not supported in Crud.ReadDataFields");
                }

                // Clears the dirty flag so freshly loaded values are not treated as edits.
                dataField.Dirty = false;
            }
        }
        #endregion

        /// <summary>
        /// Reads every non-deleted row of the view; a null filter adds no extra conditions.
        /// </summary>
        public ICollection<TData> ReadList()
        {
            return ReadList(null);
        }

        public ICollection<TData> ReadList(IDataFilter dataFilter)
        {
            List<TData> result = new List<TData>();

            ReadList(dataFilter, result);

            // Callers get a read-only wrapper over the filled list rather than the list itself.
            return result.AsReadOnly();
        }

        /// <summary>
        /// These overloads pass excludeDeletedRecords as false so rows flagged IsDeleted are
        /// returned alongside the rest.
        /// </summary>
        ICollection<IData> ICrud.ReadListIncludingDeletedRecords()
        {
            List<IData> result = new List<IData>();

            ReadList(null, result, excludeDeletedRecords: false);

            return result.AsReadOnly();
        }

        public ICollection<TData> ReadListIncludingDeletedRecords()
        {
            List<TData> result = new List<TData>();

            ReadList(null, result, excludeDeletedRecords: false);

            return result.AsReadOnly();
        }

        ICollection<IData> ICrud.ReadListIncludingDeletedRecords(IDataFilter dataFilter)
        {
            List<IData> result = new List<IData>();

            ReadList(dataFilter, result, excludeDeletedRecords: false);

            return result.AsReadOnly();
        }

        public ICollection<TData> ReadListIncludingDeletedRecords(IDataFilter dataFilter)
        {
            List<TData> result = new List<TData>();

            ReadList(dataFilter, result, excludeDeletedRecords: false);

            return result.AsReadOnly();
        }

        /// <summary>
        /// The non-generic IList lets the same loop fill either a List of TData or a List of IData.
        /// Unlike Read, it neither checks nor fills the cache.
        /// </summary>
        private void ReadList(IDataFilter dataFilter, IList result, bool excludeDeletedRecords = true)
        {
            using (IDbSelectCommand selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                selectCmd.TableName = ViewName;

                if (excludeDeletedRecords)
                {
                    // The IsDeleted condition is added before any of the filter's own where
                    // clauses.
                    selectCmd.Where.AddWhere(TableName + "IsDeleted", false);
                }

                if (dataFilter != null)
                {
                    dataFilter.SetWhereClauses(selectCmd);
                }

                SetRecordInformationFields(selectCmd);
                SetDataFields(selectCmd);

                selectCmd.Execute();

                TData data;

                // Each call builds a new TData, so every row becomes a distinct object; the loop
                // ends at the first call that finds no row.
                while (ReadFromSelectCommand(selectCmd, out data))
                {
                    result.Add(data);
                }
            }
        }

        #region Basic CRUD operations
        /// <summary>
        /// These four writing members throw NotSupportedException, as do the ICrud Write forms that
        /// forward to them.
        /// </summary>
        public void WriteClean(TData data)
        {
            throw new NotSupportedException("This is a viewer, not designed to add data.");
        }

        public void Clean(RecordInfo recordInfo)
        {
            throw new NotSupportedException("This is a viewer, not designed to add data.");
        }

        public void Write(TData data)
        {
            throw new NotSupportedException("This is a viewer, not designed to add data.");
        }

        public void Delete(Guid id)
        {
            throw new NotSupportedException("This is a viewer, not designed to add data.");
        }
        #endregion
        /// <summary>
        /// Hashes the UTF-8 bytes of the builder's text with MD5 and packs the first four hash
        /// bytes big-endian into an int; a null builder throws ArgumentNullException.
        /// </summary>
        protected int ComputeStringHash(StringBuilder dataString)
        {
            if (dataString == null)
            {
                throw new ArgumentNullException("dataString");
            }

            byte[] data = Encoding.UTF8.GetBytes(dataString.ToString());
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(data);

            // For leading bytes 0x12, 0x34, 0x56, 0x78 this yields 0x12345678; a first byte of
            // 0x80 or more sets the sign bit, giving a negative result.
            return (hash[0] << 24) | (hash[1] << 16) | (hash[2] << 8) | hash[3];
        }

        /// <summary>
        /// Prefix for every column name and the name reported in DataNotFoundException and
        /// RecordInfo.
        /// </summary>
        public abstract string TableName
        {
            get;
        }

        /// <summary>
        /// Source named on every select command; filters and column names still use TableName.
        /// </summary>
        public abstract string ViewName
        {
            get;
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
            List<IData> result = new List<IData>();

            ReadList(null, result);

            return result.AsReadOnly();
        }

        ICollection<IData> ICrud.ReadList(IDataFilter filter)
        {
            List<IData> result = new List<IData>();

            ReadList(filter, result);

            return result.AsReadOnly();
        }

        /// <summary>
        /// A null filter means all non-deleted rows.
        /// </summary>
        IDictionary<Guid, IData> ICrud.ReadDictionary()
        {
            return ((ICrud)this).ReadDictionary(null);
        }

        /// <summary>
        /// Keys the result by each record's id; Dictionary.Add throws ArgumentException if two rows
        /// carry the same GUID.
        /// </summary>
        IDictionary<Guid, IData> ICrud.ReadDictionary(IDataFilter dataFilter)
        {
            List<IData> result = new List<IData>();

            ReadList(dataFilter, result);

            IDictionary<Guid, IData> toReturn = new Dictionary<Guid, IData>(result.Count);
            // Each element is cast to TData, which holds because ReadList only adds TData
            // instances.
            foreach (TData data in result)
            {
                toReturn.Add(data.RecordInformation.Id, data);
            }

            return toReturn;
        }

        void ICrud.Write(IData data)
        {
            Write((TData)data);
        }

        /// <summary>
        /// The ignoreDirtyFlag argument is not consulted; this always routes to WriteClean, which
        /// throws.
        /// </summary>
        void ICrud.Write(IData data, bool ignoreDirtyFlag)
        {
            WriteClean((TData)data);
        }

        /// <summary>
        /// Views never write, so length validation always reports success.
        /// </summary>
        ValidateResult ICrud.ValidateMaxLength(IData data)
        {
            return new ValidateResult { Valid = true };
        }

        void ICrud.InitializeMaxLengths()
        {
        }

        public void EncryptAllStrings()
        {
        }

        public void DecryptAllStrings()
        {
        }
    }
}
