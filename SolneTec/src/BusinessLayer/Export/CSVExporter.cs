/*
 * Collects header names and rows of string values in memory and writes them as one delimited text
 * file when SaveCSVFile runs. Callers set the delimiter and flags through the properties first,
 * then add headers with AddCSVField, then rows with AddCSVLine. That order matters: header quoting
 * is decided when a field is added, and the column-count check compares each row against the
 * headers added so far. SaveCSVFile builds the whole text in a StringBuilder: the optional first
 * line, the header row, each row with line breaks flattened and delimiters removed or values
 * quoted, then the optional last line. It writes the result in one go, replacing any existing
 * file.
 */
using System.Collections.Generic;
using System.Text;
using System;
using System.IO;
using Norlania.Library;
using Norlania.Library.DataTypes;

namespace SolneTec.BusinessLayer.Export
{
	public class CSVExporter
	{
        /// <summary>
        /// Header names in the order they were added, already wrapped in quotes when wrapping was
        /// on at the time of adding.
        /// </summary>
        private List<string> _listCSVColumns;
        /// <summary>
        /// Each inner list is one row; the caller's list object is stored as is, so changes made to
        /// it before SaveCSVFile still reach the output.
        /// </summary>
        private List<List<string>> _listCSVLines;

        private string _pathToCSVFile;
        private string _delimiter;

        // Has no meaning, but certain export files require at least a line before reaching the headers.
        private string _firstLine;
        /// <summary>
        /// Appended after all rows when not empty, followed by a line break.
        /// </summary>
        private string _lastLine;

        private bool _showColumnNames;
        private bool _checkColumnCount;
        private bool _removeDelimitersFromValue;
        private bool _wrapValuesAndHeadersWithQuotes;

        /// <summary>
        /// When left null, SaveCSVFile falls back to File.CreateText and its default UTF-8
        /// encoding.
        /// </summary>
        public System.Text.Encoding CharacterEncoding;

        #region Constructors

        public CSVExporter(string fullPathToCSVFile)
		{
            _pathToCSVFile = fullPathToCSVFile;
            _listCSVColumns = new List<string>();
            _listCSVLines = new List<List<string>>();

            // Defaults 
            _delimiter = ",";
            _showColumnNames = true;
            _checkColumnCount = true;
            // _wrapValuesAndHeadersWithQuotes, _firstLine, _lastLine and CharacterEncoding keep
            // their default false or null.
            _removeDelimitersFromValue = false;
        }

        #endregion

        public void AddCSVField(string fieldName)
        {
            // Empty names are refused only while headers are shown, so ShowColumnNames must be set
            // before fields are added for empty placeholders to be accepted.
            if (_showColumnNames && string.IsNullOrEmpty(fieldName))
                throw new IxmemexException("An empty column can't be added.");

            // Quoting is applied here rather than at save time, so turning wrapping on after
            // fields were added leaves those headers unquoted.
            if (_wrapValuesAndHeadersWithQuotes)
                fieldName = "\"" + fieldName + "\"";
            
            _listCSVColumns.Add(fieldName);
        }

        public void AddCSVLine(List<string> listCSVLine)
        {
            if (listCSVLine == null)
                throw new IxmemexException("CSV line is null");

            // With 8 headers added, a 7-value row throws; a row added before any header is added
            // needs zero values to pass while the check is on.
            if (_checkColumnCount && listCSVLine.Count != _listCSVColumns.Count)
                throw new IxmemexException("Number of fields in CSV line does not match the number of columns.");

            _listCSVLines.Add(listCSVLine);
        }

        public void AddCSVLine(string line)
        {
            if(string.IsNullOrEmpty(line))
                throw new IxmemexException("An empty line can't be added.");
            // This overload always splits on ';' whatever Delimiter is set to; "a;b;;c" gives four
            // values, the third one empty.
            string[] str = line.Split(';');
            List<string> listCSVLine = new List<string>();
            for (int i = 0; i < str.Length; i++)
                listCSVLine.Add(str[i]);
            // Passing through the list overload applies the column-count check to the split values
            // as well.
            AddCSVLine(listCSVLine);
        }

        public void SaveCSVFile()
        {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(_firstLine))
            {
                sb.AppendLine(_firstLine);
            }

            if (_showColumnNames)
            {
                foreach (var colName in _listCSVColumns)
                {
                    sb.Append(colName);
                    sb.Append(_delimiter);
                }

                // Drops the final character, which is the delimiter appended after the last header
                // name.
                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);	// Remove last delimiter

                // Get ready for CSV values
                sb.Append(Environment.NewLine);
            }

            foreach (var listCSVValues in _listCSVLines)
            {
                foreach (string csvValue in listCSVValues)
                {
                    // A null value is written as an empty field.
                    string parsedValue = csvValue ?? string.Empty;
                    // CR and LF become spaces so each row stays on one physical line; "a\r\nb"
                    // becomes "a  b".
                    parsedValue = parsedValue.Replace('\n', ' ').Replace('\r', ' ');

                    // Runs before the quoting check, so with this flag on a value no longer
                    // contains the delimiter and is not wrapped on that account.
                    if (_removeDelimitersFromValue)
                        parsedValue = parsedValue.Replace(_delimiter, " ");

                    // Values get no escaping of inner quotes; a value holding the delimiter is
                    // only wrapped, unless CreateValidString already wrapped it. That is why
                    // exporters that turn on RemoveDelimitersFromValue replace the delimiter
                    // before this check.
                    bool alreadyQuoted = parsedValue.Length > 1 && parsedValue[0] == '\"' && parsedValue[parsedValue.Length - 1] == '\"';
                    // With delimiter ";" and removal off, 1;2 is written as "1;2" in quotes; with
                    // removal on it is written as 1 2 without quotes.
                    if ((parsedValue.Contains(_delimiter) || _wrapValuesAndHeadersWithQuotes) && !alreadyQuoted)
                        parsedValue = '\"' + parsedValue + '\"';

                    sb.Append(parsedValue);
                    sb.Append(_delimiter);
                }

                // Drops the delimiter appended after the last value of the row.
                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);	// Remove last delimiter

                // Get ready for next line of CSV values
                sb.Append(Environment.NewLine);
            }

            // AppendLine ends the last line with Environment.NewLine as well.
            if (!string.IsNullOrEmpty(_lastLine))
            {
                sb.AppendLine(_lastLine);
            }

            // The false argument makes StreamWriter overwrite the file, matching File.CreateText.
            using ( var csv = CharacterEncoding == null? File.CreateText(_pathToCSVFile) : new StreamWriter(_pathToCSVFile, false, CharacterEncoding) )
            {
                csv.Write(sb.ToString());
                csv.Close();
            }
        }

        // This is the easiest method when migrating from the old CSV class. (Done to keep old code intact)
        public void SetExporterFields(int fieldsAmount)
        {
            // Adds numbered headers "0", "1", … up to fieldsAmount − 1; for 3 it adds "0", "1",
            // "2", which also sets the count every row must match.
            for (int i = 0; i < fieldsAmount; ++i)
                AddCSVField(i.ToString());
        }

        public string Delimiter { get => _delimiter; set => _delimiter = value; }
        public string PathToCSVFile { get => _pathToCSVFile; set => _pathToCSVFile = value; }
        public string FirstLine { get => _firstLine; set => _firstLine = value; }
        public string LastLine { get => _lastLine; set => _lastLine = value; }
        /// <summary>
        /// These setters are write-only and take effect only for fields and rows added after them,
        /// or at save time.
        /// </summary>
        public bool ShowColumnNames { set => _showColumnNames = value; }
        public bool CheckColumnCount { set => _checkColumnCount = value; }
        public bool RemoveDelimitersFromValue { set => _removeDelimitersFromValue = value; }
        public bool WrapValuesAndHeadersWithQuotes { set => _wrapValuesAndHeadersWithQuotes = value; }
    }
}
