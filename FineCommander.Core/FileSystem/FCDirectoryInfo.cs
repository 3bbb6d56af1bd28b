/*
 * Wraps one DirectoryInfoEx as a file-system entry, forwarding names, times and attributes to it
 * and lazily creating wrappers for its parent and root on first use. It also keeps in-memory Files
 * and Directories lists, created empty on demand and updated by UpdateFile and UpdateDirectory,
 * which take a shared lock and apply one change type each. RegisterWatcher starts
 * FileSystemWatcher instances on this directory with caller-supplied handlers, and
 * UnregisterWatcher or Destroy stops them all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Exceptions = FineCommander.Core.Exceptions;

namespace FineCommander.Core.FileSystem
{
    public class FCDirectoryInfo : IFileSystemInfo, IFCDirectoryInfo, IDirectoryInfo, IFCNormalType
    {
        /// <summary>
        /// Guards the files and directories lists in UpdateFile, UpdateDirectory and
        /// GetFilesLength; the Files and Directories getters do not take this lock.
        /// </summary>
        private readonly object sync = new object();
        protected Collections.FCFileList files = null;
        protected Collections.FCDirectoryList directories = null;
        /// <summary>
        /// Each RegisterWatcher call adds one watcher here; IsWatch reports whether any are held.
        /// </summary>
        protected List<System.IO.FileSystemWatcher> watchers = new List<FileSystemWatcher>();

        protected DirectoryInfoEx directoryInfo;

        protected FCDirectoryInfo parent;
        protected FCDirectoryInfo root;

        public FCDirectoryInfo(DirectoryInfoEx directoryInfo)
        {
            this.directoryInfo = directoryInfo;
        }

        #region DirectoryInfo

        public IDirectoryInfo DirectoryInfo
        {
            get
            {
                return directoryInfo;
            }
        }

        public string FullName
        {
            get
            {
                return directoryInfo.FullName;
            }
        }

        public string Extension
        {
            get
            {
                return directoryInfo.Extension;
            }
        }

        public DateTime CreationTime
        {
            get
            {
                return directoryInfo.CreationTime;
            }

            set
            {
                directoryInfo.CreationTime = value;
            }
        }

        public DateTime CreationTimeUtc
        {
            get
            {
                return directoryInfo.CreationTimeUtc;
            }

            set
            {
                directoryInfo.CreationTimeUtc = value;
            }
        }

        public DateTime LastAccessTime
        {
            get
            {
                return directoryInfo.LastAccessTime;
            }

            set
            {
                directoryInfo.LastAccessTime = value;
            }
        }

        public DateTime LastAccessTimeUtc
        {
            get
            {
                return directoryInfo.LastAccessTimeUtc;
            }

            set
            {
                directoryInfo.LastAccessTimeUtc = value;
            }
        }

        public DateTime LastWriteTime
        {
            get
            {
                return directoryInfo.LastWriteTime;
            }

            set
            {
                directoryInfo.LastWriteTime = value;
            }
        }

        public DateTime LastWriteTimeUtc
        {
            get
            {
                return directoryInfo.LastWriteTimeUtc;
            }

            set
            {
                directoryInfo.LastWriteTimeUtc = value;
            }
        }

        public FileAttributes Attributes
        {
            get
            {
                return directoryInfo.Attributes;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool IsHiddenOrSystem
        {
            get
            {
                // Either flag is enough: attributes Directory|Hidden give true, while attributes
                // Directory|ReadOnly give false.
                if (((directoryInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden) &&
                    ((directoryInfo.Attributes & FileAttributes.System) != FileAttributes.System))
                {
                    return false;
                }

                return true;
            }
        }

        public string Name
        {
            get
            {
                return directoryInfo.Name;
            }
        }

        public IFCDirectoryInfo Parent
        {
            get
            {
                // Cached after the first successful lookup. For a directory with no parent, such
                // as a drive root, the field stays null and the check runs again on each access.
                if (parent == null && directoryInfo.Parent != null)
                {
                    parent = new FCDirectoryInfo(new DirectoryInfoEx(directoryInfo.Parent));
                }

                return parent;
            }
        }

        public bool Exists
        {
            get
            {
                return directoryInfo.Exists;
            }
        }

        public IFCDirectoryInfo Root
        {
            get
            {
                // Built on first access and reused on later ones.
                if (root == null)
                {
                    root = new FCDirectoryInfo(new DirectoryInfoEx(directoryInfo.Root));
                }

                return root;
            }
        }

        /// <summary>
        /// A real item has no planned operation.
        /// </summary>
        public VirtualOperations.IVirtualOperation Operation
        {
            get
            {
                return null;
            }
        }

        public Collections.FCFileList Files
        {
            get
            {
                // Created empty on first access; nothing in this class reads the directory to fill
                // it, so entries come from UpdateFile or from callers adding to the list.
                if (files == null)
                {
                    files = new Collections.FCFileList();
                }

                return files;
            }
        }

        public Collections.FCDirectoryList Directories
        {
            get
            {
                if (directories == null)
                {
                    directories = new Collections.FCDirectoryList();
                }

                return directories;
            }
        }

        public void Refresh()
        {
            try
            {
                // Only IOException is wrapped in CoreException; other exceptions from the
                // underlying refresh pass through unchanged.
                directoryInfo.Refresh();
            }
            catch (IOException e)
            {
                throw new Exceptions.CoreException(e);
            }
        }

        public long GetFilesLength()
        {
            // A list that was never created means no files are known, so the total is 0 and the
            // lock is not taken.
            if (files == null)
            {
                return 0;
            }

            long size = 0;
            lock (sync)
            {
                // Cast throws InvalidCastException if any entry is not an FCFileInfo. Example:
                // entries of 100 and 250 bytes give 350.
                foreach (var p in files.Cast<FCFileInfo>())
                {
                    size += p.Length;
                }
            }

            return size;
        }

        public void UpdateFile(string fullPath, WatcherChangeTypes type)
        {
            if (fullPath == null)
            {
                throw new ArgumentNullException("fullPath");
            }

            lock (sync)
            {
                // Goes through the Files getter, so the list is created if needed; SingleOrDefault
                // throws if two entries share this path.
                var fcFileInfo = Files.SingleOrDefault(p => p.FullName == fullPath);

                switch (type)
                {
                    // Adds only when no entry has this path, so a repeated Created event does not
                    // create a duplicate.
                    case WatcherChangeTypes.Created:
                        if (fcFileInfo == null)
                        {
                            Files.Add(new FCFileInfo(new FileInfo(fullPath)));
                        }
                        break;
                    case WatcherChangeTypes.Deleted:
                        if (fcFileInfo != null)
                        {
                            Files.Remove(fcFileInfo);
                        }
                        break;
                    // Refreshes the cached state of the existing entry; a Changed event for an
                    // unknown path is ignored.
                    case WatcherChangeTypes.Changed:
                        if (fcFileInfo != null)
                        {
                            fcFileInfo.Refresh();
                        }
                        break;
                    case WatcherChangeTypes.All:
                        throw new NotImplementedException();
                    // Renamed, and any combination of flags other than All, lands here and throws
                    // ArgumentOutOfRangeException, so a caller must not pass rename events here
                    // directly.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public void UpdateDirectory(string fullPath, WatcherChangeTypes type)
        {
            if (fullPath == null)
            {
                throw new ArgumentNullException("fullPath");
            }

            lock (sync)
            {
                // Matching works as in UpdateFile: exact full-path comparison, duplicates throw,
                // and the list is created on demand.
                var directory = Directories.SingleOrDefault(p => p.FullName == fullPath);

                switch (type)
                {
                    case WatcherChangeTypes.Created:
                        if (directory == null)
                        {
                            // The new entry wraps a fresh DirectoryInfoEx for the path; its own
                            // Files and Directories start empty.
                            Directories.Add(new FCDirectoryInfo(new DirectoryInfoEx(fullPath)));
                        }
                        break;
                    case WatcherChangeTypes.Deleted:
                        if (directory != null)
                        {
                            Directories.Remove(directory);
                        }
                        break;
                    case WatcherChangeTypes.Changed:
                        if (directory != null)
                        {
                            directory.Refresh();
                        }
                        break;
                    case WatcherChangeTypes.All:
                        throw new NotImplementedException();
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public void RegisterWatcher(FileSystemEventHandler created, FileSystemEventHandler changed, FileSystemEventHandler deleted, RenamedEventHandler renamed, NotifyFilters notifyFilter, bool includeSubdirectories)
        {
            // All settings are applied before EnableRaisingEvents is set, so no event arrives
            // before the handlers are attached. The Path setter throws ArgumentException if the
            // directory does not exist.
            var watcher = new FileSystemWatcher
                {
                    NotifyFilter = notifyFilter,
                    IncludeSubdirectories = includeSubdirectories,
                    Path = FullName
                };
            watcher.Created += created;
            watcher.Changed += changed;
            watcher.Deleted += deleted;
            watcher.Renamed += renamed;
            watcher.EnableRaisingEvents = true;

            // Calling again adds a second watcher on the same path, and each change is then
            // reported once per watcher.
            watchers.Add(watcher);
        }

        public void UnregisterWatcher()
        {
            if (watchers == null)
            {
                throw new ArgumentNullException();
            }
            // Disabling stops further events; the list is then cleared, so IsWatch returns false
            // afterward.
            foreach (var watcher in watchers)
            {
                watcher.EnableRaisingEvents = false;
            }
            watchers.Clear();
        }

        public bool IsWatch()
        {
            return watchers != null && watchers.Count > 0;
        }

        public void Destroy()
        {
            // With no watchers held this does nothing, so Destroy may be called more than once.
            if (IsWatch())
            {
                UnregisterWatcher();
            }
        }

        public static string GetParent(string path)
        {
            // Example: C:\a\b gives C:\a, and a drive root gives null because it has no parent. A
            // null or empty path makes the DirectoryInfo constructor throw.
            var dirInfo = new DirectoryInfo(path);
            if (dirInfo == null)
            {
                throw new ArgumentException("path");
            }

            return dirInfo.Parent == null ? null : dirInfo.Parent.FullName;
        }

        public FileSystemInfo[] GetFileSystemInfos(string mask)
        {
            // The mask is passed through unchanged, and the result holds plain FileSystemInfo
            // objects, not wrappers of this class.
            return directoryInfo.GetFileSystemInfos(mask);
        }

        public void Clear()
        {
        }

        #endregion
    }
}
