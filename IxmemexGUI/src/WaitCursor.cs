namespace Ixmemex.GUI
{
	/// <summary>
	/// A helper class to use when showing a wait cursor.
	/// </summary>
	public class WaitCursor : System.IDisposable
	{
		private System.Windows.Forms.Cursor _previousCursor = null;

		/// <summary>
		/// Changes the (global) cursor into a wait cursor.
		/// </summary>
		public WaitCursor()
		{
			this._previousCursor = System.Windows.Forms.Cursor.Current;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
		}

		/// <summary>
		/// Restores the cursor.
		/// </summary>
		public void Dispose()
		{
			System.Windows.Forms.Cursor.Current = this._previousCursor;
		}
	}
}
