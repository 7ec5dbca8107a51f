/*
 * Routes file and folder operations to one of two storage back ends by inspecting each path: a
 * local or UNC drive, or a SharePoint drive addressed by the "sharepoint:" prefix. Most public
 * methods return a neutral value for an empty path, then call GetInstance(path), which builds a
 * fresh IFolderManagement for that single call and forwards to it. No state is kept here between
 * calls. The copy, move and free-name helpers are built on these forwarding methods, so a file can
 * be read from one medium and written to the other. Only MoveFolder refuses to cross media.
 */
using Norlania.Library;
using Norlania.Library.DataTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SolneTec.Modules.Documents
{
    public static class FolderManagement
    {
        /// <summary>
        /// The empty-path guards in these forwarding methods return false, nothing or an empty list
        /// without reaching any back end, and they catch null as well.
        /// </summary>
        public static bool FolderExists(string path)
        {
            if (String.IsNullOrEmpty(path)) { return false; }

            var folderManager = GetInstance(path);
            return folderManager.FolderExists(path);
        }

        public static bool CreateFolder(string path)
        {
            if (String.IsNullOrEmpty(path)) { return false; }

            var folderManager = GetInstance(path);
            return folderManager.CreateFolder(path);
        }

        public static bool FileExists(string path)
        {
            if (String.IsNullOrEmpty(path)) { return false; }

            var folderManager = GetInstance(path);
            return folderManager.FileExists(path);
        }

        public static void DeleteFile(string path)
        {
            if (String.IsNullOrEmpty(path)) { return; }

            var folderManager = GetInstance(path);
            folderManager.DeleteFile(path);
        }

        public static void CreateFile(string path, Stream stream)
        {
            if (String.IsNullOrEmpty(path)) { return; }

            var folderManager = GetInstance(path);
            folderManager.CreateFile(path, stream);
        }

        /// <summary>
        /// There is no empty-path guard here, so an empty or null path falls through GetInstance to
        /// the drive implementation. The caller owns the returned stream and must dispose it.
        /// </summary>
        public static Stream ReadFile(string path)
        {
            var folderManager = GetInstance(path);
            return folderManager.ReadFile(path);
        }

        /// <summary>
        /// Converts a file (in path) to a Base64 string.
        /// </summary>
        /// <param name="path">A file that can be read by FolderManagement.ReadFile(path).</param>
        /// <returns></returns>
        public static String FileToBase64String(String path)
        {
            // A null, empty or whitespace-only path gives an empty string. The whole file is
            // buffered in memory before encoding, and the result is about four thirds of the file
            // size: a 3-byte file gives 4 characters.
            if (String.IsNullOrWhiteSpace(path)) { return ""; }

            byte[] byteArray;
            using (var input = FolderManagement.ReadFile(path))
            {
                using (var ms = new MemoryStream())
                {
                    input.CopyTo(ms);
                    byteArray = ms.ToArray();
                }
            }

            // Convert byte[] to Base64 String
            return Convert.ToBase64String(byteArray);
        }

        public static void CopyFile(string from, string to)
        {
            // The destination is checked on its own medium before anything is copied, so an
            // existing target is never overwritten.
            if (FileExists(to)) { throw new IxmemexException($"Kan bestand '{from}' niet kopiëren naar '{to}' want bestand '{to}' bestaat al."); }

            // File.Copy is used only when both paths are local or UNC. Every other combination
            // streams the data, and ReadFile and CreateFile each pick their own back end, so a
            // drive file can be copied to a sharepoint: path.
            if (IsOnLocalOrSharedDrive(from) && IsOnLocalOrSharedDrive(to))
            {
                File.Copy(from, to);
            }
            else // someof the files are not on the same medium: read and create
            {
                using (var input = ReadFile(from))
                {
                    CreateFile(to, input);
                }
            }
        }

        public static List<Folder> GetFolders(string path, bool recursive = false)
        {
            if (String.IsNullOrEmpty(path)) { return new List<Folder>(); }

            var folderManager = GetInstance(path);
            return folderManager.GetFolders(path, recursive);
        }

        public static List<Document> GetDocuments(string path, bool recursive = false)
        {
            if (String.IsNullOrEmpty(path)) { return new List<Document>(); }

            var folderManager = GetInstance(path);
            return folderManager.GetDocuments(path, recursive);
        }

        public static void OpenFolderInNativeUserInterface(string path)
        {
            if (String.IsNullOrEmpty(path)) { return; }

            var folderManager = GetInstance(path);
            folderManager.OpenFolderInNativeUserInterface(path);
        }

        public static void OpenFileWithDefaultApplication(string path)
        {
            if (String.IsNullOrEmpty(path)) { return; }

            var folderManager = GetInstance(path);
            folderManager.OpenFileWithDefaultApplication(path);
        }

        public static bool PathIsNullOrEmpty(string path)
        {
            if (String.IsNullOrEmpty(path)) { return true; }

            // The bare prefix "sharepoint:" with nothing after it names no folder, so it counts as
            // empty too.
            if (IsOnSharepoint(path) && path == "sharepoint:") { return true; }

            return false;
        }

        public static string CombinePaths(params string[] paths)
        {
            // The first part decides the back end, so paths[0] must carry the medium, such as a
            // drive root or the sharepoint: prefix. A null or empty array gives an empty string.
            if ((paths == null) || (paths.Length == 0)) { return ""; }

            var folderManager = GetInstance(paths[0]);
            return folderManager.CombinePath(paths);
        }
        /// <summary>
        /// This overload is for when the medium is known up front. A medium other than
        /// LocalOrNetwork or Sharepoint makes GetInstance throw ArgumentException.
        /// </summary>
        public static string CombinePaths(FileMedium medium, params string[] paths)
        {
            if ((paths == null) || (paths.Length == 0)) { return ""; }

            var folderManager = GetInstance(medium);
            return folderManager.CombinePath(paths);
        }

        public static void CopyFilesToFolder(IEnumerable<string> files, string destinationFolder)
        {
            // Each file keeps its own name inside the destination folder. Copies run one by one,
            // and the first failure, such as an existing target, stops the loop and leaves the
            // earlier copies in place.
            foreach (var file in files)
            {
                var documentToPath = FolderManagement.CombinePaths(destinationFolder, PathTools.GetFileName(file));
                FolderManagement.CopyFile(file, documentToPath);
            }
        }

        public static void MoveFilesToFolder(IEnumerable<string> files, string destinationFolder)
        {
            foreach (var file in files)
            {
                var documentToPath = FolderManagement.CombinePaths(destinationFolder, PathTools.GetFileName(file));
                var allOK = false;
                try
                {
                    // The source is deleted only after its copy has succeeded. A failing copy
                    // rethrows, which leaves that source untouched, while files handled earlier
                    // are already gone from their origin.
                    FolderManagement.CopyFile(file, documentToPath);
                    allOK = true;
                }
                catch
                {
                    throw;
                }

                if (allOK)
                {
                    FolderManagement.DeleteFile(file);
                }
            }
        }





        // OTHER METHODS: ========================================================================

        public static void MoveFolder(string from, string to)
        {
            // Only same-medium moves are handled: two local or UNC paths go to PathTools.MoveTo,
            // and two SharePoint paths go to the SharePoint implementation.
            if (IsOnLocalOrSharedDrive(from) && IsOnLocalOrSharedDrive(to))
            {
                PathTools.MoveTo(from, to);
                return;
            }

            if (IsOnSharepoint(from) && IsOnSharepoint(to))
            {
                new FolderManagementOnSharepoint().MoveFolder(from, to);
                return;
            }

            // This is reached for any mixed pair, and also for a path that is neither local, UNC
            // nor sharepoint:. GetInstance, by contrast, falls back to the drive for such paths.
            throw new NotSupportedException("Moving folders from SharePoint to local drive or the other way around is not supported yet.");
        }

        public static bool IsFolderBiggerThan(string path, double maxSizeMB)
        {
            return GetInstance(path).IsFolderBiggerThan(path, maxSizeMB);
        }

        public static bool IsMaxFolderDepth(string path, int maxDepthFolder)
        {
            return GetInstance(path).IsMaxFolderDepth(path, maxDepthFolder);
        }

        public static string NameOfNativeFileManager(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return "Windows Verkenner";
            }
            return GetInstance(path).NameOfNativeFileManager();
        }

        private static IFolderManagement GetInstance(FileMedium medium)
        {
            if (medium == FileMedium.LocalOrNetwork) { return new FolderManagementOnDrive(); }
            if (medium == FileMedium.Sharepoint) { return new FolderManagementOnSharepoint(); }
            throw new ArgumentException($"{nameof(FolderManagement)}.{nameof(GetInstance)}: Invalid file medium ({medium}).");
        }

        /// <summary>
        /// Looks at the path and guess the file converter / file manager to use with this path.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static IFolderManagement GetInstance(string path)
        {
            // Local or UNC is tested first, so a path that passes both tests goes to the drive.
            // Anything neither test accepts, including null or empty, also ends on the drive
            // implementation.
            if (IsOnLocalOrSharedDrive(path))
            {
                return new FolderManagementOnDrive();
            }
            if (IsOnSharepoint(path))
            {
                return new FolderManagementOnSharepoint();
            }

            return new FolderManagementOnDrive();
        }

        /// <summary>
        /// It's not (yet) implemented to know if a network path is "sharepoint" or some other networkdrive....
        /// </summary>
        public static bool IsOnLocalOrSharedDrive(string path)
        {
            if (String.IsNullOrWhiteSpace(path)) { return false; }
            return path.IsLocalPath() || path.IsUncPath();
        }
        public static bool IsOnSharepoint(string path)
        {
            if (String.IsNullOrWhiteSpace(path)) { return false; }
            // The prefix check is case-sensitive, so "SharePoint:..." is not recognised.
            return path.StartsWith("sharepoint:");
        }

        /// <summary> 
        /// Takes a path, returns a new path to a file that doesn't exist yet. 
        /// Format of the path with file-extension = {basedir}/{FileNameWithoutExtension}{Ext}
        /// Format of new path = {basedir}/{FileNameWithoutExtension}-01{Ext}
        /// Format of new path = {basedir}/{FileNameWithoutExtension}-02{Ext}
        /// </summary> 
        public static string GetFreeFileName(string path)
        {
            string GetFileNameWithoutExtension(string p)
            {
                return p.FromLastDirectorySeperator().TillLastDot();
            }
            string GetExtension(string f)
            {
                // The file name starts after the last backslash, slash or colon, and a dot before
                // that point belongs to a folder. So C:\my.dir\file gives an empty extension,
                // while C:\docs\report.pdf gives ".pdf".
                var startFilename = f.LastIndexOfAny(new char[] { '\\', '/', ':' }) + 1;
                var lastDot = f.LastIndexOf('.');
                if (lastDot < startFilename) { return ""; }
                return f.Substring(lastDot);
            }

            // A path that is still free is returned unchanged, so numbering starts only on a
            // clash.
            if (!FileExists(path)) { return path; }

            var fileNameWithoutExtension = GetFileNameWithoutExtension(path);
            var ext = GetExtension(path);
            var withoutFileName = path.RemoveEnd(fileNameWithoutExtension + ext);
            fileNameWithoutExtension += "-";
            // The counter is formatted with two digits. If C:\docs\report.pdf exists, the first
            // candidate is C:\docs\report-01.pdf, then report-02.pdf, and from 100 on the number
            // grows to three digits. Each candidate is checked with FileExists on the medium of
            // its directory.
            var i = 0;
            do
            {
                i++;
                path = FolderManagement.CombinePaths(withoutFileName, fileNameWithoutExtension + i.ToString("00") + ext);
            } while (FileExists(path));
            return path;

        }
    }
}
