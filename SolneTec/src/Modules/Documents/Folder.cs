/*
 * Folders from either medium are described as plain data, and folder listings are kept for a short
 * time. Folder carries the path parts, and each subclass fixes its Medium. FolderCache is a shared
 * instance whose entries are keyed by exact path string plus the recursive flag. Entries expire
 * five minutes after they are added. Every public call first purges expired entries.
 */
using Norlania.Library.DataTypes;
using System.Collections.Generic;
using System.Linq;

namespace SolneTec.Modules.Documents
{
    /// <summary>
    ///	Provides all needed fields to create or apply a folder in either the filesystem or Sharepoint.
    ///	This is a bit limited. Ex: no FileMasks or AltName.
    /// </summary>
    public abstract class Folder
    {
        public abstract FileMedium Medium { get; }
        public string FullPath;
        public string SubFolder;
        public string Name;
    }

    public class FolderOnDrive : Folder
    {
        public override FileMedium Medium
        {
            get { return FileMedium.LocalOrNetwork; }
        }
    }

    public class FolderOnSharePoint : Folder
    {
        public override FileMedium Medium
        {
            get { return FileMedium.Sharepoint; }
        }

        public string SharepointDriveItemId;
        public string WebUrl;
    }

    // Probably not thread-safe
    internal class FolderCache
    {
        private class CacheItem
        {
            public string Path;
            public bool Recursive;
            public System.DateTime TimeCached;
            public System.Collections.Generic.List<Folder> Folders;
        }

        public static FolderCache Instance = new FolderCache();

        private System.TimeSpan _cacheTime = System.TimeSpan.FromMinutes(5);

        private System.Collections.Generic.List<CacheItem> _cache = new System.Collections.Generic.List<CacheItem>();

        private FolderCache()
        { }

        /// <summary>
        /// An existing entry with the same key is not replaced. Lookups return the first match, so
        /// the older list wins while it is still fresh.
        /// </summary>
        public void AddToCache(string path, bool recursive, System.Collections.Generic.List<Folder> folders)
        {
            CleanExpiredItems();
            this._cache.Add(new CacheItem()
            {
                Path = path,
                Recursive = recursive,
                Folders = folders,
                TimeCached = System.DateTime.Now,
            });
        }

        public System.Collections.Generic.List<Folder> GetFromCache(string path, bool recursive)
        {
            CleanExpiredItems();
            // Returns null when no fresh entry exists. The stored List instance itself is
            // returned, so any change a caller makes alters the cached data.
            return this._cache.FirstOrDefault(c => c.Path == path && c.Recursive == recursive && c.TimeCached + this._cacheTime > System.DateTime.Now)?.Folders;
        }

        public bool InCache(string path, bool recursive)
        {
            CleanExpiredItems();
            return this._cache.Any(c => c.Path == path && c.Recursive == recursive && c.TimeCached + this._cacheTime > System.DateTime.Now);
        }

        private void CleanExpiredItems()
        {
            // The comparison is strict, so an entry exactly at its expiry instant is neither
            // purged here nor returned by the lookups.
            this._cache.RemoveAll(c => c.TimeCached + this._cacheTime < System.DateTime.Now);
        }
    }
}
