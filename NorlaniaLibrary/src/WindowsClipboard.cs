using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Norlania.Library
{
	/// <summary>
	/// This class supports actions linked to the windows clipboard.
	/// </summary>
	public static class WindowsClipboard
	{
		/// <summary>
		/// Copies a given text to the windows clipboard.
		/// </summary>
		/// <param name="text">The text to copy.</param>
		public static void CopyTextToClipboard(string text)
		{
			// The clipboard can be held by another process, and Clipboard then throws
			// ExternalException. The copy is silently dropped in that case.
			try
			{
				// An empty or null text clears the clipboard, because SetText throws on null or
				// empty strings.
				if (string.IsNullOrEmpty(text))
				{
					Clipboard.Clear();
				}
				else
				{
					Clipboard.SetText(text);
				}
			}
			catch (ExternalException) { }
		}

		/// <summary>
		/// Copies a list of files to the windows clipboard.
		/// </summary>
		/// <param name="files">List of file with full path.</param>
		public static void CopyFilesToClipboard(IEnumerable<FileInfo> files)
		{
			CopyFilesToClipboard(files.Select(file => file.FullName));
		}

		/// <summary>
		/// Converts paths into the StringCollection that SetFileDropList requires. The sequence is
		/// enumerated once here.
		/// </summary>
		public static void CopyFilesToClipboard(IEnumerable<string> files)
		{
			StringCollection collection = new StringCollection();
			collection.AddRange(files.ToArray());
			CopyFilesToClipboard(collection);
		}

		public static void CopyFilesToClipboard(StringCollection files)
		{
			try
			{
				// An empty list clears the clipboard instead of setting an empty drop list.
				if (files.Count == 0)
				{
					Clipboard.Clear();
				}
				else
				{
					Clipboard.SetFileDropList(files);
				}
			}
			catch (ExternalException) { }
		}
	}
}
