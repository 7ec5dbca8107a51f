/*
 * Exports the activity abbreviation grid to an Excel file by calling its export handler directly,
 * then reads the workbook back with ClosedXML.
 */
using BusinessLayerTests;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ClosedXML.Excel;
using Ixmemex.GUI.GridControls;
using Norlania.GUI;
using SolneTec.BusinessLayer.Entities;
using Xunit;

namespace DialogTests
{
    [Collection("database")]
    public class GridExportTests
    {
        public GridExportTests(SolneTecDatabase db)
        {
            // Each test instance connects to the database that the "database" collection shares.
            db.Connect();
        }

        [Fact]
        public void Grid_ExportsItsRowsToExcel()
        {
            new ActivityAbbreviation { Code = "zzz", Name = "Zitting bijwonen", DefaultFactor = 1.5m }.Save();
            string file = Path.Combine(Path.GetTempPath(), "dialogtests-" + Guid.NewGuid().ToString("N") + ".xlsx");

            using (var form = new Form())
            using (var grid = new ActivityAbbreviationGrid { Dock = DockStyle.Fill })
            using (new Ui(Ui.SaveAs(file), () => Ui.CloseMessageBox()))
            {
                form.Controls.Add(grid);
                form.Show();
                // Reads the handler from the grid's private field and calls it, as the export
                // button would.
                var exportClicked = (EventHandler<NorlaniaGrid.ExportEventArgs>)typeof(NorlaniaGrid)
                    .GetField("ExportToExcelClicked", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(grid);
                exportClicked(grid, new NorlaniaGrid.ExportEventArgs());
            }

            using (var workbook = new XLWorkbook(file))
            {
                IXLWorksheet sheet = workbook.Worksheets.First();
                Assert.Equal("Afk.", sheet.Cell(1, 1).GetString());
                // Single fails if no row, or more than one row, has the code in column 1.
                IXLRow row = sheet.RowsUsed().Single(used => used.Cell(1).GetString() == "zzz");
                Assert.Equal("Zitting bijwonen", row.Cell(2).GetString());
                Assert.Equal(1.5, row.Cell(3).GetDouble());
            }
            File.Delete(file);
        }
    }
}
