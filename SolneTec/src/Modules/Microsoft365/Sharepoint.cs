/*
 * Gives the program file access to SharePoint document libraries through Microsoft Graph. It
 * resolves a site id from a site URL, and a drive id and web URL from a library name, then lists,
 * moves, deletes, creates and reads items by path within a drive. Every Graph call first goes
 * through NewGraphClient, which logs in via the shared Microsoft365 object and puts its access
 * token on each request. Paths pass through CleanPath, and each call blocks on its async result.
 * StartUpCheck runs only when a folder setting carries the sharepoint: prefix, and caches the
 * resolved ids in the office settings.
 */
using Norlania.Library.DataTypes;
using Microsoft.Graph;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using SolneTec.BusinessLayer;
using SolneTec.Modules.OAuth;

namespace SolneTec.Modules.Microsoft365
{
	public class Sharepoint
	{
		/// <summary>
		/// Marks a folder setting as living on SharePoint; CleanPath hands it to RemoveStart and
		/// DoesSettingsValueStartWithSharePointPrefix tests for it.
		/// </summary>
		public const string SharepointPathPrefix = "sharepoint:";

		private Microsoft365 _microsoft365;

		public Sharepoint(Microsoft365 microsoft365)
		{
			_microsoft365 = microsoft365;
		}

		/// <summary>
		/// Throws InvalidOperationException unless login ends in the Connected instance. The lookup
		/// methods catch and log this, while the file methods let it propagate. The header lambda
		/// reads AccessToken at each request, so a token refreshed on the Microsoft365 object is
		/// used without building a new client.
		/// </summary>
		private GraphServiceClient NewGraphClient()
		{
			_microsoft365.LoginIfNeeded();
			if (_microsoft365.LoginSuccesfull != OAuthLoginState.Connected)
			{
				throw new InvalidOperationException("Sharepoint.NewGraphClient: Unsuccesful login.");
			}
			DelegateAuthenticationProvider authProvider = new DelegateAuthenticationProvider(
				(requestMessage) =>
				{
					requestMessage.Headers.Authorization = new AuthenticationHeaderValue("bearer", _microsoft365.AccessToken);
					return Task.CompletedTask;
				});

			// The office setting Microsoft365GraphUrl may point at another Graph address.
			return new GraphServiceClient(Configuration.Instance.GetSettingAsString("Microsoft365GraphUrl", "https://graph.microsoft.com/v1.0"), authProvider);
		}

		/// <summary>
		/// Reads library names from the single page the drives request returns; it does not follow
		/// NextPageRequest as GetDriveItems does. A blank siteId returns an empty sequence without
		/// logging in, and any failure, login included, is logged and also gives an empty sequence.
		/// </summary>
		public IEnumerable<string> GetLibraryNamesBySiteId(string siteId)
		{
			if (string.IsNullOrWhiteSpace(siteId))
			{
				return Enumerable.Empty<string>();
			}
			try
			{
				GraphServiceClient graphClient = NewGraphClient();
				ISiteDrivesCollectionPage drives = graphClient.Sites[siteId].Drives.Request().GetAsync().Result;
				// The Select runs over the page already fetched, so enumerating the result makes
				// no further Graph call.
				return drives.Select(drive => drive.Name);
			}
			catch (Exception e)
			{
				LogLogic.LogError(
					LogLogic.Component.Sharepoint,
					$"Kan geen Sharepoint bibliotheken vinden voor site-id {siteId}."
					+ Environment.NewLine + "Foutmelding: " + e.AllMessages(Environment.NewLine));
				return Enumerable.Empty<string>();
			}
		}

		/// <summary>
		/// The library name must match exactly and case-sensitively. Single throws when no drive or
		/// more than one drive has that name; this is caught, logged and returned as (null, null),
		/// the same result as a blank siteId.
		/// </summary>
		public (string driveId, string siteUrl) GetDriveIdAndUrlBySiteIdAndLibraryName(string siteId, string libraryName)
		{
			if(string.IsNullOrWhiteSpace(siteId))
			{
				return (null, null);
			}
			try
			{
				GraphServiceClient graphClient = NewGraphClient();
				ISiteDrivesCollectionPage drives = graphClient.Sites[siteId].Drives.Request().GetAsync().Result;
				Drive drive = drives.Where(d => d.Name == libraryName).Single();
				return (drive.Id, drive.WebUrl);
			}
			catch (Exception e)
			{
				LogLogic.LogError(
					LogLogic.Component.Sharepoint,
					$"Kan geen Sharepoint drive-id vinden voor bibliotheek {libraryName} op site-id {siteId}."
					+ Environment.NewLine + "Foutmelding: " + e.AllMessages(Environment.NewLine));
				return (null, null);
			}
		}

		public string GetSiteIdBySiteUrl(string url)
		{
			if (string.IsNullOrWhiteSpace(url))
			{
				return "";
			}
			try
			{
				GraphServiceClient sharepointClient = NewGraphClient();
				Uri siteUri = new Uri(url);
				Site site = sharepointClient.Sites.GetByPath(siteUri.LocalPath, siteUri.Host).Request().GetAsync().Result;
				return site.Id;
			}
			catch (Exception e)
			{
				LogLogic.LogError(
					LogLogic.Component.Sharepoint,
					$"Kan geen Sharepoint site-id vinden voor site-url '{url}'."
					+ Environment.NewLine + "Foutmelding: " + e.AllMessages(Environment.NewLine));
				return "";
			}
		}

		/// <summary>
		/// Returns all children of the folder at path, or of the drive root when the cleaned path
		/// is blank, following NextPageRequest until no page is left. Errors are not caught here.
		/// </summary>
		public List<DriveItem> GetDriveItems(string driveId, string path)
		{
			path = CleanPath(path);

			GraphServiceClient graphClient = NewGraphClient();
			IDriveItemChildrenCollectionPage page = (string.IsNullOrWhiteSpace(path)
				? graphClient.Drives[driveId].Root
				: graphClient.Drives[driveId].Root.ItemWithPath(path))
				.Children.Request().GetAsync().Result;
			List<DriveItem> driveItems = new List<DriveItem>();
			driveItems.AddRange(page);
			while (page.NextPageRequest != null)
			{
				page = page.NextPageRequest.GetAsync().Result;
				driveItems.AddRange(page);
			}
			return driveItems;
		}

		/// <summary>
		/// Moves and renames in one update. The destination's last segment becomes the new name and
		/// the rest becomes the new parent, whose id goes into ParentReference; an empty parent
		/// path means the drive root. The parent is resolved first, so a missing parent throws
		/// ArgumentException before anything changes. Because GetDriveItemIfExists turns every
		/// failure into null, a login or network failure also ends in that exception.
		/// </summary>
		public void MoveDriveItem(string driveId, string from, string to)
		{
			from = CleanPath(from);
			to = CleanPath(to);

			string newName = to.FromLastDirectorySeperator();
			string parentFolderPath = to.RemoveEnd(newName).Trim('/');
			DriveItem parentFolder = string.IsNullOrEmpty(parentFolderPath)
				? NewGraphClient().Drives[driveId].Root.Request().GetAsync().Result
				: GetDriveItemIfExists(driveId, parentFolderPath);
			if (parentFolder == null)
			{
				throw new ArgumentException($"Sharepoint.MoveDriveItem: New parent folder '{parentFolderPath}' does not exist.");
			}

			DriveItem destinationDriveItem = new DriveItem()
			{
				ParentReference = new ItemReference() { Id = parentFolder.Id, DriveId = driveId },
				Name = newName
			};

			GraphServiceClient graphClient = NewGraphClient();
			graphClient.Drives[driveId].Root.ItemWithPath(from).Request().UpdateAsync(destinationDriveItem).Wait();
		}

		/// <summary>
		/// Addresses the item by Graph id, so no path cleaning applies; Wait surfaces a failure
		/// wrapped in an AggregateException.
		/// </summary>
		public void DeleteDriveItemByItemId(string driveId, string itemId)
		{
			GraphServiceClient graphClient = NewGraphClient();
			graphClient.Drives[driveId].Items[itemId].Request().DeleteAsync().Wait();
		}

		public void DeleteDriveItemByPath(string driveId, string path)
		{
			path = CleanPath(path);

			GraphServiceClient graphClient = NewGraphClient();
			graphClient.Drives[driveId].Root.ItemWithPath(path).Request().DeleteAsync().Wait();
		}

		/// <summary>
		/// Because .Result wraps the Graph error, the ServiceException is searched for among the
		/// inner exceptions. A 404 or 400 status gives false, and any other failure, a failed login
		/// included, is rethrown.
		/// </summary>
		public bool DriveItemExists(string driveId, string path)
		{
			path = CleanPath(path);

			try
			{
				GraphServiceClient graphClient = NewGraphClient();
				return graphClient.Drives[driveId].Root.ItemWithPath(path).Request().GetAsync().Result != null;
			}
			catch (Exception e)
			{
				ServiceException graphException = (ServiceException)e.AllInnerExceptions().FirstOrDefault(inner => inner is ServiceException);
				if (graphException?.StatusCode == HttpStatusCode.NotFound || graphException?.StatusCode == HttpStatusCode.BadRequest)
				{
					return false;
				}
				throw e;
			}
		}

		/// <summary>
		/// Returns null on any exception, so a caller cannot tell a missing item from a failed
		/// login or request.
		/// </summary>
		public DriveItem GetDriveItemIfExists(string driveId, string path)
		{
			path = CleanPath(path);

			try
			{
				GraphServiceClient graphClient = NewGraphClient();
				return graphClient.Drives[driveId].Root.ItemWithPath(path).Request().GetAsync().Result;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Creates one folder and does not create missing parents. A path without a slash is
		/// created under the root; otherwise it is split at the last slash, e.g. Clients/Group/New
		/// gives parent Clients/Group and name New, and that parent must exist. With
		/// conflictBehavior rename, Graph gives the new folder another name when the name is taken,
		/// instead of failing.
		/// </summary>
		public void CreateFolder(string driveId, string path)
		{
			path = CleanPath(path);

			int lastIndexOfDelimiter = path.LastIndexOf('/');
			if (lastIndexOfDelimiter < 0)
			{
				DriveItem createFolder = new DriveItem
				{
					Name = path,
					Folder = new Folder
					{
					},
					AdditionalData = new Dictionary<string, object>
					{
						{"@microsoft.graph.conflictBehavior", "rename" }
					}
				};
				GraphServiceClient graphClient = NewGraphClient();
				graphClient.Drives[driveId].Root.Children.Request().AddAsync(createFolder).Wait();
				return;
			}

			string parentFolder = path.Substring(0, lastIndexOfDelimiter);
			string newFolderName = path.Substring(lastIndexOfDelimiter + 1);
			DriveItem createFolderItem = new DriveItem
			{
				Name = newFolderName,
				Folder = new Folder
				{
				},
				AdditionalData = new Dictionary<string, object>
				{
					{"@microsoft.graph.conflictBehavior", "rename" }
				}
			};
			{
				GraphServiceClient graphClient = NewGraphClient();
				graphClient.Drives[driveId].Root.ItemWithPath(parentFolder).Children.Request().AddAsync(createFolderItem).Wait();
			}
		}

		/// <summary>
		/// Sends the whole stream as the item's content in one PUT request; the stream is read but
		/// not disposed here.
		/// </summary>
		public void CreateFile(string driveId, string path, Stream stream)
		{
			path = CleanPath(path);

			GraphServiceClient graphClient = NewGraphClient();
			graphClient.Drives[driveId].Root.ItemWithPath(path).Content.Request().PutAsync<DriveItem>(stream).Wait();
		}

		/// <summary>
		/// The returned content stream belongs to the caller, who must dispose it.
		/// </summary>
		public Stream GetFile(string driveId, string path)
		{
			path = CleanPath(path);

			GraphServiceClient graphClient = NewGraphClient();
			return graphClient.Drives[driveId].Root.ItemWithPath(path).Content.Request().GetAsync().Result;
		}

		/// <summary>
		/// Cuts a Graph parent path down to a path relative to the drive root. For
		/// /drive/root:/A/B, root: starts at 7, so the substring starts at 7 + 5 + 1 = 13 and gives
		/// A/B. For /drive/root:, 13 is past the length of 12, so an item in the root gives an
		/// empty string. A path without root: is returned unchanged, and a null item or parent path
		/// gives an empty string.
		/// </summary>
		public static string ParentPathWithoutDriveRoot(DriveItem driveItem)
		{
			string parentPath = driveItem?.ParentReference?.Path;
			if (string.IsNullOrEmpty(parentPath))
			{
				return "";
			}
			int indexOfDelimetier = parentPath.IndexOf("root:");
			if (indexOfDelimetier < 0)
			{
				return parentPath;
			}
			int indexOfStartIfParentPath = indexOfDelimetier + "root:".Length + 1;
			if (indexOfStartIfParentPath >= parentPath.Length)
			{
				return "";
			}
			return parentPath.Substring(indexOfStartIfParentPath);
		}

		/// <summary>
		/// Backslashes become forward slashes for Graph's path addressing, so Cases\Open becomes
		/// Cases/Open.
		/// </summary>
		public static string CleanPath(string path)
		{
			return path.RemoveStart(SharepointPathPrefix).Replace('\\', '/');
		}

		public bool IsSharePointConnectionNeeded()
		{
			return (IsCasesFolderOnSharePoint() || IsArchiveFolderOnSharePoint() || IsBasicFolderOnSharePoint() || IsClientsFolderOnSharePoint()
				|| IsWordTemplatesFolderOnSharePoint() || IsOutlookTemplatesFolderOnSharePoint());
		}

		public bool IsCasesFolderOnSharePoint()
		{
			return (DoesSettingsValueStartWithSharePointPrefix("LetterCaseBaseFolder"));
		}

		public bool IsArchiveFolderOnSharePoint()
		{
			return (DoesSettingsValueStartWithSharePointPrefix("LetterCaseArchiveFolder"));
		}

		public bool IsBasicFolderOnSharePoint()
		{
			return (DoesSettingsValueStartWithSharePointPrefix("SubfolderRootFolder"));
		}

		public bool IsClientsFolderOnSharePoint()
		{
			return (DoesSettingsValueStartWithSharePointPrefix("ClientBaseFolder"));
		}

		public bool IsWordTemplatesFolderOnSharePoint()
		{
			return (DoesSettingsValueStartWithSharePointPrefix("LetterWordBaseFolder"));
		}

		public bool IsOutlookTemplatesFolderOnSharePoint()
		{
			return (DoesSettingsValueStartWithSharePointPrefix("LetterTemplateMsgFile"));
		}

		/// <summary>
		/// A missing setting reads as an empty string and so counts as not on SharePoint. The test
		/// is case-sensitive, so a value starting with SharePoint: does not match.
		/// </summary>
		private bool DoesSettingsValueStartWithSharePointPrefix(string configurationKey)
		{
			return Configuration.Instance.GetSettingAsString(configurationKey, "").StartsWith(SharepointPathPrefix);
		}

		/// <summary>
		/// Checks the settings in order, each step using the result of the one before: site URL,
		/// site id, library, drive. Missing ids are looked up and saved, and a IxmemexException
		/// with instructions is thrown on the first step that cannot be completed.
		/// </summary>
		public void StartUpCheck()
		{
			if (!IsSharePointConnectionNeeded())
			{
				return;
			}

			// The login result is not checked here. If login failed, the lookups below catch
			// NewGraphClient's exception and return empty values, so the failure shows up as the
			// site id or drive error. When site id, drive id and drive URL are all saved already,
			// no Graph call is made.
			_microsoft365.LoginIfNeeded();

			string siteUrl = CheckSiteUrl();
			string siteId = CheckSiteId(siteUrl);
			string library = CheckLibraryName();
			CheckDriveIdAndUrl(siteId, library);
		}

		private string CheckSiteUrl()
		{
			string sharepointSiteUrl = GetSiteUrlFromSettings();
			if(string.IsNullOrWhiteSpace(sharepointSiteUrl))
			{
				throw new IxmemexException("SharePoint instellingen zijn niet compleet. Er is geen Site URL bekend."
					+ Environment.NewLine + @"Ga naar Instellingen wijzigen, pagina Koppelingen > SharePoint en voer een juiste Site URL in.");
			}
			return sharepointSiteUrl;
		}

		/// <summary>
		/// A saved site id is used as is, without checking that it matches the current site URL.
		/// Only a blank id triggers the lookup, and its result is saved so later starts skip that
		/// lookup.
		/// </summary>
		private string CheckSiteId(string siteUrl)
		{
			string sharepointSiteId = GetSiteIdFromSettings();
			if (string.IsNullOrWhiteSpace(sharepointSiteId))
			{
				sharepointSiteId = GetSiteIdBySiteUrl(siteUrl);
				if (string.IsNullOrWhiteSpace(sharepointSiteId))
				{
					throw new IxmemexException("SharePoint instellingen zijn niet correct. Kan geen Site ID opvragen. Vermoedelijk is de ingevoerde Site URL niet juist."
						+ Environment.NewLine + @"Ga naar Instellingen wijzigen, pagina Koppelingen > SharePoint en voer een juiste Site URL in.");
				}
				WriteSiteIdToSettings(sharepointSiteId);
			}
			return sharepointSiteId;
		}

		private string CheckLibraryName()
		{
			string sharepointLibrary = GetLibraryNameFromSettings();
			if (string.IsNullOrWhiteSpace(sharepointLibrary))
			{
				throw new IxmemexException("SharePoint instellingen zijn niet compleet. Er is geen Bibliotheek bekend."
					+ Environment.NewLine + @"Ga naar Instellingen wijzigen, pagina Koppelingen > SharePoint en voer een juiste Bibliotheek in.");
			}
			return sharepointLibrary;
		}

		/// <summary>
		/// Both drive values are fetched again when either is blank. Whatever the lookup returns is
		/// written back, including the (null, null) of a failed lookup, and the second check then
		/// throws. The local siteUrl holds the drive's web URL, stored under Microsoft365DriveUrl.
		/// </summary>
		private (string driveId, string driveUrl) CheckDriveIdAndUrl(string siteId, string library)
		{
			string driveId = GetDriveIdFromSettings();
			string siteUrl = GetDriveUrlFromSettings();
			if (string.IsNullOrWhiteSpace(driveId) || string.IsNullOrWhiteSpace(siteUrl))
			{
				(string newDriveId, string newSiteUrl) = GetDriveIdAndUrlBySiteIdAndLibraryName(siteId, library);
				driveId = newDriveId;
				siteUrl = newSiteUrl;
				WriteDriveIdToSettings(driveId);
				WriteDriveUrlToSettings(siteUrl);
			}
			if (string.IsNullOrWhiteSpace(driveId) || string.IsNullOrWhiteSpace(siteUrl))
			{
				throw new IxmemexException("SharePoint instellingen zijn niet correct. Kan geen Drive ID of Drive URL opvragen. Vermoedelijk is de ingevoerde Bibliotheek niet juist."
					+ Environment.NewLine + @"Ga naar Instellingen wijzigen, pagina Koppelingen > SharePoint en voer een juiste Bibliotheek in.");
			}
			return (driveId, siteUrl);
		}

		/// <summary>
		/// Site URL and library name are only read; the checks write site id, drive id and drive
		/// URL back as a cache of the Graph lookups.
		/// </summary>
		private string GetSiteUrlFromSettings() => Configuration.Instance.GetSettingAsString("Microsoft365SiteUrl");
		private string GetSiteIdFromSettings() => Configuration.Instance.GetSettingAsString("Microsoft365SiteId");
		private void WriteSiteIdToSettings(string siteId) => Configuration.Instance.SetOfficeSetting("Microsoft365SiteId", siteId);
		private string GetLibraryNameFromSettings() => Configuration.Instance.GetSettingAsString("Microsoft365LibraryName");

		private string GetDriveUrlFromSettings() => Configuration.Instance.GetSettingAsString("Microsoft365DriveUrl");
		private string GetDriveIdFromSettings() => Configuration.Instance.GetSettingAsString("Microsoft365DriveId");
		private void WriteDriveUrlToSettings(string driveUrl) => Configuration.Instance.SetOfficeSetting("Microsoft365DriveUrl", driveUrl);
		private void WriteDriveIdToSettings(string driveId) => Configuration.Instance.SetOfficeSetting("Microsoft365DriveId", driveId);
	}
}
