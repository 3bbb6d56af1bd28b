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
	}
}
