namespace Norlania.Library.DataTypes
{
    /// <summary>
    /// A value type object that is stored in the database by its SQL value.
    /// </summary>
    public interface IDataValue
    {
        string GetSqlValue();
    }
}
