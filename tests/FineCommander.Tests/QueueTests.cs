/*
 * Drives the shared VirtualOperationManager singleton the way a file panel does. Operations are
 * planned through a VirtualFileSystemOperation, then read back as a folder preview, refused when
 * they clash, executed with or without restore, written as script lines for three shells, or saved
 * to XML and loaded again. The base class clears the queue before and after each test, so
 * Queue.Count counts only this test's operations.
 */
using System;
using System.IO;
using System.Linq;
using FineCommander.Core.Configuration;
using FineCommander.Core.Exceptions;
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
		/// <summary>
		/// Each call on it adds to VirtualOperationManager.Instance's queue, which the preview and
		/// count checks read back.
		/// </summary>
		private readonly VirtualFileSystemOperation planned = new VirtualFileSystemOperation();

		private FCVirtualDirectoryInfo Preview(string relative)
		{
			// Returns the manager's preview of a real folder; its entries carry the queued
			// operation that touches them.
			return VirtualOperationManager.Instance.GetVirtualDirectory(DirectoryAt(relative));
		}

		/// <summary>
		/// Load comes first, so the two restore settings are set on freshly loaded configuration.
		/// </summary>
		private static void UseRestore(string restorePath)
		{
			ConfigurationManager.Instance.Load();
			ConfigurationManager.Instance.MainConfig.UseRestore = true;
			ConfigurationManager.Instance.MainConfig.RestorePath = restorePath;
		}

		[Fact]
		public void PreviewShowsQueuedOperations()
		{
			planned.CopyFile(FileAt("src/a.txt"), FileAt("dst/b.txt"), false);
			planned.MoveFile(FileAt("src/gone.txt"), FileAt("dst/gone.txt"), false);
			planned.DeleteFile(FileAt("dst/a.txt"));
			planned.CreateDirectory(P("dst/newdir"));
			planned.DeleteDirectory(DirectoryAt("src/sub"), true);

			// dst shows a.txt as deleted with its real length 3, b.txt as copy target with the
			// source's length 3, and gone.txt as move target with length 4; names are sorted so
			// that the preview's order does not matter.
			Assert.Equal(new[] { "a.txt 3 DeleteFile", "b.txt 3 CopyFile", "gone.txt 4 MoveFile" },
				Preview("dst").Files.Select(f => f.Name + " " + f.Length + " " + f.Operation.OperationName).OrderBy(n => n));
			Assert.Equal(P("dst"), Preview("dst").Files.Single(f => f.Name == "b.txt").DirectoryName);
			// In src only the move source is listed; the copy's source a.txt has no entry there.
			Assert.Equal("MoveFile", Preview("src").Files.Single().Operation.OperationName);
			var directory = Preview("dst").Directories.Single();
			Assert.Equal("newdir CreateDirectory", directory.Name + " " + directory.Operation.OperationName);
			// A planned folder's parent path ends with a separator, hence the appended '/'.
			Assert.Equal(P("dst") + "/", directory.Parent.FullName);
			// The folder queued for deletion still reports the real folder's last-write time.
			Assert.Equal(Directory.GetLastWriteTime(P("src/sub")), Preview("src").Directories.Single().LastWriteTime);
		}

		[Fact]
		public void OperationOnFileQueuedForMoveOrDeleteIsRefused()
		{
			planned.MoveFile(FileAt("src/a.txt"), FileAt("dst/b.txt"), false);
			planned.DeleteFile(FileAt("src/gone.txt"));

			// A file already queued as a move source or for deletion takes no further operation:
			// both attempts throw and the queue stays at two.
			Assert.Throws<CoreException>(() => planned.CopyFile(FileAt("src/a.txt"), FileAt("dst/c.txt"), false));
			Assert.Throws<CoreException>(() => planned.DeleteFile(FileAt("src/gone.txt")));
			Assert.Equal(2, VirtualOperationManager.Instance.Queue.Count);

			// A folder view opened from a planned move lists the real files, which have no operation.
			planned.MoveDirectory(DirectoryAt("src/sub"), P("dst/sub"));
			VirtualOperationManager.Instance.GetDirectory(Preview("src").Directories.Single());
			planned.CopyFile(FileAt("src/sub/s.txt"), FileAt("dst/s.txt"), false);
			// The four are the file move, the delete, the folder move and this copy.
			Assert.Equal(4, VirtualOperationManager.Instance.Queue.Count);
		}

		[Fact]
		public void ExecuteWithRestoreRunsQueue()
		{
			UseRestore(P("restore"));
			planned.CopyFile(FileAt("src/a.txt"), FileAt("dst/a.txt"), true);
			planned.CreateDirectory(P("dst/new"));

			// With restore on, a successful run empties the queue.
			VirtualOperationManager.Instance.Execute(new FileSystemOperation());

			Assert.Equal("new", File.ReadAllText(P("dst/a.txt")));
			Assert.True(Directory.Exists(P("dst/new")));
			Assert.Equal(0, VirtualOperationManager.Instance.Queue.Count);
		}

		[Fact]
		public void ExecuteWithRestoreRollsBackFailingOperation()
		{
			UseRestore(P("restore"));
			planned.CopyFile(FileAt("src/a.txt"), FileAt("dst/a.txt"), true);
			// The second source does not exist, so this operation fails after the first has run.
			planned.CopyFile(FileAt("src/missing.txt"), FileAt("dst/missing.txt"), false);

			Assert.Throws<CoreException>(() => VirtualOperationManager.Instance.Execute(new FileSystemOperation()));

			Assert.Equal("old", File.ReadAllText(P("dst/a.txt")));
			// Only the failed operation is left queued, while the completed copy's effect was
			// undone.
			Assert.Equal(P("src/missing.txt"), VirtualOperationManager.Instance.Queue.Items.Single().SourcePath);
		}

		[Fact]
		public void BatchOutputQuotesPathForEachShell()
		{
			// The name holds an apostrophe and a percent sign, which each shell quotes
			// differently.
			var copy = new CopyFileVirtualOperation(VirtualOperationManager.Instance, new FCFileInfo(new FileInfo("/w/it's 50%.txt")), new FCFileInfo(new FileInfo("/w/b.txt")), true);

			// Windows output doubles % inside double quotes and adds /Y; Linux wraps each path in
			// single quotes, closing and reopening them around an escaped apostrophe, and adds -f;
			// the FineCommander form leaves paths unquoted.
			Assert.Equal("copy \"/w/it's 50%%.txt\" \"/w/b.txt\" /Y", copy.GenerateBatchOutput(BatchOutput.Windows));
			Assert.Equal("cp '/w/it'\\''s 50%.txt' '/w/b.txt' -f", copy.GenerateBatchOutput(BatchOutput.Linux));
			Assert.Equal("CopyFile /w/it's 50%.txt /w/b.txt /Y", copy.GenerateBatchOutput(BatchOutput.FineCommander));

			var manager = VirtualOperationManager.Instance;
			Assert.Equal("del \"/w/a b.txt\"", new DeleteFileVirtualOperation(manager, "/w/a b.txt").GenerateBatchOutput(BatchOutput.Windows));
			Assert.Equal("rm '/w/a b.txt'", new DeleteFileVirtualOperation(manager, "/w/a b.txt").GenerateBatchOutput(BatchOutput.Linux));
			// Without overwrite the move keeps a trailing space where the switch would go, and the
			// folder copy has two spaces before /E /I.
			Assert.Equal("move \"/w/a b.txt\" \"/w/c.txt\" ", new MoveFileVirtualOperation(manager, new FCFileInfo(new FileInfo("/w/a b.txt")), new FCFileInfo(new FileInfo("/w/c.txt")), false).GenerateBatchOutput(BatchOutput.Windows));
			Assert.Equal("mv '/w/a b' '/w/c' ", new MoveDirectoryVirtualOperation(manager, "/w/a b", "/w/c").GenerateBatchOutput(BatchOutput.Linux));
			Assert.Equal("xcopy \"/w/a\" \"/w/c\"  /E /I", new CopyDirectoryVirtualOperation(manager, "/w/a", "/w/c").GenerateBatchOutput(BatchOutput.Windows));
			Assert.Equal("rmdir \"/w/a\"", new DeleteDirectoryVirtualOperation(manager, "/w/a", false).GenerateBatchOutput(BatchOutput.Windows));
			Assert.Equal("rmdir '/w/a'", new DeleteDirectoryVirtualOperation(manager, "/w/a", false).GenerateBatchOutput(BatchOutput.Linux));
		}

		[Fact]
		public void MoveWithOverwriteKeepsFlagThroughSavedQueue()
		{
			planned.MoveFile(FileAt("src/a.txt"), FileAt("dst/a.txt"), true);
			// OriginalQueue is what gets saved; after loading, the same operations come back.
			ConfigurationManager.Instance.SaveVirtualQueue(VirtualOperationManager.Instance.OriginalQueue, P("queue.xml"));
			VirtualOperationManager.Instance.LoadQueue(ConfigurationManager.Instance.LoadVirtualQueueConfiguration(P("queue.xml")));
			// Restore is off here, so Execute runs the loaded queue directly; only the kept
			// Overwrite flag lets the move replace dst/a.txt.
			ConfigurationManager.Instance.MainConfig.UseRestore = false;

			VirtualOperationManager.Instance.Execute(new FileSystemOperation());

			Assert.Equal("new", File.ReadAllText(P("dst/a.txt")));
			Assert.False(File.Exists(P("src/a.txt")));
		}

		private static string Describe(VirtualOperationQueue queue)
		{
			// Joins each operation's name, paths and both flags, so any field lost in the XML
			// round trip changes the string.
			return String.Join("|", queue.Items.Select(o => String.Join(" ", o.OperationName, o.SourcePath, o.DestPath, o.Overwrite, o.Recursive)));
		}

		[Fact]
		public void SavedQueueLoadsWithSameOperations()
		{
			planned.CopyFile(FileAt("src/a.txt"), FileAt("dst/a.txt"), true);
			planned.CreateDirectory(P("dst/new"));
			planned.DeleteDirectory(DirectoryAt("src/sub"), true);
			// The rename is built directly and added through AddOperation.
			VirtualOperationManager.Instance.AddOperation(new RenameFileVirtualOperation(VirtualOperationManager.Instance, P("src/gone.txt"), P("src/kept.txt")));
			var saved = Describe(VirtualOperationManager.Instance.Queue);

			ConfigurationManager.Instance.SaveVirtualQueue(VirtualOperationManager.Instance.OriginalQueue, P("queue.xml"));
			VirtualOperationManager.Instance.LoadQueue(ConfigurationManager.Instance.LoadVirtualQueueConfiguration(P("queue.xml")));

			Assert.Equal(saved, Describe(VirtualOperationManager.Instance.Queue));
			// Confirms the rename is in the compared string, with both of its paths.
			Assert.Contains("RenameFile " + P("src/gone.txt") + " " + P("src/kept.txt"), saved);
		}
	}
}
