using System;
using System.Collections.Generic;
using Norlania.DataAccess.DataCommands;

namespace Norlania.DataAccess.AbstractClasses
{
    /// <summary>
    /// RecordAbstract provides the Record Info record (RecordInfo), which contains
    /// extra information about the data the object contains, such as whether the object
    /// has been deleted from the data file, the key unique element of the object, and
    /// the table that it belongs to.
    /// </summary>
    public abstract class RecordAbstract : IData
    {
        // Ok, we really have two indexing systems going on. 
        // (1) Each TData has a property of all the DataFields it
        //      contains, so it can easily manipulate the different fields,
        //      during file reading, saving, querying, etc...

        // (2) The Data object also provides individual properties, for
        //      simple access to the contents of the data. This is easier on the
        //      eyes anyway..

        /// <summary>
        /// The list of all the data fields in this class. This is used for
        /// database reading and writing where the iteration is automated.
        /// </summary>
        protected List<IDataField> _dataFields;

        private RecordInfo _recordInfo;

        // We need some protected abstract functions though so the subclasses
        // can be forced to implement logic that populates the data fields.
        protected abstract void InitializeFields();
        protected abstract void CloneFields(IData that);
        protected abstract void InitializeFieldList();

        // Allow base classes to create constructors that will set the object up
        // that is, to create the field objects, including the dirty flag.
        protected RecordAbstract()
        {
            // Order matters: the field list is built from the fields just created. These abstract
            // calls run before the subclass constructor body, so overrides must not rely on
            // anything that body sets.
            InitializeFields();
            InitializeFieldList();
            InitializeRecordInfo();
        }

        protected RecordAbstract(RecordAbstract that)
        {
            // Copies the fields but not the record information: the copy gets a fresh Id and
            // NewData true.
            CloneFields(that);
            InitializeFieldList();
            InitializeRecordInfo();
        }

        public void CopyDataFrom(IData that)
        {
            // RecordInformation is left unchanged, so the target keeps its own Id.
            CloneFields(that);

            // This will update the field dictionary so its list of fields 
            // points to the cloned fields, and not the source ones.
            InitializeFieldList();
        }
        
        /// <summary>
        /// Initializes the record information, setting id to a new unique guid, and other values that
        /// are set by default.
        /// </summary>
        private void InitializeRecordInfo()
        {
            _recordInfo = new RecordInfo();
            // Every construction draws a new Guid, including throwaway instances made only to list
            // fields.
            _recordInfo.Id = Guid.NewGuid();
            _recordInfo.Deleted = false;
            _recordInfo.NewData = true;
        }

        /// <summary>
        /// This is the virtual method that allows sublcasses to clone their data.
        /// </summary>
        /// <returns></returns>
        public virtual IData Clone()
        {
            throw new NotSupportedException("RecordAbstract is an abstract class, and therefor not Cloneable.");
        }

        /// <summary>
        /// Overrides the default object Equals function, so that two data
        /// objects are considered the same if they are the same type and their internal
        /// Id fields are the same.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // We only compare objects of the same class.
            if (!obj.GetType().Equals(this.GetType()))
                return false;

            // Only the runtime type and Id are compared; field values are ignored, so two reads of
            // the same row compare equal even if their values differ.
            return ((RecordAbstract)obj).RecordInformation.Id == this.RecordInformation.Id;
        }

        /// <summary>
        /// This overrides the base hash function so we can get a cheap and probably unique
        /// hash function out of it.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Based on Id only; replacing RecordInformation while the record is a key in a hash
            // set or dictionary changes its hash.
            return RecordInformation.Id.GetHashCode();
        }

        #region Properties

        /// <summary>
        /// Getter/Setter for the RecordInfo object.
        /// </summary>
        public RecordInfo RecordInformation
        {
            get { return _recordInfo; }
            set { _recordInfo = value; }
        }

        public ICollection<IDataField> DataFields
        {
            // The list is read-only, but the fields in it can still be changed.
            get { return _dataFields.AsReadOnly(); }
        }

        /// <summary>
        /// This function allows the caller to make save all fields, even
        /// if they haven't been changed.
        /// </summary>
        public void MakeAllFieldsDirty()
        {
            foreach (IDataField field in _dataFields)
                field.Dirty = true;
        }
        #endregion
    }
}
