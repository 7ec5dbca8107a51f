using System;
using System.IO;
using BusinessLayerTests;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer;
using WebServices;
using Xunit;

// The product's caches (Configuration, FeePolicyCache, NumberGenerator) are filled by one thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebModuleTests
{
    /// <summary>
    /// A database of its own and the stand-ins of the online services (stubs/WebServices) on a free port of
    /// 127.0.0.1, with a SharePoint folder of their own; the office settings point the program at them.
    /// </summary>
    public sealed class Services : IDisposable
    {
        public readonly SolneTecDatabase Database = new SolneTecDatabase();
        public readonly WebServicesServer Server;
        public readonly string SharepointFolder = Path.Combine(Path.GetTempPath(), "ixmemex-sharepoint-" + Guid.NewGuid().ToString("N"));

        public Services()
        {
            Directory.CreateDirectory(SharepointFolder);
            Server = new WebServicesServer(WebServicesServer.FreePort(), SharepointFolder);
            Database.Connect();
            Configuration.Instance.SetOfficeSetting("Microsoft365GraphUrl", Server.GraphUrl);
            Configuration.Instance.SetOfficeSetting("Microsoft365LoginUrl", Server.MicrosoftLoginUrl);
            Configuration.Instance.SetOfficeSetting("IxmemexHubTokensUrl", Server.Url);
            Configuration.Instance.SetOfficeSetting("TiqTimeUrl", Server.TiqTimeUrl);
            Configuration.Instance.SetOfficeSetting("SplitOnlineUrl", Server.SplitOnlineUrl);
            Configuration.Instance.SetOfficeSetting("MollieApiUrl", Server.MollieUrl);
            // The application the program signs in as (its id and secret in Microsoft365.cs).
            Server.MicrosoftLogin.Applications["<APPLICATION_ID>"] = "<APPLICATION_SECRET>";
        }

        /// <summary>
        /// The session a Microsoft sign-in leaves in this computer's settings.
        /// </summary>
        public void SignedInToMicrosoft(DateTime expiresAtUtc)
        {
            var tokens = Server.MicrosoftLogin.SignIn();
            Configuration.Instance.SetLocalSetting("Microsoft365AccessToken", tokens.AccessToken);
            Configuration.Instance.SetLocalSetting("Microsoft365AccessTokenExpiresAtUtc", DateTools.ToIso8601String(expiresAtUtc));
            Configuration.Instance.SetLocalSetting("Microsoft365RefreshToken", tokens.RefreshToken);
        }

        public void Dispose()
        {
            Server.Dispose();
            Database.Dispose();
            Directory.Delete(SharepointFolder, true);
        }
    }

    [CollectionDefinition("services")]
    public class ServicesCollection : ICollectionFixture<Services>
    {
    }
}
