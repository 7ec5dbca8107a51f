/*
 * Checks that FileLocation.FromString splits a location text into its medium and path, and that
 * ToString joins them back.
 */
using Norlania.Library.DataTypes;
using Xunit;

namespace LibraryTests
{
    public class FileLocationTests
    {
        [Fact]
        public void LocationTextGivesMediumPathAndIcon()
        {
            FileLocation location = FileLocation.FromString("sharepoint:Dossiers/2024-001/brief.docx");
            // Assert.Same: mediums are shared instances, compared by reference.
            Assert.Same(FileMedium.Sharepoint, location.Medium);
            Assert.Equal("Dossiers/2024-001/brief.docx", location.Path);
            Assert.Equal("sharepoint:Dossiers/2024-001/brief.docx", location.ToString());
            // A drive letter's colon does not make a medium; such a path is local or on the
            // network.
            Assert.Same(FileMedium.LocalOrNetwork, FileLocation.FromString(@"C:\Dossiers\brief.docx").Medium);
            Assert.NotNull(location.Medium.Icon);
        }
    }
}
