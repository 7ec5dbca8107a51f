using System.Collections.Generic;
using System.IO;

namespace SolneTec.Modules.Documents
{
	/// <summary>
	/// Declared without an access modifier, so only this assembly can use it.
	/// </summary>
	interface IFolderManagement
	{
		/// <summary>
		/// Check if folder exists
		/// </summary>
		/// <param name="path">Path to folder</param>
		/// <returns>True if folder exists</returns>
		bool FolderExists(string path);

		/// <summary>
		/// Create folder
		/// </summary>
		/// <param name="path">Path to folder</param>
		/// <returns>True if folder has been created successfully</returns>
		bool CreateFolder(string path);

		/// <summary>
		/// Check if file exists
		/// </summary>
		/// <param name="path">Path to file</param>
		/// <returns>True if file exists</returns>
		bool FileExists(string path);

		/// <summary>
		/// Removes a file.
		/// </summary>
		/// <param name="path">Path to file</param>
		void DeleteFile(string path);

		/// <summary>
		/// Create a file from a stream
		/// </summary>
		/// <param name="path">Full path to file</param>
		/// <param name="stream">Stream to save as file</param>
		void CreateFile(string path, Stream stream);

		/// <summary>
		/// Open a file and return a stream to the file
		/// </summary>
		/// <param name="path">Path to file to read</param>
		/// <returns>Stream of file</returns>
		Stream ReadFile(string path);

		/// <summary>
		/// Get a collection of folders in a certain folder
		/// </summary>
		/// <param name="path">Path to folder</param>
		/// <param name="recursive">Use subfolders?</param>
		/// <returns>List with folders</returns>
		List<Folder> GetFolders(string path, bool recursive = false);

		/// <summary>
		/// Get a collection of documents in a certain folder
		/// </summary>
		/// <param name="path">Path to folder</param>
		/// <param name="recursive">Use subfolders?</param>
		/// <returns>List with documents</returns>
		List<Document> GetDocuments(string path, bool recursive = false);

		void OpenFolderInNativeUserInterface(string path);

		/// <summary>
		/// The path is given to the system, which chooses the application through its file
		/// association.
		/// </summary>
		void OpenFileWithDefaultApplication(string path);

		/// <summary>
		/// Display name for the native file manager that OpenFolderInNativeUserInterface opens.
		/// </summary>
		string NameOfNativeFileManager();

		/// <summary>
		/// Paths are joined through the implementation, so the separator stays its choice. The
		/// params array accepts any number of parts, even zero.
		/// </summary>
		string CombinePath(params string[] paths);

		/// <summary>
		/// Check if folder is bigger than a certain size
		/// </summary>
		/// <param name="path">Path to folder</param>
		/// <param name="maxSizeMB">Max size in MB, can be a decimal value</param>
		/// <returns>True if folder is bigger</returns>
		bool IsFolderBiggerThan(string path, double maxSizeMB);

		/// <summary>
		/// Check if a folder exceeds a maximum depth of folders
		/// </summary>
		/// <param name="folderPath">Path to folder</param>
		/// <param name="maxDepthFolder">Max depth in folders</param>
		/// <returns>Returns true if max depth of folders has been reached</returns>
		bool IsMaxFolderDepth(string folderPath, int maxDepthFolder);
	}
}
