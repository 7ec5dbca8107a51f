/*
 * Runs the SharePoint and Microsoft 365 modules against the shared test server and its local
 * folder. Library fills in the office settings and a valid sign-in and runs the start-up check.
 * After that, paths with the sharepoint: prefix map to folders under the library folder on disk,
 * so each test can check its result through both FolderManagement and the file system. The last
 * test checks token renewal on its own, starting from a session that has already expired.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.Modules.Documents;
using SolneTec.Modules.Microsoft365;
using SolneTec.Modules.OAuth;
using WebServices;
using Xunit;

namespace WebModuleTests
{
    /// <summary>
    /// Joins the collection that shares one Services fixture; xUnit runs the tests of a collection
    /// one after another, so settings written by one test are still there for the next.
    /// </summary>
    [Collection("services")]
    public class SharepointTests
    {
        private readonly Services _services;

        public SharepointTests(Services services)
        {
            services.Database.Connect();
            _services = services;
        }

        /// <summary>
        /// The office's document library, with the case folders in it; gives its folder in the stand-in.
        /// </summary>
        private string Library()
        {
            // The path on disk is built from the site name and the library name set below;
            // CreateDirectory returns the existing folder when an earlier test already made it.
            string drive = Directory.CreateDirectory(Path.Combine(_services.SharepointFolder, "advocaten", "Gedeelde documenten")).FullName;
            _services.SignedInToMicrosoft(DateTime.UtcNow.AddHours(1));
            Configuration.Instance.SetOfficeSetting("Microsoft365SiteUrl", "https://kantoor.sharepoint.com/sites/advocaten");
            Configuration.Instance.SetOfficeSetting("Microsoft365LibraryName", "Gedeelde documenten");
            Configuration.Instance.SetOfficeSetting("LetterCaseBaseFolder", "sharepoint:Dossiers");
            new Sharepoint(new Microsoft365()).StartUpCheck();
            // The assertion expects StartUpCheck to have found the library through the server and
            // stored its drive id in the settings.
            Assert.Equal(GraphStandIn.DriveId("advocaten", "Gedeelde documenten"), Configuration.Instance.GetSettingAsString("Microsoft365DriveId"));
            return drive;
        }

        [Fact]
        public void CaseDocumentsOnSharepoint_AreMadeListedReadMovedAndDeleted()
        {
            string drive = Library();

            // The path is given with backslashes, while FullPath below comes back with forward
            // slashes.
            string folder = @"sharepoint:Dossiers\2026\Jansen 001";
            Assert.True(FolderManagement.CreateFolder(folder));
            Assert.True(FolderManagement.FolderExists(folder));
            FolderManagement.CreateFile(folder + @"\brief.txt", new MemoryStream(Encoding.UTF8.GetBytes("Geachte heer Jansen,")));
            Document letter = Assert.Single(FolderManagement.GetDocuments(folder));
            Assert.Equal("sharepoint:Dossiers/2026/Jansen 001/brief.txt", letter.FullPath);
            // "Geachte heer Jansen," is 20 ASCII characters, so it takes 20 bytes in UTF-8.
            Assert.Equal(20, letter.SizeInBytes);
            using (var reader = new StreamReader(FolderManagement.ReadFile(letter.FullPath)))
                Assert.Equal("Geachte heer Jansen,", reader.ReadToEnd());

            // The sharepoint: prefix stands for the library root, so the target ends up in Archief
            // next to Dossiers, as the disk check shows.
            FolderManagement.MoveFolder(folder, "sharepoint:Archief/2026/Jansen 001");
            Assert.False(FolderManagement.FolderExists(folder));
            Assert.True(File.Exists(Path.Combine(drive, "Archief", "2026", "Jansen 001", "brief.txt")));

            FolderManagement.DeleteFile("sharepoint:Archief/2026/Jansen 001/brief.txt");
            Assert.Empty(FolderManagement.GetDocuments("sharepoint:Archief/2026/Jansen 001"));
            // Only files are counted here; the emptied folders may remain.
            Assert.Empty(Directory.GetFiles(drive, "*", SearchOption.AllDirectories));
        }

        [Fact]
        public void NewCase_GetsItsFolderInTheLibrary()
        {
            string drive = Library();
            // The placeholders are expected to give the current year, the case number and the case
            // name, as the disk check below spells out with Dossiers/<year>/2026-0501 Huur.
            Configuration.Instance.SetOfficeSetting(Configuration.LETTER_CASE_FOLDER_TEMPLATE, @"[JJJJ]\[NUMMER] [NAAM]");
            Configuration.Instance.SetOfficeSetting(Configuration.LETTER_CREATE_NEW_CASE_FOLDER_ON_ENTERING_NEW_CASE, true);
            try
            {
                var matter = new Case { Name = "Huur", Number = "2026-0501" };
                matter.Save(out var errors);

                Assert.Empty(errors);
                Assert.True(Directory.Exists(Path.Combine(drive, "Dossiers", DateTime.Now.ToString("yyyy"), "2026-0501 Huur")));
            }
            finally
            {
                // The reset is in finally because the shared configuration would otherwise make
                // later case saves in the collection create folders.
                Configuration.Instance.SetOfficeSetting(Configuration.LETTER_CREATE_NEW_CASE_FOLDER_ON_ENTERING_NEW_CASE, false);
            }
        }

        [Fact]
        public void Microsoft365_ExpiredSessionIsRenewedWithTheApplicationsSecret()
        {
            // An expiry five minutes in the past makes the new Microsoft365 report Expired.
            _services.SignedInToMicrosoft(DateTime.UtcNow.AddMinutes(-5));
            var microsoft = new Microsoft365();
            Assert.Equal(OAuthLoginState.Expired, microsoft.LoginSuccesfull);

            // Renews the session with the refresh token and the application registered in the
            // Services constructor; the token it gets must be one the login server accepts.
            microsoft.LoginIfNeeded();

            Assert.Equal(OAuthLoginState.Connected, microsoft.LoginSuccesfull);
            Assert.True(_services.Server.MicrosoftLogin.IsValid(microsoft.AccessToken));
            // Stored for the next start of the program.
            Assert.Equal(microsoft.AccessToken, Configuration.Instance.GetSettingAsString("Microsoft365AccessToken"));
        }
    }
}
