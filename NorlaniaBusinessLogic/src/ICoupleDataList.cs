namespace Norlania.BusinessLogic
{
    using Norlania.Library.DataStructure;

    /// <summary>
    /// A list that can also produce key and value pairs for a drop-down list.
    /// </summary>
    public interface ICoupleDataList : IEntityList
    {
        /// <summary>
        /// Get a list of key value pairs of which the value will be put inside the ListItem of
        /// a DropDownList and the key will be used as the value of such a ListItem.
        /// </summary>
        /// <returns>The sorted list for use inside a ASP.Net DropDownList web control.</returns>
        CoupleDataList GetCoupleDataList();

    }
}
