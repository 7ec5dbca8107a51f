/*
 * Implements the back end for local and UNC paths on top of System.IO. Every method that takes a
 * path, except CombinePath, first expands %VARIABLE% references with
 * Environment.ExpandEnvironmentVariables, so a stored path such as %USERPROFILE%\Documents
 * resolves on the current machine. It then makes one System.IO or PathTools call. Only the two
 * listing methods build Folder and Document objects.
 */
using Norlania.Library;
using Norlania.Library.DataTypes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SolneTec.BusinessLayer;

namespace SolneTec.Modules.Documents
{
    internal class FolderManagementOnDrive : IFolderManagement
    {
        public bool FolderExists(string path)
        {
            path = Environment.ExpandEnvironmentVariables(path);
            return Directory.Exists(path);
        }

        public bool CreateFolder(string path)
        {
            try
            {
                path = Environment.ExpandEnvironmentVariables(path);
                // CreateDirectory also creates missing parent folders and succeeds when the folder
                // already exists. Any failure, such as an invalid name or denied access, is logged
                // and reported as false rather than thrown.
                var dirInfo = Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception e)
            {
                LogLogic.LogError(LogLogic.Component.DocumentManagement, $"Kan map '{path}' niet maken." + Environment.NewLine + e.AllMessages(" "));
                return false;
            }
        }

        public List<Folder> GetFolders(string path, bool recursive = false)
        {
            path = Environment.ExpandEnvironmentVariables(path);

            var folders = new List<Folder>();

            SearchOption searchOption = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;

            // GetDirectories runs outside the try, so a missing or unreadable root throws to the
            // caller. Only per-entry failures inside the loop are swallowed, and they simply skip
            // that entry.
            var directories = Directory.GetDirectories(path, "*", searchOption);
            foreach (var dir in directories)
            {
                try
                {
                    // SubFolder is built from the full name by removing the base path and the
                    // folder's own name, then dropping any final backslash.
                    var directoryInfo = new DirectoryInfo(dir);
                    var folder = new FolderOnDrive
                    {
                        FullPath = directoryInfo.FullName,
                        SubFolder = directoryInfo.FullName.RemoveBasePath(path).RemoveEnd(directoryInfo.Name).RemoveFinalBackslash(),
                        Name = directoryInfo.Name
                    };

                    folders.Add(folder);
                }
                catch
                {
                    ;
                }
            }
            return folders;
        }

        public List<Document> GetDocuments(string path, bool recursive = false)
        {

            path = Environment.ExpandEnvironmentVariables(path);

            var documents = new List<Document>();
            if (String.IsNullOrEmpty(path))
            {
                return documents;
            }
            if (!FolderExists(path))
            {
                return documents;
            }

            // Temporary and system files are left out. SubFolder is the file's directory with the
            // base path removed.
            foreach (var fileInfo in PathTools.GetFilesFromDirectory(path))
            {
                if (!fileInfo.Name.IsTempOrSystemFile())
                {
                    var document = new DocumentOnDrive
                    {
                        FullPath = fileInfo.FullName,
                        SubFolder = fileInfo.DirectoryName.RemoveBasePath(path),
                        Name = fileInfo.Name,
                        SizeInBytes = fileInfo.Length,
                        Created = fileInfo.CreationTime,
                        LastModified = fileInfo.LastWriteTime
                    };

                    documents.Add(document);
                }
            }

            return documents;
        }

        public void OpenFolderInNativeUserInterface(string path)
        {
            path = Environment.ExpandEnvironmentVariables(path);

            // A trailing backslash is added to the path before it is handed to Process.Start.
            Process.Start(path.AddFinalBackslash());
        }

        public void OpenFileWithDefaultApplication(string path)
        {
            path = Environment.ExpandEnvironmentVariables(path);
            PathTools.OpenFileWithDefaultApplication(path);
        }

        public string CombinePath(params string[] paths)
        {
            if (paths == null) { return ""; }
            // Null and empty parts are dropped first, so ("C:\Data", "", "a.txt") gives
            // C:\Data\a.txt. As with any Path.Combine call, a rooted later part discards the parts
            // before it.
            return Path.Combine(paths.Where(p => !String.IsNullOrEmpty(p)).ToArray());
        }

        public bool IsFolderBiggerThan(string path, double maxSizeMB)
        {
            path = Environment.ExpandEnvironmentVariables(path);

            return path.IsFolderBiggerThan(maxSizeMB);
        }

        public bool IsMaxFolderDepth(string path, int maxDepthFolder)
        {
            path = Environment.ExpandEnvironmentVariables(path);

            return path.IsMaxFolderDepth(maxDepthFolder);
        }

        public string NameOfNativeFileManager()
        {
            return "Windows Verkenner";
        }

        public bool FileExists(string path)
        {
            path = Environment.ExpandEnvironmentVariables(path);
            return File.Exists(path);
        }

        public void DeleteFile(string path)
        {
            path = Environment.ExpandEnvironmentVariables(path);
            File.Delete(path);
        }

        public void CreateFile(string path, Stream stream)
        {
            path = Environment.ExpandEnvironmentVariables(path);

            // File.Create overwrites an existing file. The stream is rewound first so that one
            // already read to its end is still copied whole, which means it must be seekable. It
            // stays open for the caller to dispose.
            using (var fileStream = File.Create(path))
            {
                stream.Seek(0, SeekOrigin.Begin);
                stream.CopyTo(fileStream);
            }
        }

        public Stream ReadFile(string path)
        {
            path = Environment.ExpandEnvironmentVariables(path);
            // FileShare.ReadWrite lets the file be read while another process has it open for
            // writing. The caller must dispose the returned stream.
            return File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }
    }
}
