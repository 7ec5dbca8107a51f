using ClosedXML.Excel;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;

namespace SolneTec.BusinessLayer.Export.XLSXExport
{
    /// <summary>
    /// Single-sheet wrapper over ClosedXML that chooses each cell's data type and number format
    /// from the value written to it.
    /// </summary>
    public class ExcelWorkbook : XLWorkbook, IExcelDocument
    {
        private IXLWorksheet _xlWorksheet;   // This could probably be better as a list, supporting actual worksheets.

        public Font DefaultFont
        {
            get
            {
                return new Font("Arial", 10);
            }
        }

        public ExcelWorkbook() : base ()
        {
            _xlWorksheet = this.Worksheets.Add("Excel Export");
        }

        private List<int> _stringToDecimalColumns = new List<int>();

        // Columns here begin at index 0, while ClosedXML begins at index 1.
        // This make the interface more similar to EPPlus.
        public IXLCell Cell(int row, int column)
        {
            return _xlWorksheet.Cell(row + 1, column + 1);
        }

        public IXLColumn Column(int column)
        {
            return _xlWorksheet.Column(column + 1);
        }

        public IXLRow Row(int row)
        {
            return _xlWorksheet.Row(row + 1);
        }

        /// <summary>
        /// Row and column are zero based. The order matters: the decimal conversion must run before
        /// the type is chosen so that marked numeric strings are typed as Number, and zero dates
        /// become null before the type check.
        /// </summary>
        public void WriteCell(int row, int column, object value = null)
        {
            // Workaround to make ClosedXML save the values as non-string types during Save().
            // Numeric strings in columns marked as decimal are converted to decimals.
            value = StringValueToDecimalIfColumnMarkedAsDecimal(column, value);

            value = SetValueNullIfDateTimeTicksIsZero(value);

            // Certain values must be specifically converted before we can write them successfully depending on which values are destined for the cell.
            // For example, text values get an apostrophe before them so they are stored as text.
            XLDataType dataType = GetDataTypeForValue(value);
            value = ConvertValueIfNeeded(dataType, value);
            var cell = _xlWorksheet.Cell(row + 1, column + 1);
            cell.Value = value;
            cell.DataType = dataType;

            SetCellStyleFormat(cell, dataType, value);
        }

        private object ConvertValueIfNeeded(XLDataType dataType, object value)
        {
            // Text values get a leading apostrophe, and null falls through to Text as well, so an
            // empty cell is written as "'".
            if(dataType == XLDataType.Text)
                return "'" + value;

            if(dataType == XLDataType.TimeSpan)
            {
                // Only strings that matched IsTimeSpan reach this point. Hours may exceed 23, e.g.
                // "125:30" becomes 5 days 5:30.
                return StringToTimeSpan(value as string);
            }

            return value;
        }

        // Norlania formats timespans from feepage files like "01:30" for 01 hours 30 minutes
        private TimeSpan StringToTimeSpan(string str)
        {
            string[] splited = str.Split(':');
            if (splited.Length != 2)
                return TimeSpan.Zero;

            if (!int.TryParse(splited[0], out int hours))
                return TimeSpan.Zero;

            if (!int.TryParse(splited[1], out int minutes))
                return TimeSpan.Zero;

            return new TimeSpan(hours, minutes, 0);
        }

        private object StringValueToDecimalIfColumnMarkedAsDecimal(int column, object value)
        {
            if (!IsColumnMarkedAsDecimal(column))
                return value;

            if (!(value is string strValue))
                return value;

            if (!StringTools.IsDecimal(strValue))
                return value;

            return NorlaniaTypeConverter.ToDecimal(strValue);
        }

        private object SetValueNullIfDateTimeTicksIsZero(object value)
        {
            if(value is DateTime dateTimeValue)
            {
                if (dateTimeValue.Ticks == 0)
                    return null;
            }

            return value;
        }

        private XLDataType GetDataTypeForValue(object value)
        {
            if (IsValidDate(value))
                return XLDataType.DateTime;

            if (IsValidNumber(value))
                return XLDataType.Number;

            if (IsTimeSpan(value))
                return XLDataType.TimeSpan;

            if (value is bool)
                return XLDataType.Boolean;

            return XLDataType.Text;
        }

        private void SetCellStyleFormat(IXLCell cell, XLDataType dataType, object value)
        {
            if (dataType == XLDataType.Number)
            {
                // int and byte values stay Number without this two-decimal format. The format is
                // set through DateFormat, which is the same number format property in ClosedXML.
                if (value is decimal || value is double || value is float)
                    cell.Style.DateFormat.Format = "#,##0.00";    // A comma as a group/thousand/#1000 seperator and a decimal dot as decimal separator will be done automatically, depending on the users region.
            }

            if (dataType == XLDataType.DateTime)
            {
                cell.Style.DateFormat.Format = "dd-MM-yyyy"; // Otherwise it displays in the users region specific format
            }

            if(dataType == XLDataType.TimeSpan)
            {
                cell.Style.DateFormat.Format = "[h]:mm";    // Properly shows timespans
            }
        }

        public void MarkColumnAsDecimal(int column)
        {
            // Duplicate marks are harmless, since only Contains is checked.
            _stringToDecimalColumns.Add(column);
        }

        public bool IsColumnMarkedAsDecimal(int column)
        {
            return _stringToDecimalColumns.Contains(column);
        }

        bool IsValidDate(object value)
        {
            if (value is DateTime date)
            {
                // Dates that cannot be stored as OLE Automation dates fall through and are written
                // as Text.
                return DateTools.IsValidOADate(date);
            }

            return false;
        }

        bool IsValidNumber(object value)
        {
            return value is int || value is decimal || value is double || value is byte;
        }

        private bool IsTimeSpan(object value)
        {
            if (!(value is string strValue))
                return false;

            if (string.IsNullOrWhiteSpace(strValue))
                return false;

            // One to three hours digits and exactly two minute digits, e.g. "1:05" or "100:59",
            // but not "1:5".
            Regex timeSpanPattern = new Regex(@"^\d{1,3}:\d\d$");
            return timeSpanPattern.IsMatch(strValue);
        }

        public void ColumnWidth(int column, int width)
        {
            // Closed XML uses a custom (based on Calibri 11) widths unit instead of standard Miscrosoft character widths.
            _xlWorksheet.Column(column + 1).Width = width;
        }

        public void AdjustColumnWidthsToContent()
        {
            _xlWorksheet.Columns().AdjustToContents();
        }

        /// <summary>
        /// fileName is passed by ref because ".xlsx" may be appended, and the caller gets back the
        /// name that was actually saved. Widths are adjusted before the font is applied, so they
        /// are measured with the previous font.
        /// </summary>
        public void Save(ref string fileName, bool adjustWidths = true)
        {
            if (adjustWidths)
                AdjustColumnWidthsToContent();

            ApplyStyles();
            fileName = FixExtension(fileName);
            SaveAs(fileName);
        }

        private void ApplyStyles()
        {
            // Set the default font for the whole worksheet
            _xlWorksheet.Columns().Style.Font.FontName = DefaultFont.Name;
            _xlWorksheet.Columns().Style.Font.FontSize = DefaultFont.Size;
        }

        private string FixExtension(string fileName)
        {
            if (fileName.EndsWith(".xlsx"))
                return fileName;

            return fileName + ".xlsx";
        }
    }
}
