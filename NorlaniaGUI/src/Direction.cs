/*
 * Declares a two-valued rotation direction, clockwise or anticlockwise, for GUI code.
 */
namespace Norlania.GUI
{
	public enum Direction { Clockwise, AntiClockwise }
}
