/*
 * Wraps one FileInfo as a file-system entry. Every property reads or writes the wrapped FileInfo,
 * so values follow its caching and change only after Refresh. The containing directory is wrapped
 * in an FCDirectoryInfo on first request and reused, and symlink data is a plain settable string
 * that is not read from disk.
 */
using System;
using System.IO;

namespace FineCommander.Core.FileSystem
{
    public class FCFileInfo : IFileSystemInfo, IFCFileInfo, IFileInfo, IFCNormalType
    {
        /// <summary>
        /// Filled lazily by Directory and null until that property is first read.
        /// </summary>
        protected FCDirectoryInfo fcDirectoryInfo;
        protected FileInfo fileInfo;

        public FCFileInfo (FileInfo fileInfo)
        {
            this.fileInfo = fileInfo;
        }

        #region FileInfo

        public string FullName
        {
            get
            {
                return fileInfo.FullName;
            }
        }

        public string Extension
        {
            get
            {
                return fileInfo.Extension;
            }
        }

        public DateTime CreationTime
        {
            get
            {
                return fileInfo.CreationTime;
            }

            set
            {
                fileInfo.CreationTime = value;
            }
        }

        public DateTime CreationTimeUtc
        {
            get
            {
                return fileInfo.CreationTimeUtc;
            }

            set
            {
                fileInfo.CreationTimeUtc = value;
            }
        }

        public DateTime LastAccessTime
        {
            get
            {
                return fileInfo.LastAccessTime;
            }

            set
            {
                fileInfo.LastAccessTime = value;
            }
        }

        public DateTime LastAccessTimeUtc
        {
            get
            {
                return fileInfo.LastAccessTimeUtc;
            }

            set
            {
                fileInfo.LastAccessTimeUtc = value;
            }
        }

        public DateTime LastWriteTime
        {
            get
            {
                return fileInfo.LastWriteTime;
            }

            set
            {
                fileInfo.LastWriteTime = value;
            }
        }

        public DateTime LastWriteTimeUtc
        {
            get
            {
                return fileInfo.LastWriteTimeUtc;
            }

            set
            {
                fileInfo.LastWriteTimeUtc = value;
            }
        }

        public FileAttributes Attributes
        {
            get
            {
                return fileInfo.Attributes;
            }
            set
            {
                // Writes the attributes to the file on disk immediately, not only to this object.
                fileInfo.Attributes = value;
            }
        }

        /// <summary>
        /// True when the file is Hidden or System; a file that is only read-only reports false.
        /// </summary>
        public bool IsHiddenOrSystem
        {
            get
            {
                if (((fileInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden) &&
                    ((fileInfo.Attributes & FileAttributes.System) != FileAttributes.System))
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
                return fileInfo.Name;
            }
        }

        public string NameWithoutExtension
        {
            get
            {
                // Only the last extension is removed: report.tar.gz gives report.tar.
                return Path.GetFileNameWithoutExtension(fileInfo.Name);
            }
        }

        public long Length
        {
            get
            {
                // FileInfo.Length throws FileNotFoundException when the file does not exist, and a
                // value read earlier stays until Refresh.
                return fileInfo.Length;
            }
        }

        public string DirectoryName
        {
            get
            { 
                // Path of the containing directory as a string, obtained without creating the
                // wrapper that Directory builds.
                return fileInfo.DirectoryName;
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

        public void Clear()
        {

        }

        public IDirectoryInfo Directory
        {
            get
            {
                // The wrapper is created once, so later reads return the same FCDirectoryInfo even
                // after this file's FileInfo is refreshed.
                if (fcDirectoryInfo == null)
                {
                    fcDirectoryInfo = new FCDirectoryInfo(new DirectoryInfoEx(fileInfo.Directory));
                }

                return fcDirectoryInfo;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                // Reads the ReadOnly attribute; setting it adds or removes that attribute on disk.
                return fileInfo.IsReadOnly;
            }
            set
            {
                fileInfo.IsReadOnly = value;
            }
        }

        public bool Exists
        {
            get
            {
                // Reflects the state cached by FileInfo, so a file created or deleted after that
                // keeps showing the old answer until Refresh.
                return fileInfo.Exists;
            }
        }

        public void Refresh()
        {
            // Rereads attributes, times, length and existence from disk into the wrapped FileInfo.
            fileInfo.Refresh();
        }

        public bool IsSymLink
        {
            get
            {
                // True whenever SymLink holds any non-null value; nothing here sets SymLink from
                // the file system.
                return !(SymLink == null);
            }
        }

        public string SymLink
        {
            get;
            set;
        }

        #endregion

    }
}
