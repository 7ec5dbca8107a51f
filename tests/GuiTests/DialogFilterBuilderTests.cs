/*
 * Checks the filter string the file dialog builder makes when several file types and all files are
 * chosen.
 */
using Norlania.GUI;
using Xunit;

namespace GuiTests
{
    public class DialogFilterBuilderTests
    {
        [Fact]
        public void CombinedEntryFirstThenTypesByNameThenAllFiles()
        {
            // Pdf is set before Csv, yet CSV comes first, so the order follows the type names and
            // not the order the properties are set.
            var builder = new DialogFilterBuilder { Pdf = true, Csv = true, AllFiles = true };

            Assert.Equal("CSV-bestand, PDF-bestand (*.csv,*.pdf)|*.csv;*.pdf" +
                         "|CSV-bestand (*.csv)|*.csv|PDF-bestand (*.pdf)|*.pdf|Alle bestanden (*.*)|*.*",
                         builder.ToString());
        }
    }
}
