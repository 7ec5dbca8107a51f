using System;
using System.Text;
using System.Windows.Forms;
using Norlania.GUI;
using Internationalization;
using SolneTec.BusinessLayer.Entities;

namespace Ixmemex.GUI.Forms
{
	public delegate void AbbreviationAppliedEventHandler(object sender,
	                                                     IAbbreviation selectedAbbreviationObject);

	/// <summary>
	/// Formuliertje dat bij een dataGridView gezet kan worden voor het kunnen selecteren van navigatiecodes enzo
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <typeparam name="E"></typeparam>
	public partial class AbbreviationForm<T, E> : HelperForm
		where T : IAbbreviation, new ()
		where E : NorlaniaGrid, Ixmemex.GUI.GridControls.IAbbreviationGrid, new ()
	{
		private E _grid;
		private T _abbreviation;

		/// <summary>
		/// Raises an event when there is an abbreviation found
		/// </summary>
		public event AbbreviationAppliedEventHandler AbbreviationApplied;

		/// <summary>
		/// Aanmaken AbbreviationForm
		/// </summary>
		public AbbreviationForm()
		{
			// Zet title
			Text = I.T("Afkortingen");
			_abbreviation = new T();

			// Instantieer grid
			_grid = new E
			        {
				        // Dockstyle
				        Dock = DockStyle.Fill
			        };

			_grid.RowDoubleClicked += GridRowDoubleClicked;
			_grid.KeyDown += OnGridKeyDown;
			Controls.Add(_grid);
		}

		protected override void OnInputBoxLeave(object sender,
		                                        EventArgs e)
		{
			// Each ';'-separated part is trimmed, expanded on its own and rejoined with "; ". The
			// event fires only for the first part that matched an abbreviation, not for later
			// ones.
			if (!string.IsNullOrEmpty(_inputBox.Text))
			{
				var array = _inputBox.Text.Split(';');
				var builder = new StringBuilder();
				var abbreviationFound = false;
				foreach (var entry in array)
				{
					if (builder.Length > 0)
					{
						builder.Append("; ");
					}
					builder.Append(ReplaceAbbreviation(entry.Trim(), out var abbreviationObject));
					if (abbreviationObject != null && !abbreviationFound)
					{
						// Selected the actual object for future usage.
						RaiseAbbreviationAppliedEvent(abbreviationObject);
						abbreviationFound = true;
					}
				}

				_inputBox.Text = builder.ToString();
			}
			base.OnInputBoxLeave(sender, e);
		}

		private string ReplaceAbbreviation(string text,
		                                   out IAbbreviation abbreviationObject)
		{
			string abbreviation;
			// Only the first word is looked up. On a match it is replaced by the abbreviation
			// object's text and the rest is kept, e.g. "ab text" becomes that text plus " text".
			// Unmatched input is returned unchanged with abbreviationObject null.
			var firstSpace = text.IndexOf(' ');

			if (firstSpace < 0)
			{
				abbreviation = text;
			}
			else
			{
				abbreviation = text.Substring(0, firstSpace);
			}

			abbreviationObject = _grid.GetAbbreviationObjectByAbbreviation(abbreviation);
			if (abbreviationObject == null)
			{
				return text;
			}

			if (firstSpace < 0)
			{
				return abbreviationObject.ToString();
			}

			return abbreviationObject + text.Substring(firstSpace);
		}

		/// <summary>
		/// Haal de abbreviation op met de ingegeven description
		/// </summary>
		/// <param name="description">De text om op te halen</param>
		/// <returns>abbreviation op in input description</returns>
		public T GetAbbreviationByDescription(string description)
		{
			return (T)_grid?.GetAbbreviationObjectByDescription(description);
		}

		/// <summary>
		/// Hier wordt het event gefired dat er wat gekozen is
		/// </summary>
		/// <param name="selectedEntity"></param>
		private void RaiseAbbreviationAppliedEvent(IAbbreviation selectedEntity)
		{
			if (AbbreviationApplied != null)
			{
				AbbreviationApplied(this, selectedEntity);
			}
		}

		private void GridRowDoubleClicked(object sender,
		                                  GridClickedEventArgs e)
		{
			ApplySelectedRow();
		}

		private void OnGridKeyDown(object sender,
		                           KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				ApplySelectedRow();
			}
		}

		/// <summary>
		/// Puts the chosen row's abbreviation (its first column) in the input box and expands it
		/// there as if it had been typed, which raises AbbreviationApplied and hides the form.
		/// </summary>
		private void ApplySelectedRow()
		{
			var rows = _grid.GetSelectedRows();
			if (_inputBox == null || rows.Count == 0)
			{
				return;
			}

			_inputBox.Text = rows[0].GetValue(0);
			OnInputBoxLeave(_grid, EventArgs.Empty);
		}
	}
}
