// Stand-in for Outlook's Application, NameSpace, Explorer, Selection, Inspector and Account (the
// Outlook interop assembly; Outlook is a host that can't run here), written from the callers in
// SolneTec (MailTools, GlobalConstants) and IxmemexOutlookAddIn (the ribbons, the save-e-mail window). It keeps no mail
// store: items come from .eml or .msg files (NameSpace.OpenSharedItem) or are new (CreateItem). The
// explorer's selection is set as Outlook's user would, with AddToSelection and ClearSelection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Outlook
{
	public class Application
	{
		private Explorer _explorer;

		public Application()
		{
			Session = new NameSpace(this);
		}

		public NameSpace Session { get; }

		public string Version
		{
			get { return typeof(Application).Assembly.GetName().Version.ToString(); }
		}

		public object CreateItem(OlItemType ItemType)
		{
			if (ItemType != OlItemType.olMailItem)
			{
				throw new NotSupportedException("The Outlook stand-in only makes mail items.");
			}
			return new MailItem(this);
		}

		public Explorer ActiveExplorer()
		{
			if (_explorer == null)
			{
				_explorer = new Explorer(this);
			}
			return _explorer;
		}

		/// <summary>Where the stand-in keeps its folders ("Sent Items"): OUTLOOK_STANDIN_DIR, else
		/// OutlookStandIn under the user's local application data.</summary>
		internal static string DataFolder
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("OUTLOOK_STANDIN_DIR");
				if (string.IsNullOrEmpty(folder))
				{
					folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OutlookStandIn");
				}
				return folder;
			}
		}
	}

	public class NameSpace
	{
		internal NameSpace(Application application)
		{
			Application = application;
			Accounts = new Accounts();
		}

		public Application Application { get; }

		/// <summary>The mail accounts of the profile: one SMTP address a line in accounts.txt in the
		/// stand-in's data folder; without that file there are none, and mail goes out from no
		/// particular account.</summary>
		public Accounts Accounts { get; }

		/// <summary>Opens a saved message (.msg or .eml) as a mail item.</summary>
		public object OpenSharedItem(string Path)
		{
			return MailItem.FromFile(Application, Path);
		}
	}

	public class Accounts : IEnumerable
	{
		private readonly List<Account> _accounts = new List<Account>();

		internal Accounts()
		{
			string file = Path.Combine(Application.DataFolder, "accounts.txt");
			if (File.Exists(file))
			{
				foreach (string line in File.ReadAllLines(file))
				{
					if (!string.IsNullOrWhiteSpace(line))
					{
						_accounts.Add(new Account { DisplayName = line.Trim(), SmtpAddress = line.Trim() });
					}
				}
			}
		}

		public IEnumerator GetEnumerator()
		{
			return _accounts.GetEnumerator();
		}
	}

	public class Account
	{
		public string DisplayName { get; internal set; }
		public string SmtpAddress { get; internal set; }
	}

	public delegate void ExplorerEvents_10_SelectionChangeEventHandler();

	/// <summary>Outlook's main window, with the selected items.</summary>
	public class Explorer
	{
		internal Explorer(Application application)
		{
			Application = application;
			Selection = new Selection();
		}

		public Application Application { get; }
		public Selection Selection { get; }

		public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;

		public void AddToSelection(object Item)
		{
			Selection.Items.Add(Item);
			SelectionChange?.Invoke();
		}

		public void ClearSelection()
		{
			Selection.Items.Clear();
			SelectionChange?.Invoke();
		}
	}

	/// <summary>The selected items; like Outlook's, its index starts at 1.</summary>
	public class Selection : IEnumerable
	{
		internal readonly List<object> Items = new List<object>();

		public int Count
		{
			get { return Items.Count; }
		}

		public object this[object Index]
		{
			get { return Items[Convert.ToInt32(Index) - 1]; }
		}

		public IEnumerator GetEnumerator()
		{
			return Items.GetEnumerator();
		}
	}

	/// <summary>The window that shows one item.</summary>
	public class Inspector
	{
		internal Inspector(object item)
		{
			CurrentItem = item;
		}

		public object CurrentItem { get; }
	}

	public enum OlItemType
	{
		olMailItem = 0
	}

	public enum OlMailRecipientType
	{
		olTo = 1,
		olCC = 2,
		olBCC = 3
	}

	public enum OlSaveAsType
	{
		olMSG = 3
	}
}
