/*
 * One grid row: a fixed array of cell strings sized by the column count, a Guid id, a check flag,
 * and per-column color lists. A cell can hold several fields separated by tabs, which
 * GetValue(column, field) picks apart. GetNumberOfLines works out how many text lines the tallest
 * cell needs, counting line breaks and tabs, and caches that number.
 */
using System;
using System.Collections.Generic;

namespace Norlania.GUI
{
    public class NorlaniaGridRow
    {
        private Guid _id;
        private string[] _data;
        private bool _checked;
        /// <summary>
        /// -1 means not yet computed. SetValue does not reset this cache, so once it has been
        /// computed it keeps the count from that first computation.
        /// </summary>
        private int _numberOfLines = -1;

        /// <summary>
        /// Column-to-color pairs. Repeated pairs for the same column are simply appended.
        /// </summary>
        private List<KeyValuePair<int, System.Drawing.Color>> _backColors;
        private List<KeyValuePair<int, System.Drawing.Color>> _firstCharacterColors;
 

        public NorlaniaGridRow(int columnsCount)
        {
            _id = Guid.Empty;
            _data = new string[columnsCount];
            _checked = false;
            _backColors = new List<KeyValuePair<int, System.Drawing.Color>>();
            _firstCharacterColors = new List<KeyValuePair<int, System.Drawing.Color>>();
        }

        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; }
        }

        /// <summary>
        /// Returns the row's own array, so writes into it change the row.
        /// </summary>
        public string[] GetAllValues()
        {
            return _data;
        }

        public string GetValue(int column)
        {
            return _data[column] ?? string.Empty;
        }

        /// <summary>
        /// Any null cell, negative field or field past the end gives "". For a cell "12\t34", field
        /// 1 is "34" and field 2 is "".
        /// </summary>
        public string GetValue(int column, int field)
        {
            if (_data is null || _data[column] is null)
                return string.Empty;

            if (field < 0)
                return string.Empty;

            var fields = _data[column].Split('\t');
            if (field >= fields.Length)
                return string.Empty;

            return fields[field];
        }

        /// <summary>
        /// Negative columns are ignored, while a column past the array's end throws.
        /// </summary>
        public void SetValue(int column, string value)
        {
            if (column < 0)
                return;

            _data[column] = value;
        }

        /// <summary>
        /// Find returns the first pair added for the column. When there is none, it returns a
        /// default pair whose Value is the default Color, Color.Empty.
        /// </summary>
        public System.Drawing.Color GetColorFirstCharacter(int column)
        {
            return _firstCharacterColors.Find(c => c.Key == column).Value;
        }

        /// <summary>
        /// Each call appends a new pair, so for a column set twice GetColorFirstCharacter still
        /// returns the first color.
        /// </summary>
        public void SetValue(int column, string value, System.Drawing.Color firstCharacterColor)
        {
            if (column < 0)
                return;

            _firstCharacterColors.Add(new KeyValuePair<int, System.Drawing.Color>(column, firstCharacterColor));
            SetValue(column, value);
        }

        public List<KeyValuePair<int, System.Drawing.Color>> ColorsFirstCharacter => _firstCharacterColors;
        
        public List<KeyValuePair<int, System.Drawing.Color>> BackColors => _backColors;

        public string this[int column]
        {
            get { return GetValue(column); }
            set { SetValue(column, value); }
        }

        /// <summary>
        /// Each non-empty cell counts as 1 line plus one line per run of separators, where \r, \n
        /// and \t all count. For "a\r\nb\tc", the \r makes 2, the \n right after it is skipped and
        /// the \t makes 3. A separator at index 0 is also skipped, because it sits next to the
        /// initial index -1. If every cell is empty, -1 is returned and the count is recomputed on
        /// the next call.
        /// </summary>
        public int GetNumberOfLines()
        {
            if (_numberOfLines > 0)
                return _numberOfLines;

            int lines;
            foreach (var text in _data)
            {
                if(string.IsNullOrEmpty(text))
                    continue;

                lines = 1;

                var lastSeparatorIndex = -1;
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == '\r' || text[i] == '\n' || text[i] == '\t')
                    {
                        // sometimes, there's both a \r and an \n, which happen one right after the other.
                        // in such cases, it is not a single newline, which is why we check if the last
                        // special character was on the previous position.
                        if(i-1 != lastSeparatorIndex)
                            lines++;

                        lastSeparatorIndex = i;
                    }
                }

                if (lines > _numberOfLines)
                    _numberOfLines = lines;
            }

            return _numberOfLines;
        }
    }
}
