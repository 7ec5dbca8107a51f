namespace Norlania.BusinessLogic
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using Norlania.DataAccess.AbstractClasses;
    using Norlania.DataAccess.DataCommands;

    /// <summary>
    /// GenericOneToMany is a class that can be used to implement the one to
    /// many relationship in DDD (Domain Driven design). Futhermore it provides
    /// the possibility to implement the same relationship in the persistence
    /// layer.
    /// 
    /// It has no direct representation in the Domain layer, but provides classes
    /// for that layer by relying on the IData class present in the CRUD/Persistence
    /// layer.
    /// </summary>
    /// <typeparam name="D">
    /// The IData type that represents many of a one to many relationship.
    /// </typeparam>
    public class GenericOneToMany<D> : IEnumerable<D> where D : RecordAbstract, IData
    {
        /// <summary>
        /// Holds the current records, while _statusList also keeps deleted ones until Save, so both
        /// are keyed by record Id.
        /// </summary>
        protected Dictionary<Guid, D> _dataList;
        protected Dictionary<Guid, DataStatus> _statusList;
        protected Guid _oneId;
        protected ICrud _crud;
        protected IDataFilter _filter;

        /// <summary>
        /// Creates a GenericOneToMany object.
        /// </summary>
        public GenericOneToMany()
        { }

        /// <summary>
        /// Initializes the internal lists from the database (if needed).
        /// 
        /// Since the initialization takes place on first use (lazy initialization),
        /// and all first use are questions (read-only) to the object, the declaration
        /// is transparant for calling code.
        /// </summary>
        protected void InitializeDataList()
        {
            // Loaded only once; after AddFromQuery or a copy the database is no longer read for
            // this object.
            if (_dataList == null)
            {
                ICollection<IData> dataItems = _crud.ReadList(_filter);

                _dataList = new Dictionary<Guid, D>(dataItems.Count);
                _statusList = new Dictionary<Guid, DataStatus>(dataItems.Count);

                foreach (IData dataItem in dataItems)
                {
                    _dataList.Add(dataItem.RecordInformation.Id, (D)dataItem);
                    _statusList.Add(dataItem.RecordInformation.Id, DataStatus.None);
                }
            }
        }

        /// <summary>
        /// Gets the number of objects in the internal list.
        /// </summary>
        public int Count
        {
            get
            {
                this.InitializeDataList();
                return this._dataList.Count;
            }
        }

        /// <summary>
        /// Gets the id of the 1 in the relationship.
        /// </summary>
        public Guid MainId
        {
            get
            {
                return _oneId;
            }
        }

        /// <summary>
        /// Adds data from a query to a list. SHOULD ONLY BE INVOKED WHEN DATA COMES FROM
        /// A QUERY.
        /// 
        /// The data list might no longer be null after this operation.
        /// </summary>
        /// <param name="data">The data object to add to the generic list.</param>
        public void AddFromQuery(D data)
        {
            /// We need to create a list that won't be initialized when
            /// we add the object itself, since inidialization only takes
            /// place if the list is null.
            if (_dataList == null)
            {
                /// Create the list and the status list.
                _dataList = new Dictionary<Guid, D>();
                _statusList = new Dictionary<Guid, DataStatus>();
            }

            if (data != null)
            {
                // A duplicate Id throws, since query data is expected to hold each record once.
                _dataList.Add(data.RecordInformation.Id, data);
                _statusList.Add(data.RecordInformation.Id, DataStatus.None);
            }
        }

        /// <summary>
        /// Adds a new data object to the list of data objects.
        /// </summary>
        /// <param name="data">The data object to add to the generic list.</param>
        public void Add(D data)
        {
            InitializeDataList();

            /// Make sure no duplication occures.
            if (_dataList.ContainsKey(data.RecordInformation.Id))
            {
                // An Id already present is treated as an update, which throws when it is a
                // different instance.
                Update(data);
                return;
            }

            _dataList.Add(data.RecordInformation.Id, data);

            /// If the data item existed in the status list before - it might have been deleted - then
            /// we need to update the status, rather than adding one.
            if (_statusList.ContainsKey(data.RecordInformation.Id))
            {
                _statusList[data.RecordInformation.Id] = DataStatus.Updated;
            }
            else
            {
                _statusList.Add(data.RecordInformation.Id, DataStatus.Added);
            }
        }

        /// <summary>
        /// Updates a data object that is in the internal data list.
        /// </summary>
        /// <param name="data">The data object to update.</param>
        public void Update(D data)
        {
            InitializeDataList();

            // Add and Update call each other only across the two cases, so this cannot recurse
            // more than once.
            if (!_dataList.ContainsKey(data.RecordInformation.Id))
            {
                /// Make sure that all derived objects are added for a first time.
                Add(data);
                return;
            }

            // Get the reference from the internal list and check that the
            // object is the same that's in the list.
            _dataList.TryGetValue(data.RecordInformation.Id, out D internalData);
            // Only the very instance held in the list may be updated; an equal copy with the same
            // Id is rejected.
            if (internalData != data)
            {
               throw new ArgumentException("GenericOneToMany.Update: data not in internal list");
            }

            // Added stays Added so Save still inserts the record; Deleted never gets here because
            // it is no longer in the data list.
            if (_statusList[data.RecordInformation.Id] == DataStatus.None)
            {
                _statusList[data.RecordInformation.Id] = DataStatus.Updated;
            }
        }

        /// <summary>
        /// Removes an object from the data list, but remembers the status in a
        /// status list, so it can be removed in the database when 'Save()' is
        /// invoked.
        /// </summary>
        /// <param name="data">The data object to remove.</param>
        public void Remove(D data)
        {
            this.Remove(data.RecordInformation.Id);
        }

        /// <summary>
        /// Removes an object from the data list, but remembers the status in a
        /// status list, so it can be removed in the database when 'Save()' is
        /// invoked.
        /// </summary>
        /// <param name="id">The id of the data object to remove.</param>
        public void Remove(Guid id)
        {
            InitializeDataList();

            if (this._dataList.Remove(id))
            {
                // A record added since the last save was never stored, so it is forgotten instead
                // of being deleted in the database.
                if (this._statusList[id] == DataStatus.Added)
                {
                    this._statusList.Remove(id);
                }
                else
                {
                    this._statusList[id] = DataStatus.Deleted;
                }
            }
        }

        /// <summary>
        /// Remove all elements from the list.
        /// </summary>
        public void RemoveAll()
        {
            InitializeDataList();

            _dataList.Clear();
            // The keys are copied first because setting values while enumerating the dictionary
            // keys throws.
            Guid[] identifiers = new Guid[_statusList.Count];
            _statusList.Keys.CopyTo(identifiers, 0);
            foreach (Guid i in identifiers)
            {
                // Records added but not yet saved were never stored, so they are forgotten
                // instead of being deleted in the database.
                if (_statusList[i] == DataStatus.Added)
                {
                    _statusList.Remove(i);
                }
                else
                {
                    _statusList[i] = DataStatus.Deleted;
                }
            }            
        }

        /// <summary>
        /// Remove all elements from the list that comply with the given predicate.
        /// </summary>
        /// <param name="predicate">
        /// The predicate that marks the elements that should be removed from the list.
        /// </param>
        public void RemoveAll(Predicate<D> predicate)
        {
            InitializeDataList();

            // Ids are gathered first because Remove changes _dataList, which cannot change while
            // it is being enumerated.
            List<Guid> idsToRemove = new List<Guid>();

            foreach (D dataItem in _dataList.Values)
            {
                if (predicate(dataItem))
                {
                    idsToRemove.Add(dataItem.RecordInformation.Id);
                }
            }

            foreach (Guid id in idsToRemove)
            {
                this.Remove(id);
            }
        }

        /// <summary>
        /// Creates a copy of the GenericOneToMany.
        /// </summary>
        /// <param name="mainId">The new main id to attach the GenericOneToMany to.</param>
        /// <param name="filter">
        /// The filter object to use when creating the GenericOneToMany.
        /// Currently ignored: do not pass a null reference.
        /// </param>
        public GenericOneToMany<D> Copy(Guid mainId, IDataFilter filter)
        {
            GenericOneToMany<D> copy = new GenericOneToMany<D>();

            this.Copy(this, copy, mainId, filter);

            return copy;
        }

        /// <summary>
        /// Copies data from one GenericOneToMany to another (this one). Any existing
        /// data in this GenericOneToMany is removed!
        /// </summary>
        /// <param name="that">The GenericOneToMany to copy from.</param>
        /// <param name="mainId">The new main id to attach this GenericOneToMany to.</param>
        /// <param name="filter">
        /// The filter object to use when creating this GenericOneToMany.
        /// Currently ignored: do not pass a null reference.
        /// </param>
        public void CopyFrom(GenericOneToMany<D> that, Guid mainId, IDataFilter filter)
        {
            this.Copy(that, this, mainId, filter);
        }

        protected void Copy(GenericOneToMany<D> source, GenericOneToMany<D> destination, Guid mainId, IDataFilter filter)
        {
            source.InitializeDataList();

            destination._crud = source._crud;
            destination._oneId = mainId;
            destination._filter = filter;
            destination._dataList = new Dictionary<Guid, D>();
            destination._statusList = new Dictionary<Guid, DataStatus>();

            foreach (KeyValuePair<Guid, D> kvp in source._dataList)
            {
                // Only records still in the data list are copied; Deleted entries are skipped, and
                // the status is read through the indexer that throws when an Id has no status.
                if (source._statusList[kvp.Key] != DataStatus.Deleted)
                {
                    /// Create a new item for the data list, that contains a copy of the data.
                    D newDataItem = (D)kvp.Value.Clone();
                    // Each copy gets a fresh Id and Added status, so saving the destination
                    // inserts new rows and never touches the source rows.
                    Guid newId = Guid.NewGuid();
                    newDataItem.RecordInformation.Id = newId;
                    destination._dataList.Add(newId, newDataItem);
                    destination._statusList.Add(newId, DataStatus.Added);
                }
            }
        }

        /// <summary>
        /// Saves the changed internal data to the persistence layer.
        /// </summary>
        public void Save()
        {
            // Nothing was loaded or added, so there is nothing to save.
            if ((_statusList == null) || (_dataList == null))
            {
                return;
            }

            // Go over the internal items in the status list to see what needs to be done. 
            // Since we can't remove objects from a status and data list that we are iterating
            // through, we need to defer the removal of Removed/Deleted objects in the list to
            // after the iteration. 
            // Furthermore, we can only modify the status of the records in the status
            // list after the iteration, so there we also defer the updates.
            D dataItem;
            List<Guid> deleteRecordsInList = new List<Guid>();
            List<Guid> changeRecordsInList = new List<Guid>();

            /// Loop through the object versions and start storing the data.
            foreach (KeyValuePair<Guid, DataStatus> kvp in _statusList)
            {
                switch (kvp.Value)
                {
                    case DataStatus.Added:
                    case DataStatus.Updated:
                        if (!_dataList.TryGetValue(kvp.Key, out dataItem))
                        {
                            throw new ApplicationException("GenericOneToMany.Save: Data not in internal list, but in status list.");
                        }
                        // Tells the crud whether to insert (Added) or update (Updated) the record.
                        dataItem.RecordInformation.NewData = (kvp.Value == DataStatus.Added);
                        _crud.Write(dataItem);
                        changeRecordsInList.Add(kvp.Key);
                        break;

                    case DataStatus.Deleted:
                        _crud.Delete(kvp.Key);
                        deleteRecordsInList.Add(kvp.Key);
                        break;
                }
            }

            /// Cleanup in the internal lists. So far, we only have the deletion of items in the
            /// list; updates to object's status cannot be issued yet because of the iteration of
            /// the object version list. 
            foreach (Guid id in deleteRecordsInList)
            {
                this._statusList.Remove(id);
            }

            /// Second iteration over the status list to complete the updates to the object statuses.
            foreach (Guid id in changeRecordsInList)
            {
                // Saved records return to None, so IsDirty reports false until the next change.
                this._statusList[id] = DataStatus.None;
            }
        }

        /// <summary>
        /// Check whether the internal GenericOneToMany object contains an
        /// object with a given identifier.
        /// </summary>
        /// <param name="id">The object's identifier.</param>
        public bool Contains(Guid id)
        {
            InitializeDataList();

            return _dataList.ContainsKey(id);
        }

        /// <summary>
        /// Checks whether there's one or more items in the list
        /// with a status other than unchanged.
        /// </summary>
        /// 
        /// <returns>True if the current state holds changes on unsaved objects, false otherwise.</returns>
        public bool IsDirty()
        {
            // Nothing was loaded or added yet, so nothing can have changed.
            if (_statusList == null)
            {
                return false;
            }

            foreach (DataStatus versionInfo in _statusList.Values)
            {
                if (versionInfo != DataStatus.None)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Get the object with the given identifier from the internal object list.
        /// </summary>
        /// <param name="id">The object's identifier.</param>
        /// <returns>The object with the given identifier.</returns>
        public D Get(Guid id)
        {
            InitializeDataList();

            if (_dataList.TryGetValue(id, out D data))
            {
                return data;
            }

            throw new ArgumentException("GenericOneToMany.Get: Given id is not found in internal list.");
        }

        /// <summary>
        /// Gets all the object in the internal list (excluding deleted ones).
        /// </summary>
        /// <returns>
        /// The internal list with objects, but excluding all objects that are
        /// marked for deletion.
        /// </returns>
        public ICollection<D> GetAll()
        {
            InitializeDataList();

            // The live dictionary values are returned, so the collection reflects later Add and
            // Remove calls.
            return this._dataList.Values;
        }

        /// <summary>
        /// Gets an enumerator for the data list that is contained by the one to
        /// many relationship object.
        /// </summary>
        public IEnumerator<D> GetEnumerator()
        {
            return this.GetAll().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetAll().GetEnumerator();
        }
    }

    /// <summary>
    /// Marks an object in a GenericOneToMany object as None for no
    /// known state, Added for newly created objects in a list, 
    /// Updated for existing objects that have been changed in the list,
    /// or Deleted for objects that have been marked for deletion, but
    /// not yet removed from the persistent layer (database).
    /// </summary>
    public enum DataStatus
    {
        /// <summary>
        /// None means unchanged since loading or the last Save.
        /// </summary>
        None,
        Added,
        Updated,
        Deleted
    }
}
