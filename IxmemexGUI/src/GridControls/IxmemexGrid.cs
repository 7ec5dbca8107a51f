/*
 * Base grid that keeps its sort order and column visibility in local configuration settings keyed
 * by the grid's Name, and handles print, PDF and Excel export. Subclasses supply a head line and
 * an optional total row, which printing and both exports place around the rows.
 * AddExtraFieldColumn records the index of each extra-field column in the order the columns are
 * added, and AddExtraFieldToRow fills those columns in the same order. IsUpdateRun lets a subclass
 * tell whether a reload uses the same filter as the call before it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Norlania.DataAccess.AbstractClasses;
using Norlania.GUI;
using Norlania.Library;
using Norlania.Library.DataTypes;
using Norlania.Library.Comparers;
using Norlania.Library.Printing;
using Internationalization;
using SolneTec;
using SolneTec.BusinessLayer.Entities;
using SolneTec.Converters;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Export.XLSXExport;
using Ixmemex.GUI.Forms;

namespace Ixmemex.GUI.GridControls
{
	public abstract class IxmemexGrid : NorlaniaGrid
	{
		protected DateTime _lastQueryTime = new DateTime(0);
		/// <summary>
		/// Extra-field column indexes in the order they were added. AddExtraFieldToRow pairs them
		/// with extra fields by position.
		/// </summary>
		private List<int> _columnList;
		/// <summary>
		/// Where string last seen by IsUpdateRun. It is null before the first call and empty after
		/// a null filter.
		/// </summary>
		private string _lastWhereClause;

		public IxmemexGrid()
		{
			_columnList = new List<int>();
			PrintClicked += OnPrintClicked;
			ExportToPdfClicked += OnExportToPdfClicked;
			ExportToExcelClicked += OnExportToExcelClicked;
		}

		public override void Sort()
		{
			// Zet de sorteer koppen ook nog even juist
			try
			{
				// The setting reads column,ascending[,field], for example "2,True,0" as written by
				// SaveSortOrder. A parse failure, or a Name that makes the key throw, is caught
				// and base.Sort is skipped. Fields parsed before the failure keep their new
				// values.
				string[] sortOrder = Configuration.Instance
				                                  .GetSettingAsString(
					                                  ConfigurationSortingKey,
					                                  DEF_SORT_ORDER)
				                                  .Split(new char[] { ',' });

				_sortedColumn = int.Parse(sortOrder[0]);
				_sortAscending = bool.Parse(sortOrder[1]);
				if (sortOrder.Length > 2)
				{
					_sortedField = int.Parse(sortOrder[2]);
				}
				base.Sort();
			}
			catch { }
		}

		protected override void SaveSortOrder(int column, bool ascending, int field)
		{
			Configuration.Instance
			             .SetLocalSetting(ConfigurationSortingKey,
				                          $"{column},{ascending},{field}");
		}

		public override void SaveColumnsVisibility()
		{
			Configuration.Instance
			             .SetLocalSetting(ConfigurationVisibilityKey,
				                          GetColumnsVisibility());
			base.SaveColumnsVisibility();
		}

		protected override void SetColumnsVisibility()
		{
			string savedSetting =
				Configuration.Instance.GetSettingAsString(ConfigurationVisibilityKey,
				                                          string.Empty);

			LoadColumnsVisibility(savedSetting);
		}

		public string ConfigurationSortingKey
		{
			get
			{
				// A missing Name or a default type name throws, so settings are never saved under
				// a generic key. For example, Name "OrderGrid" gives "OrderGridSortOrder".
				if (string.IsNullOrEmpty(Name) ||
				    Name.Equals("NorlaniaGrid") ||
				    Name.Equals("IxmemexGrid"))
				{
					throw new InvalidOperationException("Name should have been set.");
				}
				return Name + "SortOrder";
			}
		}

		public string ConfigurationVisibilityKey
		{
			get
			{
				if (string.IsNullOrEmpty(Name) ||
				    Name.Equals("NorlaniaGrid") ||
				    Name.Equals("IxmemexGrid"))
				{
					throw new InvalidOperationException("Name should have been set.");
				}
				return Name + "VisibleColumns";
			}
		}

		private void OnExportToExcelClicked(object sender,
		                                    ExportEventArgs e)
		{
			if (_showableRows.Count == 0)
			{
				// goed, als er helemaal geen rijen zijn in het overzicht zelf hebben we al niks te doen hier
				return;
			}

			List<NorlaniaGridRow> rowsToExport;
			if (e.SelectedRowsOnly)
			{
				rowsToExport = GetSelectedRows();
			}
			else
			{
				rowsToExport = _showableRows;
			}

			(bool ok, string outputFilename) =
				Tools.GetFileNameFromSaveFileDialog(this, new DialogFilterBuilder { Excel = true, AllFiles = false });
			if (!ok)
			{
				return;
			}

			// The chosen file is deleted first, and the export stops when the delete returns
			// false.
			if (!PathTools.DeleteFile(outputFilename))
			{
				return;
			}

			Form parentForm = FindForm();

			parentForm.Cursor = Cursors.WaitCursor;
			OnTopProgressMessage messageForm = new OnTopProgressMessage
			                                   {
				                                   Text = I.T(@"Bezig met genereren van Excel-bestand . . .")
			                                   };
			messageForm.Show();
			// Lets the progress window paint before the export takes over the UI thread.
			Application.DoEvents();

			bool open = false;
			try
			{
				var workbook = new ExcelWorkbook();
				var colIndex = 0;


				var columnslist = new Dictionary<int, List<string>>();
				for (var i = 0; i < _columns.Count; i++)
				{
					columnslist.Add(i, new List<string> { _columns[i].Name });
				}

				foreach (var gridRow in rowsToExport)
				{
					var colIndex2 = 0;

					foreach (var value in gridRow.GetAllValues())
					{
						columnslist[colIndex2].Add(value);
						colIndex2++;
					}
				}


				// Header row 0 holds only the visible column names. Hidden columns are skipped, so
				// the visible ones pack to the left without gaps, and the data and total rows
				// below use the same packing.
				for (var i = 0; i < _columns.Count; i++)
				{
					if (_columns[i].Visible)
					{
						// Get the column value...
						var columnHeader = _columns[i].Name;

						workbook.WriteCell(0, colIndex, columnHeader);
						colIndex++;
					}
				}


				for (var i = 0; i < rowsToExport.Count; i++)
				{
					// Data starts below the header: exported row i goes to sheet row i + 1.
					var row = i + 1;
					colIndex = 0;

					for (int j = 0; j < rowsToExport[i].GetAllValues().Length; j++)
					{
						if (_columns[j].Visible)
						{
							// Get the column value...
							var columnValue = rowsToExport[i].GetAllValues()[j];
							// The column comparer decides the cell type. Numeric columns are
							// parsed with the Dutch culture after whitespace is stripped, so
							// "1.234,5" becomes 1234.5. Text that does not parse is written as it
							// is.
							if (_columns[j].Comparer == NumericStringComparer.Instance)
							{
								if (Double.TryParse(columnValue.StripWhitespaces(),
								                    NumberStyles.Number,
								                    LanguageTools.Instance.GetCulture(Language.Dutch), out var tempvalue))
								{
									workbook.WriteCell(row, colIndex, tempvalue);
								}
								else
								{
									workbook.WriteCell(row, colIndex, columnValue);
								}
							}
							else if (_columns[j].Comparer == DateStringComparer.Instance)
							{
								// Dates are tried as dd-MM-yyyy, then as dd-MM-yy, and written as
								// dates. Anything else stays text.
								if (DateTime.TryParseExact(columnValue,
								                           "dd-MM-yyyy",
								                           CultureInfo.InvariantCulture,
								                           DateTimeStyles.None,
								                           out var tempdate)
								    || DateTime.TryParseExact(columnValue,
								                              "dd-MM-yy",
								                              CultureInfo.InvariantCulture,
								                              DateTimeStyles.None,
								                              out tempdate))
								{
									workbook.WriteCell(row, colIndex, tempdate);
								}
								else
								{
									workbook.WriteCell(row, colIndex, columnValue);
								}
							}
							else
							{
								workbook.WriteCell(row, colIndex, columnValue);
							}
							colIndex++;
						}
					}
				}

				// The total row goes directly under the data. For example, three exported rows
				// fill sheet rows 1 to 3, and the totals go in row 4.
				var rowIndex = rowsToExport.Count + 1;

				// Get the bottom output text...
				var totalRow = GenerateTotalRow(e);
				var bottomOutput = totalRow?.GetAllValues();

				if (bottomOutput != null)
				{
					colIndex = 0;
					for (int i = 0; i < bottomOutput.Length; i++)
					{
						if (_columns[i].Visible)
						{
							// Get the column value...
							var columnValue = bottomOutput[i];
							workbook.WriteCell(rowIndex, colIndex, columnValue);
							colIndex++;
						}
					}
				}

				workbook.Save(ref outputFilename, true);

				if (MessageBox.Show(I.T("Het bestand {0} is gegenereerd. Wilt u het bestand nu openen?", outputFilename),
				                    "",
				                    MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					open = true;
				}
			}
			catch (Exception ex)
			{
				// Only the innermost exception's message is shown.
				while (ex.InnerException != null)
				{
					ex = ex.InnerException;
				}

				MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			finally
			{
				messageForm.Hide();
				messageForm.Close();
				messageForm.Dispose();

				parentForm.Cursor = Cursors.Default;
			}

			// The file is opened only after the progress window is closed and the cursor is
			// restored.
			if (open)
			{
				PathTools.OpenFileWithDefaultApplication(outputFilename);
			}

		}

		private void OnExportToPdfClicked(object sender, ExportEventArgs e)
		{
			if (_showableRows.Count == 0)
			{
				// goed, als er helemaal geen rijen zijn in het overzicht zelf hebben we al niks te doen hier
				return;
			}

			if (e.SelectedRowsOnly)
			{
				GetSelectedRows();
			}
			else
			{
				_ = _showableRows;
			}

			(bool ok, string outputFilename) =
				Tools.GetFileNameFromSaveFileDialog(this, new DialogFilterBuilder { Pdf = true });
			Sort(_sortedColumn, _sortAscending);
			if (!ok)
			{
				return;
			}


			if (!PathTools.DeleteFile(outputFilename))
			{
				return;
			}

			// The PDF holds one printable document, built the same way as for printing from the
			// head text and the total row.
			var pagedValues = new List<PrintableDocument> { GeneratePrintableDocument(e) };

			try
			{
				// Maak het bestand...
				var printableDocumentList = new List<KeyValuePair<ILetterObject, List<PrintableDocument>>>();
				printableDocumentList.Add(new KeyValuePair<ILetterObject, List<PrintableDocument>>(null,
				                                                                                   pagedValues));

				var pdfFactory = new PdfFacade
				                 {
					                 FileName = outputFilename,
					                 PrintableDocuments = pagedValues,
					                 UsePdfBackground = false,
					                 Landscape = true
				                 };

				var messageForm = new OnTopProgressMessage();
				messageForm.Show();
				messageForm.Text = I.T(@"Bezig met genereren van pdf-bestand . . .");
				messageForm.Refresh();

				Application.DoEvents();

				try
				{
					// The progress window is closed even if creation fails. The outer catch then
					// shows all messages with the stack trace.
					pdfFactory.CreatePdfFile(messageForm);
				}
				finally
				{
					messageForm.Close();
					messageForm.Dispose();
				}

				// En het bestand tonen...
				PathTools.OpenFileAfterAskingUser(outputFilename);

			}
			catch (Exception ex)
			{
				string error = I.T("Fout tijdens exporteren van tabel");
				string stackTrace = ex.StackTrace;

				MessageBox.Show(error + Environment.NewLine + ExceptionTools.AllMessages(ex, Environment.NewLine) + Environment.NewLine +
				                Environment.NewLine + stackTrace, I.T("Fout tijdens exporteren van tabel"), MessageBoxButtons.OK,
				                MessageBoxIcon.Error);
			}
		}

		private void OnPrintClicked(object sender, ExportEventArgs e)
		{
			try
			{
				// Returns without printing when the printer dialog is cancelled.
				if (!GuiMethods.ShowPrinterDialog(out var printerSettings))
				{
					return;
				}

				var documentPrinter = new DocumentPrinter
				                      {
					                      Landscape = true,
					                      Documents = new List<PrintableDocument> { GeneratePrintableDocument(e) }
				                      };
				documentPrinter.Print(printerSettings);
			}
			catch (IxmemexException ex)
			{
				// Only IxmemexException is handled here; any other exception propagates out of the
				// print handler.
				MessageBox.Show(ex.UserMessage);
			}
		}

		protected PrintableDocument GeneratePrintableDocument(ExportEventArgs e)
		{
			// Joins the head text and the subclass head line with a newline, leaving out empty
			// parts.
			string head = StringTools.JoinSkipEmpty(Environment.NewLine,
			                                        new string[]
			                                        {
				                                        GetHeadText(),
				                                        GenerateHeadLine(e)
			                                        });
			// Get the bottom output text...
			var totalRow = GenerateTotalRow(e);
			var bottomOutput = totalRow?.GetAllValues();
			// With no total row, null is passed as the bottom output.
			var print = base.GeneratePrintableDocument(head,
			                                           bottomOutput,
			                                           e.SelectedRowsOnly);
			return print;
		}

		/// <summary>
		/// May return null for a grid without totals. Printing and both exports check for that.
		/// </summary>
		protected abstract NorlaniaGridRow GenerateTotalRow(ExportEventArgs e);

		protected abstract string GenerateHeadLine(ExportEventArgs e);

		protected void AddExtraFieldColumn(ExtraField extraField)
		{
			// Extra-field columns fit their content up to the _x200 maximum width.
			var col = AddColumn(extraField.Name);
			_columns[col].WidthType = NorlaniaGridColumn.ColumnWidthType.FitWidth;
			_columns[col].MaxWidth = _x200;

			_columnList.Add(col);

			var type = extraField.Type;

			// Numeric types get right alignment and the numeric comparer, and Date gets the date
			// comparer. The Excel export reads these comparers to write typed number and date
			// cells.
			if (((FlatTextBoxType)type).IsNumeric())
			{
				_columns[col].AlignLeft = false;
				_columns[col].Comparer = NumericStringComparer.Instance;
			}

			if (type == (int)FlatTextBoxType.Date)
			{
				_columns[col].Comparer = DateStringComparer.Instance;
			}
		}

		protected void AddExtraFieldToRow(NorlaniaGridRow row,
		                                  IDictionary<Guid, string> extraFieldsValues,
		                                  IEnumerable<ExtraField> extraFields)
		{
			// Walks the stored column indexes in step with extraFields. Fields beyond the number
			// of added columns are ignored, so extraFields must come in the same order as the
			// AddExtraFieldColumn calls.
			var enumerator = _columnList.GetEnumerator();

			foreach (var extraField in extraFields)
			{
				if (!enumerator.MoveNext())
				{
					return;
				}

				var format = ExtraFieldConverter.ExtraFieldValueFormatter(extraField.Type,
				                                                          extraField.DefaultStringValue);

				// A missing value, or one that formats to blank, falls back to the formatted
				// default value.
				if (!extraFieldsValues.ContainsKey(extraField.Id))
				{
					row.SetValue(enumerator.Current, format);
					continue;
				}

				string value = extraFieldsValues[extraField.Id];
				string printableValue = ExtraFieldConverter.ExtraFieldValueFormatter(extraField.Type, value);

				if (printableValue.IsNullOrEmptyOrWhiteSpace())
				{
					row.SetValue(enumerator.Current, format);
				}
				else
				{
					row.SetValue(enumerator.Current, printableValue);
				}
			}
		}

		protected bool IsUpdateRun(IDataFilter filter)
		{
			try
			{
				// The first call returns false because no earlier filter has been recorded.
				if (_lastWhereClause == null)
				{
					return false;
				}

				// A null filter matches a stored empty where string, so two null filters in a row
				// count as an update run. Otherwise the where strings must be equal.
				if (filter == null && _lastWhereClause == string.Empty)
				{
					return true;
				}

				return _lastWhereClause.Equals(filter?.GetWhereString());
			}
			finally
			{
				// Stored in finally, so the current where string is recorded on every return path
				// before the next call compares against it.
				_lastWhereClause = filter?.GetWhereString() ?? string.Empty;
			}
		}
	}
}
