#region

using System.Collections.Generic;

#endregion

namespace Norlania.DataAccess.AbstractClasses
{
    /// <summary>
    ///     Interface for a data object of the
    ///     "Data Layer Object" design pattern.
    /// </summary>
    public interface IData
    {
        /// <summary>
        ///     Information about the record that the data object originates from.
        /// </summary>
        RecordInfo RecordInformation { get; set; }

        /// <summary>
        ///     Collection of data fields that stored the actual data.
        /// </summary>
        ICollection<IDataField> DataFields { get; }

        /// <summary>
        ///     Copies all data fields from one collection of data fields to
        ///     this collection of data fields.
        /// </summary>
        /// <param name="that">Collection of data fields to be copied from</param>
        void CopyDataFrom(IData that);

        /// <summary>
        ///     Marks all fields "dirty" to be saved to database.
        /// </summary>
        void MakeAllFieldsDirty();
    }
}
