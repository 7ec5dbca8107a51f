/*
 * Enumerates three orientation choices, named Circle, Arc and Rotate, for GUI code.
 */
namespace Norlania.GUI
{
	public enum Orientation { Circle, Arc, Rotate }
}
