using System.Linq;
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
	}
}
