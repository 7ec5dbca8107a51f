using System.Drawing;

namespace Norlania.GUI
{
	/// <summary>
	/// Read-only description of one tab: caption, colours and the IxmemexControl it shows.
	/// </summary>
	public interface ITabItem
	{
		string Text { get; }
		Color BackColor { get; }
		Color TabColor { get; }
		IxmemexControl Panel { get; }
		
	}
}
