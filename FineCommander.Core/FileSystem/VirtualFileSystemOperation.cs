/*
 * Implements IFileSystemOperation without changing the disk. Each move, copy, delete or create
 * call checks its arguments, wraps them in a matching virtual operation and appends it to the
 * shared VirtualOperationManager. The existence and info queries read the real file system
 * directly through FileSystemAPI and System.IO. Because the manager is the singleton Instance,
 * every instance of this class feeds the same queue, which GetQueue and GetManager expose.
 */
using System;
using FineCommander.Core.FileSystem.VirtualOperations;
namespace FineCommander.Core.FileSystem
{
    public class VirtualFileSystemOperation : IFileSystemOperation
    {
        readonly VirtualOperationManager _manager = VirtualOperationManager.Instance;

        #region IFileSystemOperation Members

        /// <summary>
        /// Nothing is moved here; the move is only recorded. The queries in this class still see
        /// the disk as it is, so the destination will not show up in them.
        /// </summary>
        public void MoveFile(IFileInfo fcFileInfo, IFileInfo newFile, bool overwrite)
        {
            if(fcFileInfo == null)
            {
                throw new ArgumentNullException("fcFileInfo");
            }
            if(newFile == null)
            {
                throw new ArgumentNullException("newFile");
            }

            MoveFileVirtualOperation op = new MoveFileVirtualOperation(_manager, fcFileInfo, newFile, overwrite);
            _manager.AddOperation(op);
        }

        public void MoveDirectory(IFCDirectoryInfo fcDirectoryInfo, string newName)
        {
            if(fcDirectoryInfo == null)
            {
                throw new ArgumentNullException("fcDirectoryInfo");
            }
            if(newName == null)
            {
                throw new ArgumentNullException("newName");
            }
            // Only the source's full name is kept, and newName is passed through as given, with no
            // path resolution here.
            MoveDirectoryVirtualOperation op = new MoveDirectoryVirtualOperation(_manager, fcDirectoryInfo.FullName, newName);
            _manager.AddOperation(op);
        }

        public void DeleteFile(IFileInfo fcFileInfo)
        {
            if(fcFileInfo == null)
            {
                throw new ArgumentNullException("fcFileInfo");
            }
            // The file is captured by its FullName string, not as the IFileInfo object.
            DeleteFileVirtualOperation op = new DeleteFileVirtualOperation(_manager, fcFileInfo.FullName);
            _manager.AddOperation(op);
        }

        public void DeleteDirectory(IDirectoryInfo fcDirectoryInfo, bool recursive)
        {
            if(fcDirectoryInfo == null)
            {
                throw new ArgumentNullException("fcDirectoryInfo");
            }
            // The recursive flag is stored on the operation and is not checked against the
            // directory's contents here.
            DeleteDirectoryVirtualOperation op = new DeleteDirectoryVirtualOperation(_manager, fcDirectoryInfo.FullName, recursive);
            _manager.AddOperation(op);
        }

        public void CopyFile(IFileInfo fcFileInfo, IFileInfo newFile, bool overwrite)
        {
            if(fcFileInfo == null)
            {
                throw new ArgumentNullException("fcFileInfo");
            }
            if(newFile == null)
            {
                throw new ArgumentNullException("newFile");
            }
            // Unlike the directory operations, file copies and moves pass the IFileInfo objects
            // themselves to the operation.
            CopyFileVirtualOperation op = new CopyFileVirtualOperation(_manager, fcFileInfo, newFile, overwrite);
            _manager.AddOperation(op);
        }

        public void CopyDirectory(IFCDirectoryInfo oldDirectory, IFCDirectoryInfo newDirectory)
        {
            if(oldDirectory == null)
            {
                throw new ArgumentNullException("oldDirectory");
            }
            if(newDirectory == null)
            {
                throw new ArgumentNullException("newDirectory");
            }
            CopyDirectoryVirtualOperation op = new CopyDirectoryVirtualOperation(_manager, oldDirectory.FullName, newDirectory.FullName);
            _manager.AddOperation(op);
        }

        public void CreateDirectory(string path)
        {
            if(path == null)
            {
                throw new ArgumentNullException("path");
            }
            CreateDirectoryVirtualOperation op = new CreateDirectoryVirtualOperation(_manager, path);
            _manager.AddOperation(op);
        }

        /// <summary>
        /// Queries bypass the queue, so a file scheduled for deletion still reports as existing
        /// here because only the disk is consulted.
        /// </summary>
        public bool IsDirectory(string fileName)
        {
            return FileSystemAPI.IsDirectory(fileName);
        }

        public bool ExistsFile(string fileName)
        {
            return FileSystemAPI.ExistsFile(fileName);
        }

        public bool ExistsDirectory(string path)
        {
            return FileSystemAPI.ExistsDirectory(path);
        }

        /// <summary>
        /// Builds an FCFileInfo over a fresh System.IO.FileInfo. Constructing a FileInfo does not
        /// require the file to exist.
        /// </summary>
        public IFileInfo GetFileInfo(string fileName)
        {
            return new FCFileInfo(new System.IO.FileInfo(fileName));
        }

        #endregion

        public VirtualOperationQueue GetQueue()
        {
            return _manager.Queue;
        }

        public VirtualOperationManager GetManager()
        {
            return _manager;
        }
    }
}
