using System;
using Norlania.Library;
using Norlania.Library.DataTypes;

namespace SolneTec.Modules.Documents
{
    /// <summary>
    ///	A file in either the filesystem or Sharepoint, as listed by IFolderManagement.GetDocuments.
    /// </summary>
    public abstract class Document
    {
        public abstract FileMedium Medium { get; }
        public string FullPath;
        public string SubFolder;
        public string Name;
        public long SizeInBytes;
        public DateTime Created;
        public DateTime LastModified;

        /// <summary>
        /// The extension in upper case without the dot, e.g. "PDF".
        /// </summary>
        public string Type
        {
            get { return PathTools.GetUpperCaseExtensionWithoutDot(Name); }
        }
    }

    public class DocumentOnDrive : Document
    {
        public override FileMedium Medium
        {
            get { return FileMedium.LocalOrNetwork; }
        }
    }

    public class DocumentOnSharePoint : Document
    {
        public override FileMedium Medium
        {
            get { return FileMedium.Sharepoint; }
        }

        public string SharepointDriveItemId;
        public string WebUrl;
    }
}
