/*
 * Describes a text box with settable visibility, text and a FlatTextBoxType value kind.
 */
namespace Norlania.GUI
{
	public interface IFlatTextBox
	{
		bool Visible { get; set; }
		FlatTextBoxType Type { get; set; }
		string Text { get; set; }
		
	}
}
