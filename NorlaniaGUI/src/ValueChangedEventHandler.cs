/*
 * Defines the handler signature that takes a sender and ValueChangedEventArgs for value changes.
 */
namespace Norlania.GUI
{
	public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);
}
