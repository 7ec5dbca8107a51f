#region

using System;

#endregion

namespace Norlania.DataAccess.AbstractClasses
{
    /// <summary>
    ///     Interface for a data field of the "Data Layer Object" design pattern.
    /// </summary>
    public interface IDataField : ICloneable
    {
        /// <summary>
        ///     Object representing data in the data field
        /// </summary>
        object Value { get; set; }

        /// <summary>
        ///     Whether data has been updated and should be saved to database
        /// </summary>
        bool Dirty { get; set; }

        /// <summary>
        ///     Database field name that value should be saved to.
        ///     Value of this property should be provided in inherited classes
        /// </summary>
        string DatabaseField { get; }

        /// <summary>
        ///     Type of data encapsulated by the field
        ///     Value of this property should be provided in inherited classes
        /// </summary>
        Type DataType { get; }
    }
}
