using FineCommander.Core.FileSystem.Collections;
using FineCommander.Core.FileSystem.VirtualOperations;
using System;
using System.IO;

namespace FineCommander.Core.FileSystem
{
	/// <summary>
	/// Kind of item an operation or entry refers to.
	/// </summary>
	public enum FileSystemType
	{
		File,
		Directory,
		Drive
	}

	public interface IDirectoryInfo
	{
		string FullName { get; }
		string Name { get; }
		/// <summary>
		/// The implementations shown throw from most setters.
		/// </summary>
		DateTime LastWriteTime { get; set; }
		FileAttributes Attributes { get; }
		string Extension { get; }
		DateTime CreationTime { get; set; }

		DateTime CreationTimeUtc { get; set; }

		DateTime LastAccessTime { get; set; }

		DateTime LastAccessTimeUtc { get; set; }

		FileSystemInfo[] GetFileSystemInfos(string mask);
	}

	public interface IFCDirectoryInfo : IDirectoryInfo
	{
		IFCDirectoryInfo Parent { get; }
		IFCDirectoryInfo Root { get; }
		IVirtualOperation Operation { get; }
		FCFileList Files { get; }
		FCDirectoryList Directories { get; }
		IDirectoryInfo DirectoryInfo { get; }

		/// <summary>
		/// Redeclares the base member; a single public method satisfies both.
		/// </summary>
		FileSystemInfo[] GetFileSystemInfos(string mask);
		long GetFilesLength();
		void UpdateFile(String fullPath, WatcherChangeTypes type);
		void UpdateDirectory(String fullPath, WatcherChangeTypes type);
		void Clear();
		void Refresh();
		void Destroy();
	}

	public interface IFileInfo
	{
		string FullName { get; }
		string Name { get; }
		long Length { get; }
		DateTime LastWriteTime { get; }
		string Extension { get; }
		FileAttributes Attributes { get; }
		string NameWithoutExtension { get; }
		IDirectoryInfo Directory { get; }
		string DirectoryName { get; }
		/// <summary>
		/// In the implementations shown, true exactly when SymLink is not null.
		/// </summary>
		bool IsSymLink { get; }
		string SymLink { get; set; }
	}

	/// <summary>
	/// Marks an entry that stands for a real item on disk.
	/// </summary>
	public interface IFCNormalType
	{
	}

	/// <summary>
	/// Marks an entry that stands for the planned result of a queued operation.
	/// </summary>
	public interface IFCVirtualType
	{
	}
}
