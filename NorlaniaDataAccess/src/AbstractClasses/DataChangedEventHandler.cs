namespace Norlania.DataAccess.AbstractClasses
{
    /// <summary>
    ///     Handler for events raised when data of a data object changes.
    /// </summary>
    /// <param name="sender">Object raising the event</param>
    /// <param name="e">Information about the changed data</param>
    public delegate void DataChangedEventHandler(object sender, DataChangedEventArgs e);
}
