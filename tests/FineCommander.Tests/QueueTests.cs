using System;
using System.IO;
using System.Linq;
using FineCommander.Core.Configuration;
using FineCommander.Core.FileSystem;
using FineCommander.Core.FileSystem.VirtualOperations;
using Xunit;

namespace FineCommander.Tests
{
	/// <summary>
	/// Queues operations through VirtualFileSystemOperation, as a file panel does, and reads the
	/// preview that VirtualOperationManager keeps.
	/// </summary>
	public class QueueTests : TempFolderTest
	{
		private readonly VirtualFileSystemOperation planned = new VirtualFileSystemOperation();

		private FCVirtualDirectoryInfo Preview(string relative)
		{
			return VirtualOperationManager.Instance.GetVirtualDirectory(DirectoryAt(relative));
		}

		[Fact]
		public void PreviewEntriesTakeNameAndFolderFromPath()
		{
			planned.CopyFile(FileAt("src/a.txt"), FileAt("dst/b.txt"), false);
			planned.CreateDirectory(P("dst/newdir"));

			var file = Preview("dst").Files.Single();
			Assert.Equal("b.txt", file.Name);
			Assert.Equal(P("dst"), file.DirectoryName);
			var directory = Preview("dst").Directories.Single();
			Assert.Equal("newdir", directory.Name);
			Assert.Equal(P("dst") + "/", directory.Parent.FullName);
		}

		[Fact]
		public void MoveWithOverwriteKeepsFlagThroughSavedQueue()
		{
			planned.MoveFile(FileAt("src/a.txt"), FileAt("dst/a.txt"), true);
			ConfigurationManager.Instance.SaveVirtualQueue(VirtualOperationManager.Instance.OriginalQueue, P("queue.xml"));
			VirtualOperationManager.Instance.LoadQueue(ConfigurationManager.Instance.LoadVirtualQueueConfiguration(P("queue.xml")));
			ConfigurationManager.Instance.MainConfig.UseRestore = false;

			VirtualOperationManager.Instance.Execute(new FileSystemOperation());

			Assert.Equal("new", File.ReadAllText(P("dst/a.txt")));
			Assert.False(File.Exists(P("src/a.txt")));
		}

		private static string Describe(VirtualOperationQueue queue)
		{
			return String.Join("|", queue.Items.Select(o => String.Join(" ", o.OperationName, o.SourcePath, o.DestPath, o.Overwrite, o.Recursive)));
		}

		[Fact]
		public void SavedQueueLoadsWithSameOperations()
		{
			planned.CopyFile(FileAt("src/a.txt"), FileAt("dst/a.txt"), true);
			planned.CreateDirectory(P("dst/new"));
			planned.DeleteDirectory(DirectoryAt("src/sub"), true);
			VirtualOperationManager.Instance.AddOperation(new RenameFileVirtualOperation(VirtualOperationManager.Instance, P("src/gone.txt"), P("src/kept.txt")));
			var saved = Describe(VirtualOperationManager.Instance.Queue);

			ConfigurationManager.Instance.SaveVirtualQueue(VirtualOperationManager.Instance.OriginalQueue, P("queue.xml"));
			VirtualOperationManager.Instance.LoadQueue(ConfigurationManager.Instance.LoadVirtualQueueConfiguration(P("queue.xml")));

			Assert.Equal(saved, Describe(VirtualOperationManager.Instance.Queue));
			Assert.Contains("RenameFile " + P("src/gone.txt") + " " + P("src/kept.txt"), saved);
		}
	}
}
