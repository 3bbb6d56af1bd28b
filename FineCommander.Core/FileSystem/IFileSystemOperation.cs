/*
 * Declares the file-system actions an executor must offer: moving, copying and deleting files and
 * directories, creating directories, checking whether a path exists or is a directory, and looking
 * up file details.
 */
namespace FineCommander.Core.FileSystem
{
    public interface IFileSystemOperation
    {
        /// <summary>
        /// The destination is passed as a file info, not a path, and overwrite says whether an
        /// existing destination may be replaced.
        /// </summary>
        void MoveFile(IFileInfo fcFileInfo, IFileInfo newFile, bool overwrite);
        void MoveDirectory(IFCDirectoryInfo fcDirectoryInfo, string newName);
        void DeleteFile(IFileInfo fcFileInfo);
        void DeleteDirectory(IDirectoryInfo fcDirectoryInfo, bool recursive);
        void CopyFile(IFileInfo fcFileInfo, IFileInfo newFile, bool overwrite);
        void CopyDirectory(IFCDirectoryInfo oldDirectory, IFCDirectoryInfo newDirectory);
        void CreateDirectory(string path);
        bool IsDirectory(string fileName);
        bool ExistsFile(string fileName);
        bool ExistsDirectory(string path);
        IFileInfo GetFileInfo(string fileName);
    }
}
