/*
 * Implements IFileSystemOperation as a thin instance layer over FileSystemAPI. Each method
 * forwards its arguments, mostly unwrapping entries to their FullName, and adds no checks or error
 * handling of its own. It also publishes the notify filters used when watching files and
 * directories.
 */
using System.IO;

using FineCommander.Core.FileSystem.Collections;

using Exceptions = FineCommander.Core.Exceptions;

namespace FineCommander.Core.FileSystem
{
    public class FileSystemOperation : IFileSystemOperation
	{
		/// <summary>
		/// The file filter reacts to file-name, last-write and last-access changes; the directory
		/// filter differs only by watching directory names instead of file names.
		/// </summary>
		public const NotifyFilters NotifyFilterFile = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;
		public const NotifyFilters NotifyFilterDirectory = NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;

		#region Move

		public void MoveFile(IFileInfo fcFileInfo, IFileInfo newFile, bool overwrite)
		{
			FileSystemAPI.MoveFile(fcFileInfo, newFile, overwrite);
		}

		public void MoveDirectory(IFCDirectoryInfo fcDirectoryInfo, string newName)
		{
			FileSystemAPI.MoveDirectory(fcDirectoryInfo.FullName, newName);
		}

		#endregion

		#region Delete

		public void DeleteFile(IFileInfo fcFileInfo)
		{
			FileSystemAPI.DeleteFile(fcFileInfo.FullName);
		}

		public void DeleteDirectory(IDirectoryInfo fcDirectoryInfo, bool recursive)
		{
			FileSystemAPI.DeleteDirectory(fcDirectoryInfo.FullName, recursive);
		}

		#endregion

		#region Copy

		public void CopyFile(IFileInfo fcFileInfo, IFileInfo newFile, bool overwrite)
		{
			FileSystemAPI.CopyFile(fcFileInfo, newFile, overwrite);
		}

		public void CopyDirectory(IFCDirectoryInfo oldDirectory, IFCDirectoryInfo newDirectory)
		{
			// The source is reloaded from its path first, so the copy works from a freshly loaded
			// directory object rather than the one the caller passed in.
			oldDirectory = FileSystemAPI.LoadDirectory(oldDirectory.FullName);
			FileSystemAPI.CopyDirectory(oldDirectory, newDirectory);
		}

		#endregion

		#region Create 

		public void CreateDirectory(string path)
		{
			FileSystemAPI.CreateDirectory(path);
		}

		#endregion

		#region Load

		public static FCDirectoryInfo LoadDirectory(string path)
		{
			return FileSystemAPI.LoadDirectory(path);
		}

		#endregion

		#region Is

		public bool IsDirectory(string filename)
		{
			return FileSystemAPI.IsDirectory(filename);
		}

		#endregion

		#region Exists

		public bool ExistsFile(string path)
		{
			return FileSystemAPI.ExistsFile(path);
		}

		public bool ExistsDirectory(string path)
		{
			return FileSystemAPI.ExistsDirectory(path);
		}

		#endregion

        #region Drives

        public static FCDriveList GetDrives()
		{
			return FileSystemAPI.GetDrives();
		}

        #endregion

        public IFileInfo GetFileInfo(string fileName)
        {
            // Builds the wrapper without touching the disk; a missing file is only noticed when a
            // property such as Length is read.
            return new FCFileInfo(new FileInfo(fileName));
        }
    }
}
