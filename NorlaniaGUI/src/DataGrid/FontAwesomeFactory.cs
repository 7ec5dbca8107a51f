namespace Norlania.GUI.DataGrid
{
	/// <summary>
	/// Cell texts that a Font Awesome font draws as icons.
	/// </summary>
	public static class FontAwesomeFactory
	{
		/// <summary>
		/// The "sticky-note" glyph (U+F249), shown in a grid cell when a record has a memo.
		/// </summary>
		public static string MemoCode => "\uf249";
	}
}
