/*
 * Defines the handler signature that takes a sender and GridClickedEventArgs for grid clicks.
 */
namespace Norlania.GUI
{
	public delegate void GridClickedEventHandler(object sender, GridClickedEventArgs e);
}
