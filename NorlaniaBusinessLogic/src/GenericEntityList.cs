namespace Norlania.BusinessLogic
{
    using System.Collections;
    using System.Collections.Generic;

    using Norlania.DataAccess;
    using Norlania.DataAccess.AbstractClasses;
    using Norlania.DataAccess.DataCommands;

    /// <summary>
    /// GenericEntityList is an implementation of the IEntityList interface that is aimed 
    /// at lists that hold business objects. Business objects are objects with a
    /// correspondending IData class in the DataAccess layer.
    /// </summary>
    /// <typeparam name="E">
    /// The type of the element in the collection of business objects.
    /// </typeparam>
    public abstract class GenericEntityList<E> : IEntityList<E> where E : class, IBusinessObject, new()
    {
        /// <summary>
        /// Stays null until one of the read methods runs; HasData and Count depend on that.
        /// </summary>
        protected ICollection<IData> _dataList;
        protected ICrud _crud;

        /// <summary>
        /// Creates a GenericEntityList object with a not yet specified ICrud object.
        /// </summary>
        public GenericEntityList()
        {
            // Leaves _crud unset; a derived class must call SetCrud before any read.
            _dataList = null;
        }

        /// <summary>
        /// Creates a GenericEntityList object containing data accessible with the
        /// specified ICrud object.
        /// </summary>
        /// <param name="crud">The ICrud to associate with the generic list.</param>
        protected GenericEntityList(ICrud crud)
        {
            this.SetCrud(crud);
        }

        protected void SetCrud(ICrud crud)
        {
            _crud = crud;
        }


        /// <summary>
        /// Reads a generic eintity list by using the passed IDataFilter object.
        /// </summary>
        /// 
        /// <param name="filter">
        /// The filter object that describes which records to read.
        /// </param>
        public void ReadList(IDataFilter filter)
        {
            _dataList = _crud.ReadList(filter);
        }

        public void ReadListIncludingDeletedRecords(IDataFilter filter)
        {
            _dataList = _crud.ReadListIncludingDeletedRecords(filter);
        }


        /// <summary>
        /// Reads a generic entity list found with help of a translated select statement (from a WHERE clause in a 
        /// DbSelectCommand). The translation is made to match the structure of the IData class, which is the data class
        /// in the Data Access Layer that corresponds with the business object in the Business Logic Layer which is (will be)
        /// contained inside the generic entity list.
        /// </summary>
        /// 
        /// <param name="selectCmd">A select command that contains a where clause with criteria that the database records
        /// should comply with on the return of the list.</param>
        public void ReadList(IDbSelectCommand selectCmd)
        {
            IList<IData> dataList = new List<IData>();

            // Make sure the values are only in for answer once.
            selectCmd.Distinct = true;                      
            selectCmd.Execute();
            IData data = null;

            // The crud fills the data variable passed as out parameter and returns false when the
            // command has no more rows.
            while (_crud.ReadFromSelectCommand(selectCmd, out data))
            {
                dataList.Add(data);
            }

            if (_dataList != null)
            {
                _dataList = null;
            }
            _dataList = dataList;
        }

        /// <summary>
        /// Writes data from an outside source inside the generic entity list. This can be used
        /// to add new objects to the list or to replace the content of the list with information
        /// read from an outside source.
        /// </summary>
        /// <param name="newList">The list with new data entries.</param>
        public void WriteList(IList<IData> newList)
        {
            _dataList = newList;
        }

        /// <summary>
        /// Reads the generic entity list by using the passed IDataFilter object and
        /// adds the read objects to the existing list.
        /// </summary>
        /// <param name="filter">
        /// The filter object that describes which records to read.
        /// </param>
        public void AddToList(IDataFilter filter)
        {
            Dictionary<System.Guid, IData> newDataList = new Dictionary<System.Guid, IData>();

            // Throws if the list was never loaded, and Add throws when the existing list holds two
            // records with the same Id.
            foreach (IData dataItem in _dataList)
            {
                newDataList.Add(dataItem.RecordInformation.Id, dataItem);
            }

            foreach (IData dataItem in _crud.ReadList(filter))
            {
                // Records already in the list keep their current instance; only unknown Ids are
                // added from the database.
                if (!newDataList.ContainsKey(dataItem.RecordInformation.Id))
                {
                    newDataList.Add(dataItem.RecordInformation.Id, dataItem);
                }
            }

            // The list becomes the dictionary's value collection, so later reads replace it rather
            // than change the dictionary.
            _dataList = newDataList.Values;
        }

        /// <summary>
        /// Fills the generic entity list with all records of the corresponding IData type.
        /// </summary>
        public void ReadAll()
        {
            _dataList = _crud.ReadList();
        }

        public void ReadAllIncludingDeletedRecords()
        {
            _dataList = _crud.ReadListIncludingDeletedRecords();
        }

        public IEnumerator<E> GetEnumerator()
        {
            // Requires a loaded list that also implements the non-generic ICollection; an unloaded
            // list passes null.
            return new GenericEntityEnumerator<E>((ICollection)_dataList);
        }

        public int Count
        {
            get
            {
                if (_dataList == null)
                {
                    return 0;
                }
                else
                {
                    return _dataList.Count;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Check if the list has been loaded.
        /// </summary>
        public bool HasData
        {
            get { return _dataList != null; }
        }
    }
}
