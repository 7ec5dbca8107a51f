/*
 * Shows a list of text values next to a FlatTextBox so the user can pick one, and stores the
 * matching Guid in the box's Tag. Attaching a box through the InputBox setter hooks its
 * text-changed and key-down events. Typing filters the cached values and ranks the ones that start
 * with the typed text first, using StartStringComparer. The arrow keys in the box move the list
 * selection. Leaving the box, double-clicking an item or pressing Return commits the selected
 * text, sets the Tag and raises SelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Norlania.BusinessLogic;
using Norlania.GUI;
using Norlania.Library.DataStructure;
using Norlania.Library.DataTypes;
using Internationalization;
using SolneTec;

namespace Ixmemex.GUI.Forms
{
	/// <summary>
	/// A form to select data via a FlatTextBox
	/// </summary>
	public class CoupleData : HelperForm
	{
		/// <summary>
		/// Maps texts to Guids. Only the ICoupleDataList constructor sets it, so GetId, SetId and
		/// leaving the box all depend on that constructor having been used.
		/// </summary>
		private CoupleDataList _dataList;
		/// <summary>
		/// Copy of all text values taken at construction. Every refresh filters and sorts this list
		/// rather than asking the data list again.
		/// </summary>
		private List<string> _dataAsTextList;
		/// <summary>
		/// Filter text the list currently shows, or empty after a full refresh. A refresh with the
		/// same text returns early.
		/// </summary>
		private string _lastRefresh = string.Empty;
		private ListBox _list;
		/// <summary>
		/// The handlers are kept in fields so the same delegates can be detached when the box is
		/// replaced and in Dispose.
		/// </summary>
		protected EventHandler _textBoxChangedHandler;
		protected KeyEventHandler _textBoxKeyDownHandler;

		public event EventHandler SelectionChanged;

		public CoupleData() : base()
		{
			SuspendLayout();
			_list = new ListBox
			        {
				        Dock = DockStyle.Fill,
				        FormattingEnabled = true,
				        Sorted = false
			        };

			_list.DoubleClick += OnListDoubleClick;
			_list.KeyDown += OnListKeyDown;

			Controls.Add(_list);

			Text = I.T("Zoeken");

			ResumeLayout();
		}

		/// <summary>
		/// Initializes a new instance of the CoupleData class.
		/// </summary>
		/// <param name="dataList">CoupleDataList to use.</param>
		public CoupleData(ICoupleDataList dataList) : this()
		{
			_dataList = dataList.GetCoupleDataList();

			// Remember the natural ordering.
			_dataAsTextList = _dataList.GetAllTextValues().ToList();
		}

		/// <summary>
		/// Refresh the listbox with all values, ordered by value.
		/// </summary>
		private void RefreshList()
		{
			_lastRefresh = RefreshListBox(_list);
		}

		private string RefreshListBox(ListBox listBox)
		{
			listBox.BeginUpdate();
			listBox.Items.Clear();

			// The full list uses plain string order, while the filtered view ranks values with
			// StartStringComparer.
			foreach (var value in _dataAsTextList.OrderBy(value => value))
			{
				listBox.Items.Add(value);
			}

			listBox.EndUpdate();

			return string.Empty;
		}

		/// <summary>
		/// Refresh the listbox with values containing the specified substring, ordered by string closeness.
		/// </summary>
		/// <param name="substring">The substring to refresh with.</param>
		private void RefreshList(string substring)
		{
			_lastRefresh = RefreshListBox(_list, _lastRefresh, substring);
		}

		private string RefreshListBox(ListBox listBox,
		                              string lastRefresh,
		                              string substring)
		{
			// Skips the rebuild when the text equals the last refresh. SetId relies on this so
			// that setting the box text does not filter the list again.
			if (substring.Equals(lastRefresh))
			{
				return lastRefresh;
			}

			// Empty text falls back to the full sorted list and returns empty, which becomes the
			// new last refresh.
			if (string.IsNullOrEmpty(substring))
			{
				return RefreshListBox(listBox);
			}

			listBox.BeginUpdate();

			// Keeps the values that ContainsIgnoreCaseAndDiacritics matches and puts the ones that
			// start with the text first. For example, the text "an" over Johan, Anna and Andre
			// gives Andre, Anna, Johan.
			var values = _dataAsTextList
			             .Where(value => value.ContainsIgnoreCaseAndDiacritics(substring))
			             .OrderBy(value => value, new StartStringComparer(substring))
			             .ToList();

			listBox.Items.Clear();
			listBox.Items.AddRange(values.ToArray());

			listBox.EndUpdate();
			return substring;
		}

		/// <summary>
		/// Get the first listed text
		/// </summary>
		/// <returns>the first listed text</returns>
		public string GetText()
		{
			// Returns the first listed item rather than the selected one, or empty when nothing is
			// listed.
			if (_list.Items.Count > 0)
			{
				return _list.Items[0].ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Get the selected id
		/// </summary>
		/// <returns>the selected id</returns>
		public Guid GetId()
		{
			if (_list.SelectedItems.Count > 0)
			{
				// Maps the selected text back to its Guid. With no selection the result is
				// Guid.Empty.
				return _dataList.GetId(_list.SelectedItems[0].ToString());
			}
			return Guid.Empty;
		}

		/// <summary>
		/// Set the couple data ID.
		/// </summary>
		/// <param name="id">The ID to set to.</param>
		public void SetId(Guid id)
		{
			_list.BeginUpdate();
			_list.Items.Clear();
			// For an unknown id the list is left empty, and the box text and Tag are not changed.
			if (_dataList.ContainsId(id))
			{
				var text = _dataList.GetText(id);

				_list.Items.Add(text);
				// Recorded before the box text is set, so the text-changed handler that the
				// assignment triggers finds this text already shown and does not filter again.
				_lastRefresh = text;

				_inputBox.Text = text;
				_inputBox.Tag = id;
				_list.SelectedItem = text;
			}
			_list.EndUpdate();
		}

		public override FlatTextBox InputBox
		{
			get
			{
				return base.InputBox;
			}
			set
			{
				if (_inputBox != null)
				{
					_inputBox.TextBox.TextChanged -= _textBoxChangedHandler;
					_inputBox.TextBox.KeyDown -= _textBoxKeyDownHandler;
				}
				base.InputBox = value;
				if (_inputBox != null)
				{
					if (_textBoxChangedHandler == null)
					{
						_textBoxChangedHandler = OnInputBoxTextChanged;
					}
					if (_textBoxKeyDownHandler == null)
					{
						_textBoxKeyDownHandler = OnInputBoxKeyDown;
					}
					_inputBox.TextBox.TextChanged += _textBoxChangedHandler;
					_inputBox.TextBox.KeyDown += _textBoxKeyDownHandler;
				}
			}
		}

		private void OnInputBoxKeyDown(object sender,
		                               KeyEventArgs e)
		{
			// Down and Up move the list selection but stop at the ends. With nothing selected
			// (index -1), Down selects the first item.
			if (e.KeyCode == Keys.Down && _list.SelectedIndex < _list.Items.Count - 1)
			{
				_list.SelectedIndex++;
			}

			if (e.KeyCode == Keys.Up && _list.SelectedIndex > 0)
			{
				_list.SelectedIndex--;
			}
		}

		protected override void OnInputBoxLeave(object sender, EventArgs e)
		{
			// An emptied box sets the Tag to Guid.Empty. Otherwise the box text is replaced by the
			// list's current text and its Guid is looked up, so partly typed text commits to the
			// highlighted match.
			if (_inputBox.TextLength == 0)
			{
				_inputBox.Tag = Guid.Empty;
			}
			else
			{
				_inputBox.Text = _list.Text;
				var id = _dataList.GetId(_inputBox.Text);
				_inputBox.Tag = id;
			}

			RaiseSelectionChangedEvent();

			base.OnInputBoxLeave(sender, e);
		}

		protected override void OnInputBoxEnter(object sender, EventArgs e)
		{
			base.OnInputBoxEnter(sender, e);
			// Entering the box shows the full list and selects the current box text if it is
			// listed.
			RefreshList();
			_list.SelectedItem = _inputBox.Text;
		}

		/// <summary>
		/// Called when the input text changes.
		/// </summary>
		/// <param name="sender">Object which changed.</param>
		/// <param name="e">EventArgs.</param>
		protected void OnInputBoxTextChanged(object sender, EventArgs e)
		{
			if (_inputBox == null || _list == null)
			{
				return;
			}

			// Filters the list, then selects the top-ranked match so that leaving the box commits
			// it.
			RefreshList(_inputBox.Text);

			if (_list.Items.Count > 0)
			{
				_list.SelectedIndex = 0;
			}

			if (!Visible && _inputBox.Focused && !_inputBox.ReadOnly)
			{
				// bit of a workaround, GuiMethods.ShowForm makes a new form, and focuses non-existing _inputBox
				// therefore, we need to refocus the box after form has been shown
				GuiMethods.ShowForm(this, _inputForm);
				_inputBox.Focus();
			}
		}

		/// <summary>
		/// Detaches all four box handlers, including the enter and leave handlers inherited from
		/// the base form, before disposing.
		/// </summary>
		public void Dispose()
		{
			if (_inputBox != null)
			{
				if (_textBoxEnterHandler != null)
				{
					_inputBox.TextBox.Enter -= _textBoxEnterHandler;
				}

				if (_textBoxChangedHandler != null)
				{
					_inputBox.TextBox.TextChanged -= _textBoxChangedHandler;
				}

				if (_textBoxLeaveHandler != null)
				{
					_inputBox.TextBox.Leave -= _textBoxLeaveHandler;
				}

				if (_textBoxKeyDownHandler != null)
				{
					_inputBox.TextBox.KeyDown -= _textBoxKeyDownHandler;
				}

				_inputBox = null;
			}
			base.Dispose();
		}

		private void OnListDoubleClick(object sender, EventArgs e)
		{
			if (_list.SelectedIndex < 0)
			{
				return;
			}

			// Copies the item into the box and commits it as if the box had been left.
			_inputBox.Text = _list.SelectedItem.ToString();
			OnInputBoxLeave(sender, e);
		}

		private void OnListKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				if (_list == null || _list.SelectedItem == null)
				{
					return;
				}

				_inputBox.Text = _list.SelectedItem.ToString();
				OnInputBoxLeave(sender, e);
				return;
			}

			if (e.KeyCode == Keys.Escape)
			{
				// Escape clicks the input form's cancel button. Without an input form it does
				// nothing.
				if (_inputForm == null)
				{
					return;
				}

				_inputForm.CancelButton.PerformClick();
			}
		}

		private void RaiseSelectionChangedEvent()
		{
			SelectionChanged?.Invoke(this, new EventArgs());
		}
	}

	/// <summary>
	/// Sorts strings that start with Start before those that do not, then falls back to
	/// String.CompareTo. Null sorts before any string.
	/// </summary>
	internal class StartStringComparer : IComparer<string>
	{
		public StartStringComparer(string start)
		{
			Start = start;
		}

		public string Start { get; set; }

		public int Compare(string x, string y)
		{
			if (x == null && y == null)
			{
				return 0;
			}
			if (x == null)
			{
				return -1;
			}
			if (y == null)
			{
				return 1;
			}

			if (x.Equals(y))
			{
				return 0;
			}

			if (x.StartsWithIgnoreCaseAndDiacritics(Start) &&
			    !y.StartsWithIgnoreCaseAndDiacritics(Start))
			{
				return -1;
			}

			if (y.StartsWithIgnoreCaseAndDiacritics(Start) &&
			    !x.StartsWithIgnoreCaseAndDiacritics(Start))
			{
				return 1;
			}

			return x.CompareTo(y);
		}
	}
}
