/*
 * Defines the handler signature that takes a sender and TabChangedEventArgs for tab changes.
 */
namespace Norlania.GUI
{
	public delegate void TabChangedEventHandler(object sender, TabChangedEventArgs e);
}
