/*
 * Describes a directory either by wrapping a DirectoryInfo or by a bare path string. With a
 * wrapped instance every property reads that instance; with a path, each property call tests
 * Directory.Exists and builds a fresh DirectoryInfo, so results follow the disk at call time. When
 * the path does not exist, Name, Parent, Root and FullName are computed by splitting the string on
 * the platform separator, which lets callers describe folders a queued operation has yet to
 * create. Timestamps then fall back to DateTime.MinValue and attributes to Normal, and a null path
 * makes the string properties throw CoreException.
 */
using System;
using System.IO;
using System.Linq;
using FineCommander.Core.Exceptions;

namespace FineCommander.Core.FileSystem
{
	public class DirectoryInfoEx : IDirectoryInfo
	{
		/// <summary>
		/// Set only by the string constructor; null when a DirectoryInfo is wrapped.
		/// </summary>
		private readonly string path;
		/// <summary>
		/// Set only by the DirectoryInfo constructor; when present it takes precedence in every
		/// property, so its cached values are returned until Refresh.
		/// </summary>
		private readonly DirectoryInfo directoryInfo;

		public DirectoryInfoEx(string path)
		{
			this.path = path;
		}

		public DirectoryInfoEx(DirectoryInfo directoryInfo)
		{
			this.directoryInfo = directoryInfo;
		}

		#region public static DirectoryInfoEx Create(string path)
		public static DirectoryInfoEx Create(string path)
		{
			return new DirectoryInfoEx(path);
		} 
		#endregion
		#region public static DirectoryInfoEx Create(DirectoryInfo directoryInfo)
		public static DirectoryInfoEx Create(DirectoryInfo directoryInfo)
		{
			return new DirectoryInfoEx(directoryInfo);
		} 
		#endregion
		#region public static DirectoryInfoEx Create(IDirectoryInfo directoryInfo)
		/// <summary>
		/// Copies only FullName, so the result is path-based and re-checks the disk on every read,
		/// even if the source wrapped a DirectoryInfo.
		/// </summary>
		public static DirectoryInfoEx Create(IDirectoryInfo directoryInfo)
		{
			return new DirectoryInfoEx(directoryInfo.FullName);
		}
		#endregion

		public string Name
		{
			get
			{
				// A wrapped root such as "C:\" reports the root itself as its name.
				if (directoryInfo != null)
					return directoryInfo.Name;
				if (Directory.Exists(this.path))
					return new DirectoryInfo(this.path).Name;
				else
				{
					if (this.path == null)
						throw new CoreException("Není zadán název adresáře");
					// Trailing separators are trimmed first, so "/w/dst/new/" gives "new" rather
					// than an empty string.
					string[] array = this.path.TrimEnd(Delimiter).Split(Delimiter);
					if (array.Length == 0)
						return null;
					return array.Last();
				}
			}
		}

		/// <summary>
		/// Explicit implementation that reads and writes through the public LastWriteTime below.
		/// </summary>
		DateTime IDirectoryInfo.LastWriteTime
		{
			get { return LastWriteTime; }
			set { LastWriteTime = value; }
		}

		public string Parent
		{
			get
			{
				if (directoryInfo != null)
				{
					if (directoryInfo.Parent == null)
						return null;
					return directoryInfo.Parent.FullName;
				}
				else if (Directory.Exists(this.path))
				{
					var directoryInfo = new DirectoryInfo(this.path);
					// For an existing root such as "C:\" this branch returns the path itself,
					// while the wrapped branch above returns null.
					if (directoryInfo.Parent == null)
						return this.path;
					return directoryInfo.Parent.FullName;
				}
				else
				{
					if (this.path == null)
						throw new CoreException("Není zadán název adresáře");
					// Missing path: trailing separators are trimmed and one is appended, e.g.
					// "C:\a\b\" gives "C:\a\" and "/w/dst/new" gives "/w/dst/"; a single segment
					// such as "C:" gives null.
					string[] array = this.path.TrimEnd(Delimiter).Split(Delimiter);
					if (array.Length <= 1)
						return null;
					string name = String.Join(new string(Delimiter), array, 0, array.Length - 1);
					if (name.Length == 0 || name[name.Length - 1] != Delimiter[0])
						name += Delimiter[0];
					return name;
				}
			}
		}

		public string Root
		{
			get
			{
				if (directoryInfo != null)
					return directoryInfo.Root.FullName;
				else if (Directory.Exists(this.path))
					return new DirectoryInfo(this.path).Root.FullName;
				else
				{
					if (this.path == null)
						throw new CoreException("Není zadán název adresáře");
					// No trailing trim here. On Unix-style paths the segment before the leading
					// separator is empty, so "/w/dst" gives an empty string.
					string[] array = this.path.Split(Delimiter);
					if (array.Length <= 1)
						return null;
					// Missing path: "C:\x\y" gives "C:" without a separator, whereas an existing
					// folder gives "C:\".
					return String.Join(new string(Delimiter), array, 0, 1);
				}
			}
		}

		public string FullName
		{
			get
			{
				if (directoryInfo != null)
					return directoryInfo.FullName;
				else if (Directory.Exists(this.path))
					return new DirectoryInfo(this.path).FullName;
				else
				{
					if (this.path == null)
						throw new CoreException("Není zadán název adresáře");
					// Returned as given, without the absolute-path normalization
					// DirectoryInfo.FullName applies to existing folders.
					return this.path;
				}
			}
		}

		public string Extension
		{
			get
			{
				if (directoryInfo != null)
					return directoryInfo.Extension;
				else if (Directory.Exists(this.path))
					return new DirectoryInfo(this.path).Extension;
				else
					return null;
			}
		}

		/// <summary>
		/// DateTime.MinValue marks a missing folder; the other timestamp getters below use the same
		/// fallback.
		/// </summary>
		public DateTime CreationTime
		{
			get
			{
				if (directoryInfo != null)
					return directoryInfo.CreationTime;
				else if (Directory.Exists(this.path))
					return new DirectoryInfo(this.path).CreationTime;
				else
					return DateTime.MinValue;
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public DateTime CreationTimeUtc
		{
			get
			{
				if (directoryInfo != null)
					return directoryInfo.CreationTimeUtc;
				else if (Directory.Exists(this.path))
					return new DirectoryInfo(this.path).CreationTimeUtc;
				else
					return DateTime.MinValue;
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public DateTime LastAccessTime
		{
			get
			{
				if (directoryInfo != null)
					return directoryInfo.LastAccessTime;
				else if (Directory.Exists(this.path))
					return new DirectoryInfo(this.path).LastAccessTime;
				else
					return DateTime.MinValue;
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public DateTime LastAccessTimeUtc
		{
			get
			{
				if (directoryInfo != null)
					return directoryInfo.LastAccessTimeUtc;
				else if (Directory.Exists(this.path))
					return new DirectoryInfo(this.path).LastAccessTimeUtc;
				else
					return DateTime.MinValue;
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public DateTime LastWriteTime
		{
			get
			{
				if (directoryInfo != null)
					return directoryInfo.LastWriteTime;
				else if (Directory.Exists(this.path))
					return new DirectoryInfo(this.path).LastWriteTime;
				else
					return DateTime.MinValue;
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public DateTime LastWriteTimeUtc
		{
			get
			{
				if (directoryInfo != null)
					return directoryInfo.LastWriteTimeUtc;
				else if (Directory.Exists(this.path))
					return new DirectoryInfo(this.path).LastWriteTimeUtc;
				else
					return DateTime.MinValue;
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		/// <summary>
		/// Normal for a missing folder, so the Directory flag is absent from this value.
		/// </summary>
		public FileAttributes Attributes
		{
			get
			{
				if (directoryInfo != null)
					return directoryInfo.Attributes;
				else if (Directory.Exists(this.path))
					return new DirectoryInfo(this.path).Attributes;
				else
					return FileAttributes.Normal;
			}
		}

		/// <summary>
		/// Only a wrapped DirectoryInfo holds cached data; the path form already re-reads on every
		/// access.
		/// </summary>
		public void Refresh()
		{
			if (directoryInfo != null)
				directoryInfo.Refresh();
		}

		public bool Exists
		{
			get
			{
				// For a wrapped instance this is the value cached at creation or at the last
				// Refresh.
				if (directoryInfo != null)
					return directoryInfo.Exists;
				else
					return Directory.Exists(this.path);
			}
		}
		/// <summary>
		/// Returns null, not an empty array, when the path form points to a missing folder.
		/// </summary>
		public FileSystemInfo[] GetFileSystemInfos(string mask)
		{
			if (directoryInfo != null)
				return directoryInfo.GetFileSystemInfos(mask);
			else if (Directory.Exists(this.path))
				return new DirectoryInfo(this.path).GetFileSystemInfos(mask);
			else
				return null;
		}

		/// <summary>
		/// Only Path.DirectorySeparatorChar, so a path using the other separator, such as "/" on
		/// Windows, is not split.
		/// </summary>
		private static readonly char[] Delimiter = { Path.DirectorySeparatorChar };
	}
}
