namespace Norlania.DataAccess.DataCommands
{
    /// <summary>
    ///     Used to compare a field value to a given value.
    ///     This enum is used to specify how to do the comparison.
    /// </summary>
    public enum DbFieldComparer
    {
        /// <summary>
        ///     To compare if billing field is "smaller than" the given value.
        /// </summary>
        SmallerThan,

        /// <summary>
        ///     To compare if billing field is "greater than or equal to" the given value.
        /// </summary>
        NotSmallerThan,

        /// <summary>
        ///     To compare if billing field is "greater than" the given value.
        /// </summary>
        GreaterThan,

        /// <summary>
        ///     To compare if billing field is "smaller than or equal to" the given value.
        /// </summary>
        NotGreaterThan,

        /// <summary>
        ///     To compare if billing field is "equal to" the given value.
        /// </summary>
        EqualTo,

        /// <summary>
        ///     To compare if billing field is "not equal to" the given value.
        /// </summary>
        NotEqualTo
    }
}
