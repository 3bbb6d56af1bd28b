/*
 * Holds a directory entry whose name, full path, write time and attributes are stored values set
 * through SetDirectoryInfo rather than read from disk, so it can show a folder as it will look
 * once a queued operation runs. The optional IDirectoryInfo serves GetFileSystemInfos and exposure
 * of the underlying item. Files and Directories start null and are created on first access. Parent
 * and Root build new entries of this type from DirectoryInfoEx path logic, and Create places the
 * contents of a loaded FCDirectoryInfo under another path.
 */
using System;
using System.IO;
using System.Linq;
using FineCommander.Core.FileSystem.Collections;
using FineCommander.Core.FileSystem.VirtualOperations;

namespace FineCommander.Core.FileSystem
{
	public class FCVirtualDirectoryInfo : IFileSystemInfo, IFCDirectoryInfo, IDirectoryInfo, IFCVirtualType
	{
		/// <summary>
		/// Left null until Files is read, so GetFilesLength and Clear can skip it without
		/// allocating.
		/// </summary>
		protected FCFileList files;
		public FCFileList Files
		{
			get
			{
				if (files == null)
					files = new FCFileList();
				return files;
			}
		}
		protected FCDirectoryList directories;
		public string Name { get { return name; } }
		public string FullName { get { return fullName; } }
		public DateTime LastWriteTime
		{
			get { return lastWriteTime; }
			set { throw new System.NotImplementedException(); }
		}
		public FileAttributes Attributes { get { return attributes; } }
		public string Extension { get { return this.extension; } }
		public bool IsSymLink
		{
			get
			{
				return SymLink != null;
			}
		}

		private IVirtualOperation operation;
		private string name;
		private string fullName;
		private string extension;
		public string SymLink { get; set; }
		public DateTime CreationTime { get; set; }
		public DateTime CreationTimeUtc { get; set; }
		public DateTime LastAccessTime { get; set; }
		public DateTime LastAccessTimeUtc { get; set; }
		/// <summary>
		/// Throws CoreException before SetDirectoryInfo supplies a full name. For an existing root
		/// the parent is that same root; for a missing single-segment path the parent path is null
		/// and reading its FullName throws.
		/// </summary>
		public IFCDirectoryInfo Parent
		{
			get
			{
				var parentPath = new DirectoryInfoEx(this.fullName).Parent;

				var directoryInfo = new DirectoryInfoEx(parentPath);
				var directory = new FCVirtualDirectoryInfo(directoryInfo);
				directory.SetDirectoryInfo(directoryInfo.FullName, directoryInfo.Name, directoryInfo.LastWriteTime, directoryInfo.Attributes);
				return directory;
			}
		}
		public IFCDirectoryInfo Root
		{
			get
			{
				var rootPath = new DirectoryInfoEx(this.fullName).Root;

				var directoryInfo = new DirectoryInfoEx(rootPath);
				var directory = new FCVirtualDirectoryInfo(directoryInfo);
				directory.SetDirectoryInfo(directoryInfo.FullName, directoryInfo.Name, directoryInfo.LastWriteTime, directoryInfo.Attributes);
				return directory;
			}
		}

		private System.DateTime lastWriteTime;
		private System.IO.FileAttributes attributes;

		public IVirtualOperation Operation { get { return this.operation; } }

		/// <summary>
		/// Null when built with only an operation; GetFileSystemInfos then fails with a
		/// NullReferenceException.
		/// </summary>
		protected IDirectoryInfo directoryInfo;
		public IDirectoryInfo DirectoryInfo { get { return this.directoryInfo; } }

		public FCVirtualDirectoryInfo(IDirectoryInfo directoryInfo)
		{
			this.directoryInfo = directoryInfo;
		}

		public FCVirtualDirectoryInfo(IVirtualOperation operation)
		{
			this.operation = operation;
		}

		public FCVirtualDirectoryInfo(IVirtualOperation operation, IDirectoryInfo directoryInfo)
		{
			this.operation = operation;
			this.directoryInfo = directoryInfo;
		}

		public FCDirectoryList Directories
		{
			get
			{
				if (directories == null)
					directories = new FCDirectoryList();
				return directories;
			}
		}

		#region public FileSystemInfo[] GetFileSystemInfos(string mask)
		public FileSystemInfo[] GetFileSystemInfos(string mask)
		{
			return directoryInfo.GetFileSystemInfos(mask);
		}
		#endregion
		#region public long GetFilesLength()
		/// <summary>
		/// Sums file lengths only, excluding subdirectories; 0 when Files was never read.
		/// </summary>
		public long GetFilesLength()
		{
			if (files == null)
				return 0;
			long length = 0;
			foreach (var file in files)
				length += file.Length;
			return length;
		}
		#endregion

		public void UpdateFile(string fullPath, WatcherChangeTypes type)
		{
		}
		public void UpdateDirectory(string fullPath, WatcherChangeTypes type)
		{
		}

		#region public void Clear()
		/// <summary>
		/// Clears children depth first, then empties both lists and drops the operation.
		/// </summary>
		public void Clear()
		{
			if (directories != null)
			{
				foreach (var directory in directories)
				{
					directory.Clear();
				}
				directories.Clear();
			}
			if (files != null)
			{
				foreach (var file in files)
				{
					file.Clear();
				}
				files.Clear();
			}
			operation = null;
		} 
		#endregion

		public void Refresh()
		{
		}

		public void Destroy()
		{
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// Until this is called, Name and FullName return null.
		/// </summary>
		public void SetDirectoryInfo(string fullName, string name, DateTime lastWriteTime, FileAttributes attributes)
		{
			this.fullName = fullName;
			this.name = name;
			this.lastWriteTime = lastWriteTime;
			this.attributes = attributes;
		}

		#region public static FCVirtualDirectoryInfo Create(string virtualPath, FCDirectoryInfo directoryInfo)
		/// <summary>
		/// Name, time and attributes come from the virtual path, so for a path not on disk they are
		/// the DirectoryInfoEx fallbacks: last segment, DateTime.MinValue and Normal. The source's
		/// own file entries are added, so Clear on the clone also calls Clear on them.
		/// </summary>
		public static FCVirtualDirectoryInfo Create(string virtualPath, FCDirectoryInfo directoryInfo)
		{
			var clone = new FCVirtualDirectoryInfo(new DirectoryInfoEx(virtualPath));
			var info = new DirectoryInfoEx(virtualPath);
			clone.SetDirectoryInfo(virtualPath, info.Name, info.LastWriteTime, info.Attributes);
			clone.SymLink = virtualPath;
			if (directoryInfo.Files.Count() > 0)
			{
				foreach (var file in directoryInfo.Files)
				{
					clone.Files.Add(file);
				}
			}
			if (directoryInfo.Directories.Count() > 0)
			{
				foreach (var directory in directoryInfo.Directories)
				{
					clone.Directories.Add(directory);
				}
			}
			return clone;
		} 
		#endregion
	}
}
