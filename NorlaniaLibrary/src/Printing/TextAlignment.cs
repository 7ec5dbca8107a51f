/*
 * Four alignment choices; Left comes first, so it is the default value.
 */
namespace Norlania.Library.Printing
{
	public enum TextAlignment
	{
		Left,
		Right,
		Center,
		Justify
	}
}
