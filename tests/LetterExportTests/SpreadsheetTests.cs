using System;
using System.IO;
using ClosedXML.Excel;
using SolneTec.BusinessLayer.Export.XLSXExport;
using Xunit;

namespace LetterExportTests
{
    public class SpreadsheetTests
    {
        /// <summary>
        /// Each value keeps its kind in the file: dates and amounts as Excel dates and numbers (with their formats),
        /// hours as a duration, text as text even when it looks like a number; no date and no value stay empty.
        /// </summary>
        [Fact]
        public void ExcelWorkbook_WritesDatesNumbersHoursAndTextAsTheirOwnKind()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var excel = new ExcelWorkbook();
            object[] values = { new DateTime(2026, 3, 2), 1234.5m, 7, "0123", "125:30", new DateTime(0), null };
            for (int column = 0; column < values.Length; column++)
                excel.WriteCell(0, column, values[column]);
            excel.Save(ref file);

            Assert.EndsWith(".xlsx", file);
            using (var workbook = new XLWorkbook(file))
            {
                IXLRow row = workbook.Worksheet(1).Row(1);
                Assert.Equal(XLDataType.DateTime, row.Cell(1).DataType);
                Assert.Equal(new DateTime(2026, 3, 2), row.Cell(1).GetDateTime());
                Assert.Equal("dd-MM-yyyy", row.Cell(1).Style.DateFormat.Format);
                Assert.Equal(1234.5, row.Cell(2).GetDouble());
                Assert.Equal("#,##0.00", row.Cell(2).Style.NumberFormat.Format);
                Assert.Equal(7, row.Cell(3).GetDouble());
                Assert.Equal(XLDataType.Text, row.Cell(4).DataType);
                Assert.Equal("0123", row.Cell(4).GetString());
                // Stored as a number of days (Excel reads the [h]:mm cell back as a date from 1900).
                Assert.Equal(125.5, Math.Round(row.Cell(5).GetDateTime().ToOADate() * 24, 6));
                Assert.Equal("[h]:mm", row.Cell(5).Style.DateFormat.Format);
                Assert.Equal("", row.Cell(6).GetString());
                Assert.Equal("", row.Cell(7).GetString());
            }
            File.Delete(file);
        }
    }
}
