/*
 * Implements the back end for sharepoint: paths against one SharePoint drive, through the
 * Sharepoint helper and Microsoft Graph DriveItem objects. Most methods clean the path, get a new
 * Sharepoint client from GetSharepoint and call it with the drive id read from configuration. The
 * listing methods turn DriveItems into Folder and Document objects. In recursive mode they fan out
 * over top-level subfolders in parallel and descend further with lazy iterators, adding to
 * concurrent bags, so result order is not fixed. Folder listings go through FolderCache, so depth
 * checks may use cached results; document listings and size checks always query the drive.
 */
using Norlania.Library;
using Norlania.Library.DataTypes;
using Microsoft.Graph;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SolneTec.BusinessLayer;
using SolneTec.Modules.Microsoft365;
using SolneTec.Modules.Microsoft365.Programs;

namespace SolneTec.Modules.Documents
{
    internal class FolderManagementOnSharepoint : IFolderManagement
    {
        /// <summary>
        /// The drive id is read once per instance, when the instance is created.
        /// </summary>
        private string _driveId = Configuration.Instance.GetSettingAsString("Microsoft365DriveId");
        /// <summary>
        /// Taken from FolderCache.Instance. GetFolders reads and fills it, keyed by path and the
        /// recursive flag.
        /// </summary>
        private FolderCache _folderCache = FolderCache.Instance;

        public bool FolderExists(string path)
        {
            path = Sharepoint.CleanPath(path);

            return GetSharepoint().DriveItemExists(_driveId, path);
        }

        public bool CreateFolder(string path)
        {
            path = Sharepoint.CleanPath(path);

            try
            {
                var sharepoint = GetSharepoint();

                if (sharepoint.DriveItemExists(_driveId, path))
                {
                    // path already exists
                    return true;
                }
                else
                {
                    // Creation walks the path segment by segment, creating only the levels that
                    // are missing.
                    var paths = path.Split('/');

                    // A single segment, such as Reports, is created directly because it was just
                    // found missing.
                    if (paths.Length == 1)
                    {
                        // only one part, create this part
                        sharepoint.CreateFolder(_driveId, paths[0]);
                        return true;
                    }
                    else // more than one part, check if (first part) exists
                    {
                        // If the root segment is missing, every prefix is created in order: for
                        // a/b/c that is a, then a/b, then a/b/c.
                        if (!sharepoint.DriveItemExists(_driveId, paths[0]))
                        {
                            for (int i = 1; i <= paths.Length; i++)
                            {
                                sharepoint.CreateFolder(_driveId, /* combined path part 1..i */ CombinePath(paths.Take(i)));
                            }
                            return true;
                        }
                        else // path[0] exists, loop through; find folders level by level and try to create the rest of the path
                        {
                            // If the root exists, prefixes are tested from the longest proper one
                            // downwards, so for a/b/c it tries a/b first. The first prefix found
                            // is the starting point, and each longer prefix up to the full path is
                            // then created.
                            for (int i = paths.Length - 1; i > 0; i--)
                            {
                                var partPath = CombinePath(paths.Take(i));
                                if (sharepoint.DriveItemExists(_driveId, partPath))
                                {
                                    // path[i] found, now create rest of path (from i+1 to paths.Length)
                                    for (int j = i + 1; j <= paths.Length; j++)
                                    {
                                        var path2Create = CombinePath(paths.Take(j));
                                        sharepoint.CreateFolder(_driveId, path2Create);
                                    }
                                    return true;
                                }
                            }
                            // This is reached only if no prefix is found, not even paths[0]. The
                            // catch below turns it, like any other failure, into false.
                            throw new InvalidOperationException($"FolderManagementOnSharepoint.CreateFolder: Unexpected path. Cannot create path '{path}'.");
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        public List<Folder> GetFolders(string path, bool recursive = false)
        {
            path = Sharepoint.CleanPath(path);

            // The cache is checked before any remote call. Because the key includes the recursive
            // flag, a non-recursive listing never answers a recursive request.
            if (_folderCache.InCache(path, recursive))
            {
                return _folderCache.GetFromCache(path, recursive);
            }

            var sharepoint = GetSharepoint();
            var folders = new ConcurrentBag<Folder>();
            var driveItems = sharepoint.GetDriveItems(_driveId, path);
            foreach (var folder in driveItems.Where(item => item.Folder != null))
            {
                folders.Add(DriveItemToFolder(folder));
            }

            if (recursive)
            {
                // Only folders that report children are descended into. Each parallel branch gets
                // its own client and adds to the ConcurrentBag, which accepts concurrent adds but
                // keeps no order.
                Parallel.ForEach(driveItems.Where(item => item.Folder != null && item.Folder.ChildCount > 0), driveItem =>
                {
                    var subfolders = GetFoldersRecursively(GetSharepoint(), path, driveItem.Name);
                    CollectionTools<Folder>.AddRange(folders, subfolders);
                });
            }
            var returnFolders = folders.ToList();
            // The complete result, including the recursive levels, is stored, so a later call for
            // the same path and flag skips SharePoint.
            _folderCache.AddToCache(path, recursive, returnFolders);
            return returnFolders;
        }

        public List<Document> GetDocuments(string path, bool recursive = false)
        {
            path = Sharepoint.CleanPath(path);

            // A missing folder gives an empty list instead of an error, at the cost of one extra
            // existence check per call.
            if (!FolderExists(path)) { return new List<Document>(); }

            var sharepoint = GetSharepoint();
            var documents = new ConcurrentBag<Document>();
            var driveItems = sharepoint.GetDriveItems(_driveId, path);
            foreach (var file in driveItems.Where(item => item.File != null && !PathTools.IsTempOrSystemFile(item.Name)))
            {
                documents.Add(DriveItemToDocument(file));
            }

            if (recursive)
            {
                Parallel.ForEach(driveItems.Where(item => item.Folder != null && item.Folder.ChildCount > 0), driveItem =>
                {
                    var subDocuments = GetDocumentsRecursively(GetSharepoint(), path, driveItem.Name);
                    CollectionTools<Document>.AddRange(documents, subDocuments);
                });
            }

            return documents.ToList();
        }

        private IEnumerable<Document> GetDocumentsRecursively(Sharepoint sharepoint, string rootPath, string subfolder)
        {
            var path = CombinePath(rootPath, subfolder);
            path = Sharepoint.CleanPath(path);

            var driveItems = sharepoint.GetDriveItems(_driveId, path);
            foreach (var driveItem in driveItems)
            {
                if (driveItem.File != null && !PathTools.IsTempOrSystemFile(driveItem.Name))
                {
                    var file = DriveItemToDocument(driveItem);
                    // SubFolder is relative to the listed root: files found in root/A/B get A/B.
                    // Top-level files get no SubFolder from DriveItemToDocument.
                    file.SubFolder = subfolder;
                    yield return file;
                }
                if (driveItem.Folder != null && driveItem.Folder.ChildCount > 0)
                {
                    foreach (var nextLevelFile in GetDocumentsRecursively(sharepoint, rootPath, CombinePath(subfolder, driveItem.Name)))
                    {
                        yield return nextLevelFile;
                    }
                }
            }
            yield break;
        }

        private IEnumerable<Folder> GetFoldersRecursively(Sharepoint sharepoint, string rootPath, string subfolder)
        {
            var path = CombinePath(rootPath, subfolder);
            path = Sharepoint.CleanPath(path);

            var driveItems = sharepoint.GetDriveItems(_driveId, path);
            foreach (var driveItem in driveItems)
            {
                if (driveItem.Folder != null)
                {
                    var folder = DriveItemToFolder(driveItem);
                    // A folder found while listing root/A/B gets SubFolder A/B, which MaxDepth
                    // counts as depth 2.
                    folder.SubFolder = subfolder;
                    yield return folder;
                }
                if (driveItem.Folder != null && driveItem.Folder.ChildCount > 0)
                {
                    foreach (var nextLevelFolder in GetFoldersRecursively(sharepoint, rootPath, CombinePath(subfolder, driveItem.Name)))
                    {
                        yield return nextLevelFolder;
                    }
                }
            }
            yield break;
        }

        private Document DriveItemToDocument(DriveItem file)
        {
            // FullPath is the medium's prefix plus the item's parent path and name. A missing size
            // becomes 0, and missing timestamps become default(DateTime); present ones are
            // converted to local time.
            var sharepointPath = FileMedium.Sharepoint.Prefix + CombinePath(Sharepoint.ParentPathWithoutDriveRoot(file), file.Name);
            var document = new DocumentOnSharePoint
            {
                SharepointDriveItemId = file.Id,
                FullPath = sharepointPath,
                WebUrl = file.WebUrl,
                SizeInBytes = file.Size ?? 0,
                Name = file.Name,
                Created = file.CreatedDateTime?.LocalDateTime ?? default(DateTime),
                LastModified = file.LastModifiedDateTime?.LocalDateTime ?? default(DateTime)
            };
            return document;
        }

        private Folder DriveItemToFolder(DriveItem driveItem)
        {
            var sharepointPath = FileMedium.Sharepoint.Prefix + CombinePath(Sharepoint.ParentPathWithoutDriveRoot(driveItem), driveItem.Name);
            var folder = new FolderOnSharePoint
            {
                SharepointDriveItemId = driveItem.Id,
                FullPath = sharepointPath,
                WebUrl = driveItem.WebUrl,
                Name = driveItem.Name,
            };
            return folder;
        }

        public void OpenFolderInNativeUserInterface(string path)
        {
            path = Sharepoint.CleanPath(path);
            string driveUrl = Configuration.Instance.GetSettingAsString("Microsoft365DriveUrl");
            Process.Start(CombinePath(driveUrl, path));
        }

        public void OpenFileWithDefaultApplication(string path)
        {
            path = Sharepoint.CleanPath(path);

            // The extension, upper-cased and without its dot, picks an Office program. If one is
            // found and installed, the document opens in that desktop program; otherwise its drive
            // URL is handed to Process.Start.
            var officeProgram = OfficeProgram.GetOfficeProgramForDocumentType(PathTools.GetUpperCaseExtensionWithoutDot(path));
            if (officeProgram != null && officeProgram.IsInstalled)
            {
                OpenWithMicrosoftOfficeForWindows(officeProgram, path);
            }
            else
            {
                OpenWithInSharepointOnWeb(path);
            }
        }

        private void OpenWithInSharepointOnWeb(string path)
        {
            string driveUrl = Configuration.Instance.GetSettingAsString("Microsoft365DriveUrl");
            Process.Start(CombinePath(driveUrl, path));
        }

        private void OpenWithMicrosoftOfficeForWindows(OfficeProgram program, string path)
        {
            // see https://sharepoint.stackexchange.com/questions/200855/how-to-open-microsoft-office-documents-in-native-application-through-sharepoint-web
            string driveUrl = Configuration.Instance.GetSettingAsString("Microsoft365DriveUrl");
            var url = CombinePath(driveUrl, path);
            // The URL is quoted so that spaces in folder or file names stay within one argument.
            Process.Start(program.PathToExe, $"\"{url}\"");
        }

        public string CombinePath(params string[] paths)
        {
            // Parts are joined with slashes, and doubled slashes are then replaced in a single
            // pass, so ("a/", "b") gives a/b.
            return StringTools.JoinSkipEmpty("/", paths).Replace("//", "/");
        }
        public string CombinePath(IEnumerable<string> paths)
        {
            return paths.JoinSkipEmpty("/").Replace("//", "/");
        }

        private Sharepoint GetSharepoint()
        {
            // A new client is built on every call, so each parallel listing branch works on its
            // own client.
            return new Sharepoint(new Microsoft365.Microsoft365());
        }

        public bool IsFolderBiggerThan(string path, double maxSizeMB)
        {
            var allDocuments = GetDocuments(path, recursive: true);
            // Sizes are summed over the full recursive document listing, with 1 MB taken as
            // 1,048,576 bytes. Two files of 524,288 bytes total exactly 1.0, which is not bigger
            // than a limit of 1.
            var totalSizeMB = allDocuments.Sum(d => BytesToMegabytes(d.SizeInBytes));
            return totalSizeMB > maxSizeMB;
        }

        public bool IsMaxFolderDepth(string path, int maxDepthFolder)
        {
            var allFolders = GetFolders(path, recursive: true);
            // A folder is over the limit only when its depth strictly exceeds maxDepthFolder.
            bool maxFolderDepthReached = allFolders.Any(f => (MaxDepth(f) > maxDepthFolder));
            return maxFolderDepthReached;
        }
        internal static double BytesToMegabytes(long bytes) => bytes / 1024d / 1024d;
        /// <summary>
        /// Depth is the number of segments in SubFolder: null gives 0, A gives 1 and A/B gives 2.
        /// </summary>
        internal static int MaxDepth(Folder f) => (f.SubFolder == null) ? 0 : f.SubFolder.CountChar('/') + 1;

        public string NameOfNativeFileManager()
        {
            return "Microsoft SharePoint";
        }

        public bool FileExists(string path)
        {
            // Unlike the listing methods, the file methods pass the path to the Sharepoint helper
            // without cleaning it first.
            return GetSharepoint().DriveItemExists(_driveId, path);
        }

        public void DeleteFile(string path)
        {
            GetSharepoint().DeleteDriveItemByPath(_driveId, path);
        }

        public void CreateFile(string path, Stream stream)
        {
            GetSharepoint().CreateFile(_driveId, path, stream);
        }

        public Stream ReadFile(string path)
        {
            return GetSharepoint().GetFile(_driveId, path);
        }

        public void MoveFolder(string from, string to)
        {
            var sharepoint = GetSharepoint();
            to = Sharepoint.CleanPath(to);
            // The last segment of the cleaned target is the new folder name and the rest is its
            // parent, so Archive/Old/Projects splits into Projects and Archive/Old. The parent is
            // created first if it is missing, so the move has a destination.
            var folderName = to.FromLastDirectorySeperator();
            var path = to.RemoveEnd(folderName).Trim('/');
            if (!FolderExists(path))
            {
                CreateFolder(path);
            }
            sharepoint.MoveDriveItem(_driveId, from, to);
        }
    }
}
