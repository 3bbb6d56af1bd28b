/*
 * Static gateway to System.IO for the core: most members run the framework call in a try and
 * rethrow any failure as CoreException with the original as inner exception. LoadDirectory reads
 * one folder level into an FCDirectoryInfo, filtered by the global hidden/system setting.
 * CopyDirectory walks a tree by calling LoadDirectory on each subfolder and recursing. Directory
 * moves and deletes also hand FCDirectoryCache an entry built from the old path to remove, while
 * the Exists and IsDirectory checks return framework results unwrapped.
 */
using FineCommander.Core.Configuration;
using FineCommander.Core.Exceptions;
using FineCommander.Core.FileSystem.Collections;
using System;
using System.IO;

namespace FineCommander.Core.FileSystem
{
	public class FileSystemAPI
	{
		#region public static FCDirectoryInfo LoadDirectory(string path)
		public static FCDirectoryInfo LoadDirectory(string path)
		{
			// Created outside the try, so a null or malformed path raises the framework exception
			// unwrapped.
			var directoryInfo = new DirectoryInfo(path);
			var fcDirectoryInfo = new FCDirectoryInfo(DirectoryInfoEx.Create(directoryInfo));

			try
			{
				// Both listings are read before anything is added, and only the immediate children
				// are listed.
				var directories = directoryInfo.GetDirectories();
				var files = directoryInfo.GetFiles();

				foreach (var directory in directories)
				{
					FCDirectoryInfo info = new FCDirectoryInfo(DirectoryInfoEx.Create(directory));
					// Read per entry from the shared config; when false, items flagged hidden or
					// system are left out.
					if (!ConfigurationManager.Instance.MainConfig.VisibleHiddenAndSystemItems)
					{
						if (!info.IsHiddenOrSystem)
						{
							fcDirectoryInfo.Directories.Add(info);
						}
					}
					else
					{
						fcDirectoryInfo.Directories.Add(info);
					}
				}

				foreach (var file in files)
				{
					FCFileInfo info = new FCFileInfo(file);
					if (!ConfigurationManager.Instance.MainConfig.VisibleHiddenAndSystemItems)
					{
						if (!info.IsHiddenOrSystem)
						{
							fcDirectoryInfo.Files.Add(info);
						}
					}
					else
					{
						fcDirectoryInfo.Files.Add(info);
					}
				}
			}
			catch (Exception ex)
			{
				throw new CoreException(ex);
			}

			return fcDirectoryInfo;
		}
		#endregion

		#region public static void CreateDirectory(string path)
		public static void CreateDirectory(string path)
		{
			try
			{
				Directory.CreateDirectory(path);
			}
			catch (Exception ex)
			{
				throw new CoreException(ex);
			}
		}
		#endregion
		#region public static void CopyDirectory(IFCDirectoryInfo oldDirectory, IFCDirectoryInfo newDirectory)
		public static void CopyDirectory(IFCDirectoryInfo oldDirectory, IFCDirectoryInfo newDirectory)
		{
			try
			{
				// An existing target is merged into rather than replaced.
				if (!Directory.Exists(newDirectory.FullName))
				{
					Directory.CreateDirectory(newDirectory.FullName);
				}

				foreach (var file in oldDirectory.Files)
				{
					// No overwrite flag, so a same-named file already in the target throws and
					// stops the copy, leaving earlier files copied.
					File.Copy(file.FullName, Path.Combine(newDirectory.FullName, file.Name));
				}

				foreach (var directory in oldDirectory.Directories)
				{
					var fcDirectory = new FCDirectoryInfo(DirectoryInfoEx.Create(new DirectoryInfo(Path.Combine(newDirectory.FullName, directory.Name))));

					// Subfolder contents are re-read from disk, so below the top level the
					// hidden/system filter applies whatever lists the caller passed.
					var directoryInfo = LoadDirectory(directory.FullName);

					CopyDirectory(directoryInfo, fcDirectory);
				}
			}
			catch (Exception ex)
			{
				// Each recursion level wraps again, so a failure k levels below the top arrives as
				// CoreException nested k+1 times.
				throw new CoreException(ex);
			}
		}
		#endregion
		#region public static void MoveDirectory(string oldPath, string newPath)
		public static void MoveDirectory(string oldPath, string newPath)
		{
			try
			{
				Directory.Move(oldPath, newPath);
				// Reached only when the move succeeded.
				FCDirectoryCache.Instance.Remove(new FCDirectoryInfo(DirectoryInfoEx.Create(new DirectoryInfo(oldPath))));
			}
			catch (Exception ex)
			{
				throw new CoreException(ex);
			}
		}
		#endregion
		#region public static void DeleteDirectory(string path, bool recursive)
		public static void DeleteDirectory(string path, bool recursive)
		{
			try
			{
				Directory.Delete(path, recursive);
				FCDirectoryCache.Instance.Remove(new FCDirectoryInfo(DirectoryInfoEx.Create(new DirectoryInfo(path))));
			}
			catch (Exception ex)
			{
				throw new CoreException(ex);
			}
		}
		#endregion
		#region public static bool ExistsDirectory(string path)
		public static bool ExistsDirectory(string path)
		{
			return Directory.Exists(path);
		}
		#endregion
		#region public static bool IsDirectory(string fileName)
		public static bool IsDirectory(string fileName)
		{
			var info = new FileInfo(fileName);
			return (info.Attributes & FileAttributes.Directory) == FileAttributes.Directory;
		}
		#endregion

		#region public static void CopyFile(IFileInfo oldFile, IFileInfo newFile, bool overwrite)
		public static void CopyFile(IFileInfo oldFile, IFileInfo newFile, bool overwrite)
		{
			try
			{
				File.Copy(oldFile.FullName, newFile.FullName, overwrite);
			}
			catch (Exception ex)
			{
				throw new CoreException(ex);
			}
		}
		#endregion
		#region public static void MoveFile(IFileInfo oldFile, IFileInfo newFile, bool overwrite)
		public static void MoveFile(IFileInfo oldFile, IFileInfo newFile, bool overwrite)
		{
			try
			{
				// Copy then delete rather than File.Move: if the delete fails, the file remains at
				// both paths and CoreException is thrown.
				File.Copy(oldFile.FullName, newFile.FullName, overwrite);
				File.Delete(oldFile.FullName);
			}
			catch (Exception ex)
			{
				throw new CoreException(ex);
			}
		}
		#endregion
		#region public static void DeleteFile(string path)
		public static void DeleteFile(string path)
		{
			try
			{
				// File.Delete does not throw for a missing file, so that case passes silently.
				File.Delete(path);
			}
			catch (Exception ex)
			{
				throw new CoreException(ex);
			}
		} 
		#endregion
		#region public static bool ExistsFile(string fileName)
		public static bool ExistsFile(string fileName)
		{
			return File.Exists(fileName);
		}
		#endregion

		#region public static FCDriveList GetDrives()
		public static FCDriveList GetDrives()
		{
			try
			{
				// Every drive the system reports is wrapped, including drives that are not ready.
				DriveInfo[] drives = DriveInfo.GetDrives();
				var list = new FCDriveList(drives.Length);
				foreach (var drive in drives)
				{
					list.Add(new FCDriveInfo(drive));
				}
				return list;
			}
			catch (Exception ex)
			{
				throw new CoreException(ex);
			}
		}
		#endregion
	}
}
