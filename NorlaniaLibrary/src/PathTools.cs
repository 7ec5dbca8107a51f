using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Norlania.Library
{
    /// <summary>
    /// File and path helpers.
    /// </summary>
    public static class PathTools
    {
        /// <summary>
        /// Environment variables that FillEnvironmentVariablesIn puts back into a path, the most
        /// specific first.
        /// </summary>
        private static readonly string[] _pathVariables = { "LOCALAPPDATA", "APPDATA", "USERPROFILE" };

        /// <summary>
        /// A print job name is shown in the printer queue and may be used as a file name by PDF
        /// printers, so characters that are invalid in a file name become '_'.
        /// </summary>
        public static string SanitizePrintJobName(string jobName)
        {
            return ReplaceInvalidFileNameChars(jobName).Trim();
        }

        /// <summary>
        /// Characters that may not stand in a file name become '_'.
        /// </summary>
        public static string ReplaceInvalidFileNameChars(string fileName)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            return new string(fileName.Select(c => invalid.Contains(c) || char.IsControl(c) ? '_' : c).ToArray());
        }

        /// <summary>
        /// Characters that may not stand in a path become '_'; separators, a drive colon and the
        /// colon of a file medium's prefix ("sharepoint:") stay.
        /// </summary>
        public static string ReplaceInvalidPathNameChars(string path)
        {
            char[] invalid = Path.GetInvalidPathChars().Concat(new[] { '*', '?', '"', '<', '>', '|' }).ToArray();
            int prefixColon = DataTypes.FileMedium.FromLocationString(path).Prefix.Length - 1;
            return new string(path.Select((c, i) => invalid.Contains(c) || char.IsControl(c) || (c == ':' && i != 1 && i != prefixColon) ? '_' : c).ToArray());
        }

        /// <summary>
        /// The reverse of Environment.ExpandEnvironmentVariables for the user's folders: a path in
        /// the user's profile is written with %USERPROFILE% (or %APPDATA%, %LOCALAPPDATA%), so the
        /// stored path works for every user.
        /// </summary>
        public static string FillEnvironmentVariablesIn(string path)
        {
            if (string.IsNullOrEmpty(path)) { return path; }
            foreach (string variable in _pathVariables)
            {
                string value = Environment.GetEnvironmentVariable(variable);
                if (!string.IsNullOrEmpty(value) && path.StartsWith(value, StringComparison.OrdinalIgnoreCase) &&
                    (path.Length == value.Length || path[value.Length] == '\\' || path[value.Length] == '/'))
                {
                    return "%" + variable + "%" + path.Substring(value.Length);
                }
            }
            return path;
        }

        public static string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        public static byte[] GetFileBytes(string path)
        {
            return File.ReadAllBytes(path);
        }

        public static string GetParent(string path)
        {
            return Path.GetDirectoryName(path.RemoveFinalBackslash());
        }

        /// <summary>
        /// "PDF" for "brief.pdf".
        /// </summary>
        public static string GetUpperCaseExtensionWithoutDot(string path)
        {
            return Path.GetExtension(path).TrimStart('.').ToUpperInvariant();
        }

        public static FileInfo[] GetFilesFromDirectory(string path)
        {
            return new DirectoryInfo(path).GetFiles();
        }

        /// <summary>
        /// A new empty file in the temp folder with the given extension (".pdf").
        /// </summary>
        public static string CreateTempFile(string extension)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            File.WriteAllBytes(path, new byte[0]);
            return path;
        }

        /// <summary>
        /// Deletes the file if it exists; false when it could not be deleted.
        /// </summary>
        public static bool DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Moves a file or a folder; a missing parent folder of the target is made first (a case
        /// folder moves into "archive\[JJJJ]\...").
        /// </summary>
        public static void MoveTo(string from, string to)
        {
            string parent = Path.GetDirectoryName(to);
            if (!string.IsNullOrEmpty(parent))
            {
                Directory.CreateDirectory(parent);
            }
            if (Directory.Exists(from))
            {
                Directory.Move(from, to);
            }
            else
            {
                File.Move(from, to);
            }
        }

        public static bool PathsAreEqual(string path1, string path2)
        {
            if (path1 == null || path2 == null) { return path1 == path2; }
            return string.Equals(
                Path.GetFullPath(path1).RemoveFinalBackslash(),
                Path.GetFullPath(path2).RemoveFinalBackslash(),
                StringComparison.OrdinalIgnoreCase);
        }

        public static void OpenFileWithDefaultApplication(string path)
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }

        public static void OpenFileAfterAskingUser(string path)
        {
            if (MessageBox.Show("Wilt u het bestand " + Path.GetFileName(path) + " openen?", "Bestand openen",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                OpenFileWithDefaultApplication(path);
            }
        }

        /// <summary>
        /// Office lock files ("~$brief.docx"), hidden files (".name") and Windows' Thumbs.db and
        /// desktop.ini.
        /// </summary>
        public static bool IsTempOrSystemFile(this string fileName)
        {
            string name = Path.GetFileName(fileName);
            return name.StartsWith("~$") || name.StartsWith(".") ||
                   name.Equals("Thumbs.db", StringComparison.OrdinalIgnoreCase) ||
                   name.Equals("desktop.ini", StringComparison.OrdinalIgnoreCase) ||
                   name.EndsWith(".tmp", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// "C:\dossiers\2024\a" without base path "C:\dossiers" gives "2024\a".
        /// </summary>
        public static string RemoveBasePath(this string path, string basePath)
        {
            if (string.IsNullOrEmpty(basePath) || !path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }
            return path.Substring(basePath.Length).TrimStart('\\', '/');
        }

        public static string RemoveFinalBackslash(this string path)
        {
            return path.Length > 1 ? path.TrimEnd('\\', '/') : path;
        }

        public static string AddFinalBackslash(this string path)
        {
            return path.EndsWith("\\") || path.EndsWith("/") ? path : path + "\\";
        }

        /// <summary>
        /// A path on a drive letter, such as "C:\dossiers", or a rooted path such as "/srv/dossiers".
        /// </summary>
        public static bool IsLocalPath(this string path)
        {
            return path != null && ((path.Length >= 2 && char.IsLetter(path[0]) && path[1] == ':') || path.StartsWith("/"));
        }

        /// <summary>
        /// True when the files in the folder and its subfolders together take more than
        /// maxSizeMB megabytes.
        /// </summary>
        public static bool IsFolderBiggerThan(this string path, double maxSizeMB)
        {
            long bytes = new DirectoryInfo(path).EnumerateFiles("*", SearchOption.AllDirectories).Sum(file => file.Length);
            return bytes > maxSizeMB * 1024 * 1024;
        }

        /// <summary>
        /// True when a subfolder lies more than maxDepth levels below path (a direct subfolder is
        /// level 1).
        /// </summary>
        public static bool IsMaxFolderDepth(this string path, int maxDepth)
        {
            string root = Path.GetFullPath(path).RemoveFinalBackslash();
            return Directory.EnumerateDirectories(root, "*", SearchOption.AllDirectories)
                .Any(folder => folder.Substring(root.Length).Count(c => c == Path.DirectorySeparatorChar) > maxDepth);
        }

        /// <summary>
        /// A network path such as "\\server\share".
        /// </summary>
        public static bool IsUncPath(this string path)
        {
            return path != null && path.StartsWith(@"\\");
        }
    }
}
