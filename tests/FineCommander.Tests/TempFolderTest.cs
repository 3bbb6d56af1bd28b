using System;
using System.IO;
using FineCommander.Core.FileSystem;
using FineCommander.Core.FileSystem.VirtualOperations;
using Xunit;

// The core's managers are process-wide singletons, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FineCommander.Tests
{
	/// <summary>
	/// Gives each test its own temporary folder with src and dst, and an empty operation queue.
	/// </summary>
	public abstract class TempFolderTest : IDisposable
	{
		private readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

		protected TempFolderTest()
		{
			Directory.CreateDirectory(P("src/sub"));
			Directory.CreateDirectory(P("dst"));
			File.WriteAllText(P("src/a.txt"), "new");
			File.WriteAllText(P("dst/a.txt"), "old");
			File.WriteAllText(P("src/sub/s.txt"), "s");
			File.WriteAllText(P("src/gone.txt"), "gone");
			VirtualOperationManager.Instance.Clear();
		}

		public void Dispose()
		{
			VirtualOperationManager.Instance.Clear();
			Directory.Delete(root, true);
		}

		protected string P(string relative)
		{
			return Path.Combine(root, relative);
		}

		protected FCFileInfo FileAt(string relative)
		{
			return new FCFileInfo(new FileInfo(P(relative)));
		}

		protected FCDirectoryInfo DirectoryAt(string relative)
		{
			return new FCDirectoryInfo(DirectoryInfoEx.Create(new DirectoryInfo(P(relative))));
		}
	}
}
