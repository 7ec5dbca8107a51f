/*
 * Runs the grid base class through a subclass that adds a name column and a right-aligned amount
 * column with a numeric comparer. One test sorts, searches and clears the search on a shown form;
 * the other saves which columns are visible and loads that into a new grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DialogTests;
using Norlania.GUI;
using Norlania.Library.Comparers;
using Xunit;

namespace GuiTests
{
    /// <summary>
    /// A grid with a name and an amount column, the way the client's grids add their columns.
    /// </summary>
    public class ClientGrid : NorlaniaGrid
    {
        public ClientGrid()
        {
            AddColumn("Naam");
            int amount = AddColumn("Bedrag", 80);
            // Comparing as numbers puts 9,50 before 10,00 and 100,00; a plain string order would
            // put "10,00" and "100,00" before "9,50".
            _columns[amount].Comparer = NumericStringComparer.Instance;
            _columns[amount].AlignLeft = false;
        }

        public Guid Add(string name, string amount)
        {
            var row = NewRow();
            row.Id = Guid.NewGuid();
            row.SetValue(0, name);
            row.SetValue(1, amount);
            AddRow(row);
            return row.Id;
        }

        /// <summary>
        /// Reads the name column of _showableRows, which the assertions take as the rows the grid
        /// shows, in their shown order.
        /// </summary>
        public List<string> ShownNames => _showableRows.Select(row => row.GetValue(0)).ToList();
    }

    public class GridTests
    {
        [Fact]
        public void GridHoldsSortsAndSearchesRows()
        {
            using (var form = new Form())
            {
                var grid = new ClientGrid { Dock = DockStyle.Fill };
                form.Controls.Add(grid);
                form.Show();
                grid.Add("Jansen", "9,50");
                grid.Add("Müller", "100,00");
                grid.Add("de Vries", "10,00");
                Ui.Pump(700);

                // Ascending on the amounts: 9,50 < 10,00 < 100,00 gives Jansen, de Vries, Müller.
                grid.Sort(1, true);
                Assert.Equal(new[] { "Jansen", "de Vries", "Müller" }, grid.ShownNames);

                // Case and diacritics do not count; all words must occur in one column.
                Assert.Equal(1, grid.Search("MULLER"));
                Assert.Equal(new[] { "Müller" }, grid.ShownNames);
                Assert.Equal(1, grid.Search("vries de"));
                // Search returns the number of matching rows; "jansen" and "9,50" sit in different
                // columns, so no row matches.
                Assert.Equal(0, grid.Search("jansen 9,50"));

                grid.ClearSearch();
                Assert.Equal(3, grid.RowCount);
                form.Close();
            }
        }

        [Fact]
        public void ColumnVisibilityIsRestoredByName()
        {
            // No form here: visibility is set and read on the grid alone.
            var grid = new ClientGrid();
            grid.Columns[1].Visible = false;
            string saved = grid.GetColumnsVisibility();

            var other = new ClientGrid();
            other.LoadColumnsVisibility(saved);
            Assert.True(other.Columns[0].Visible);
            Assert.False(other.Columns[1].Visible);
        }
    }
}
