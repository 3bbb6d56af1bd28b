/*
 * Size, time and attributes have no text fallback and return 0, DateTime.MinValue and Normal for a
 * missing file. Directory returns a path-based DirectoryInfoEx, so folder data follows the same
 * disk-or-text rules. SymLink is a caller-set string that none of the other members read.
 */
using System;
using System.IO;
using System.Linq;
using FineCommander.Core.Exceptions;

namespace FineCommander.Core.FileSystem
{
	/// <summary>
	/// File data by path. Each property checks the disk again; for a missing file, values come from
	/// splitting the path on the platform's directory separator.
	/// </summary>
	public class FileInfoEx : IFileInfo
	{
		private readonly string path;
		private static readonly char[] Delimiter = { Path.DirectorySeparatorChar };

		public FileInfoEx(string path)
		{
			this.path = path;
		}

		public string Name
		{
			get
			{
				if (File.Exists(this.path))
					return new FileInfo(this.path).Name;
				else
				{
					if (this.path == null)
						throw new CoreException("Není zadán název souboru");
					// No trailing trim, unlike DirectoryInfoEx.Name, so "C:\a\" gives an empty
					// string.
					string[] array = this.path.Split(Delimiter);
					if (array.Length == 0)
						return null;
					return array.Last();
				}
			}
		}

		public string NameWithoutExtension
		{
			get
			{
				if (File.Exists(this.path))
					return System.IO.Path.GetFileNameWithoutExtension(this.path);
				else
				{
					if (this.path == null)
						throw new CoreException("Není zadán název souboru");
					string[] array = this.path.Split(Delimiter);
					if (array.Length == 0)
						return null;
					string file = array.Last();
					// Cuts at the last dot of the last segment: "a.tar.gz" gives "a.tar" and
					// ".bashrc" gives an empty string.
					if (file.IndexOf('.') != -1)
						return file.Substring(0, file.LastIndexOf('.'));
					return file;
				}
			}
		}

		public string FullName
		{
			get
			{
				if (File.Exists(this.path))
					return new FileInfo(this.path).FullName;
				else
				{
					if (this.path == null)
						throw new CoreException("Není zadán název souboru");
					return this.path;
				}
			}
		}

		public string Extension
		{
			get
			{
				if (File.Exists(this.path))
					return new FileInfo(this.path).Extension;
				else
				{
					if (this.path == null)
						throw new CoreException("Není zadán název souboru");
					string[] array = this.path.Split(Delimiter);
					if (array.Length == 0)
						return null;
					string file = array.Last();
					// Keeps the dot, so "a.tar.gz" gives ".gz"; without a dot the result is null,
					// whereas FileInfo.Extension for an existing file gives an empty string.
					if (file.IndexOf('.') != -1)
						return file.Substring(file.LastIndexOf('.'), file.Length - file.LastIndexOf('.'));
					else
						return null;
				}
			}
		}

		public long Length
		{
			get
			{
				// A missing file reports 0, the same as an empty one.
				if (!File.Exists(this.path))
					return 0;
				return new FileInfo(this.path).Length;
			}
		}

		public DateTime LastWriteTime
		{
			get
			{
				if (!File.Exists(this.path))
					return DateTime.MinValue;
				else
					return new FileInfo(this.path).LastWriteTime;
			}
		}

		public System.IO.FileAttributes Attributes
		{
			get
			{
				if (!File.Exists(path))
					return FileAttributes.Normal;
				else
					return new FileInfo(path).Attributes;
			}
		}

		public string DirectoryName
		{
			get
			{
				if (File.Exists(this.path))
					return new FileInfo(this.path).DirectoryName;
				else
				{
					if (this.path == null)
						throw new CoreException("Není zadán název souboru");
					string[] array = this.path.Split(Delimiter);
					if (array.Length == 0)
						return null;
					// A path with no separator, such as "b.txt", returns that name itself as its
					// directory.
					if (array.Length <= 1)
						return array[0];
					// All segments but the last, with no trailing separator: "C:\a\b.txt" gives
					// "C:\a".
					return String.Join(new string(Delimiter), array, 0, array.Length - 1);
				}
			}
		}

		public IDirectoryInfo Directory
		{
			get
			{
				// Built from the folder's FullName, so the result is path-based rather than a
				// wrapped DirectoryInfo.
				if (File.Exists(this.path))
					return new DirectoryInfoEx(new FileInfo(this.path).Directory.FullName);
				else
				{
					if (this.path == null)
						throw new CoreException("Není zadán název souboru");
					string[] array = this.path.Split(Delimiter);
					if (array.Length == 0)
						return null;
					if (array.Length <= 1)
						return new DirectoryInfoEx(array[0]);
					return new DirectoryInfoEx(String.Join(new string(Delimiter), array, 0, array.Length - 1));
				}
			}
		}


		public bool IsSymLink
		{
			get
			{
				return SymLink != null;
			}
		}

		public string SymLink { get; set; }
	}
}
