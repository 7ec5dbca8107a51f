namespace Norlania.DataAccess.AbstractClasses
{
    /// <summary>
    ///     Interface for a data field that holds a DataValue object (see DataObjectField).
    /// </summary>
    public interface IDataObjectField : IDataField
    {
    }
}
