/*
 * Plans a copy of each file from a source folder into a target folder with overwrite on, prints
 * the target as the operation manager previews it, then runs the manager's Execute and prints the
 * target's real listing. The restore folder is set, with restore switched on, and saved in the
 * settings before any copy is planned.
 */
using System;
using System.IO;
using FineCommander.Core.Configuration;
using FineCommander.Core.FileSystem;
using FineCommander.Core.FileSystem.VirtualOperations;

namespace FineCommander.Example
{
	/// <summary>
	/// The caller's part of the core: the settings, a queue of copies with its preview, and its run.
	/// </summary>
	public class Program
	{
		private static int Main(string[] args)
		{
			if (args.Length < 3)
			{
				Console.WriteLine("FineCommander.Example.exe <zdroj> <cíl> <složka obnovy>");
				return -1;
			}

			var settings = ConfigurationManager.Instance;
			settings.Load();
			settings.MainConfig.UseRestore = true;
			settings.MainConfig.RestorePath = args[2];
			settings.Save();

			var planned = new VirtualFileSystemOperation();
			// GetFiles returns only the folder's own files, so subfolders are not copied, and each
			// copy keeps its source name.
			foreach (var file in new DirectoryInfo(args[0]).GetFiles())
			{
				planned.CopyFile(new FCFileInfo(file), new FCFileInfo(new FileInfo(Path.Combine(args[1], file.Name))), true);
			}

			Console.WriteLine("Náhled {0}:", args[1]);
			var preview = VirtualOperationManager.Instance.GetVirtualDirectory(new FCDirectoryInfo(DirectoryInfoEx.Create(new DirectoryInfo(args[1]))));
			foreach (var entry in preview.Files)
			{
				Console.WriteLine("  {0}  {1}  {2}", entry.Name, FileSystemUtils.FormatLength(entry.Length), entry.Operation.OperationName);
			}

			VirtualOperationManager.Instance.Execute(new FileSystemOperation());

			Console.WriteLine("Obsah {0}:", args[1]);
			// Read from disk after Execute, so this shows the actual result beside the preview.
			var listing = FileSystemAPI.LoadDirectory(args[1]);
			foreach (var directory in listing.Directories)
			{
				Console.WriteLine("  [{0}]", directory.Name);
			}
			foreach (var file in listing.Files)
			{
				Console.WriteLine("  {0}  {1}", file.Name, FileSystemUtils.FormatLength(file.Length));
			}
			return 0;
		}
	}
}
