/*
 * Runs fcmd.exe as a separate mono process and checks its exit code, its captured standard output
 * and the files it leaves behind in the temporary folder. Each test either writes a queue XML file
 * by hand through Item and WriteQueue, or builds script lines from real operation objects through
 * Line. It then calls Fcmd, which stores the child's stdout in the output field for the assertions
 * that follow. The actions used are create-restore-point, execute, rollback and commit, each given
 * the restore folder and the queue path, plus single operation lines. The expected contents come
 * from the base class's files: src/a.txt holds "new" and dst/a.txt holds "old".
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FineCommander.Core.FileSystem.VirtualOperations;
using Xunit;

namespace FineCommander.Tests
{
	/// <summary>
	/// Starts the built fcmd.exe under mono, as a script does, on a queue file and folders made in
	/// a temporary folder.
	/// </summary>
	public class FcmdTests : TempFolderTest
	{
		/// <summary>
		/// Written as the queue's Id attribute; the tests expect a restore point's backups in a
		/// subfolder of Restore with this name.
		/// </summary>
		private const string QueueId = "11111111-2222-3333-4444-555555555555";
		/// <summary>
		/// Replaced by every Fcmd call, so assertions on it only see the most recent run.
		/// </summary>
		private string output;

		private string Restore { get { return P("restore"); } }
		private string Queue { get { return P("queue.xml"); } }

		private static string Item(string operation, string type, string source, string dest, bool overwrite)
		{
			// Attribute names, opereationType included, are written as they stand; a null source
			// leaves SourcePath out entirely, as for Create and Delete items, whose path goes in
			// DestPath. Recursive is always false and each item gets a fresh Guid id.
			return String.Format("<VirtualItem id=\"{0}\" opereationType=\"{1}\" fileSystemType=\"{2}\" {3}DestPath=\"{4}\" Overwrite=\"{5}\" Recursive=\"false\" />",
				Guid.NewGuid(), operation, type, source == null ? "" : "SourcePath=\"" + source + "\" ", dest, overwrite ? "true" : "false");
		}

		private void WriteQueue(params string[] items)
		{
			// Rewrites the whole file, with the items concatenated inside VirtualItems under the
			// fixed QueueId.
			File.WriteAllText(Queue, "<VirtualQueue Id=\"" + QueueId + "\"><VirtualItems>" + String.Concat(items) + "</VirtualItems></VirtualQueue>");
		}

		/// <summary>
		/// A copy over an existing file, a new folder, a folder copy and a file delete.
		/// </summary>
		private void WriteFourOperations()
		{
			// Only the first item overwrites an existing file, so it is the one whose old content
			// a restore point must keep; with four items the valid rollback numbers are 1-4.
			WriteQueue(Item("Copy", "File", P("src/a.txt"), P("dst/a.txt"), true),
				Item("Create", "Directory", null, P("dst/new"), false),
				Item("Copy", "Directory", P("src/sub"), P("dst/sub"), false),
				Item("Delete", "File", null, P("src/gone.txt"), false));
		}

		private int Fcmd(params string[] args)
		{
			var fcmd = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fcmd.exe");
			// Every argument, the exe path included, is wrapped in double quotes and joined with
			// spaces, so each path arrives as one argument.
			var info = new ProcessStartInfo("mono", String.Join(" ", new[] { fcmd }.Concat(args).Select(a => "\"" + a + "\"")))
			{
				// Redirecting stdout requires shell execution to be off.
				UseShellExecute = false,
				RedirectStandardOutput = true,
				StandardOutputEncoding = System.Text.Encoding.UTF8
			};
			// Mono writes the Czech messages in the locale's encoding.
			info.EnvironmentVariables["LANG"] = "C.UTF-8";
			using (var process = Process.Start(info))
			{
				// All of stdout is read before WaitForExit, so the wait cannot stall on a child
				// blocked writing to a full pipe.
				output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return process.ExitCode;
			}
		}

		[Fact]
		public void NoActionOrTooFewArgumentsPrintsUsage()
		{
			// No arguments, execute with only three arguments, and an unknown action name with
			// four all print the usage line and exit with 255.
			Assert.Equal(255, Fcmd());
			Assert.Contains("fcmd.exe <action> <arguments>", output);
			Assert.Equal(255, Fcmd("execute", Restore, Queue));
			Assert.Contains("fcmd.exe <action> <arguments>", output);
			Assert.Equal(255, Fcmd("exceute", Restore, Queue, "true"));
			Assert.Contains("fcmd.exe <action> <arguments>", output);
		}

		[Fact]
		public void CreateRestorePointBacksUpOverwrittenFile()
		{
			WriteFourOperations();

			// Only the backup's content is checked, not its file name.
			Assert.Equal(0, Fcmd("create-restore-point", Restore, Queue));

			Assert.True(File.Exists(Queue + ".restore"));
			Assert.Contains(Directory.GetFiles(Path.Combine(Restore, QueueId)), f => File.ReadAllText(f) == "old");
		}

		[Fact]
		public void ExecuteRunsQueueAndRemovesRestorePoint()
		{
			WriteFourOperations();

			// After a successful run both the backup folder and the .restore file are gone.
			Assert.Equal(0, Fcmd("execute", Restore, Queue, "true"));

			Assert.Equal("new", File.ReadAllText(P("dst/a.txt")));
			Assert.True(Directory.Exists(P("dst/new")));
			Assert.Equal("s", File.ReadAllText(P("dst/sub/s.txt")));
			Assert.False(File.Exists(P("src/gone.txt")));
			Assert.False(Directory.Exists(Path.Combine(Restore, QueueId)));
			Assert.False(File.Exists(Queue + ".restore"));
		}

		[Fact]
		public void ExecuteRollsBackWhenOperationFails()
		{
			// The second source does not exist, so the run fails after the first copy has already
			// overwritten dst/a.txt.
			WriteQueue(Item("Copy", "File", P("src/a.txt"), P("dst/a.txt"), true),
				Item("Copy", "File", P("src/missing.txt"), P("dst/missing.txt"), false));

			Assert.Equal(255, Fcmd("execute", Restore, Queue, "true"));

			// The Czech message is matched exactly, which is why Fcmd forces a UTF-8 locale and
			// UTF-8 decoding.
			Assert.Contains("Nelze provést frontu operací", output);
			Assert.Equal("old", File.ReadAllText(P("dst/a.txt")));
		}

		[Fact]
		public void RollbackRestoresBackupAndRefusesNumberOutOfRange()
		{
			WriteFourOperations();
			Fcmd("create-restore-point", Restore, Queue);
			// Changing the file after the restore point shows that rollback writes the backup
			// back.
			File.WriteAllText(P("dst/a.txt"), "changed");

			// Four queued items give the range 1-4, so 5 is refused with 255 and a message naming
			// the range.
			Assert.Equal(255, Fcmd("rollback", Restore, Queue, "5"));
			Assert.Contains("Chybné číslo rollback operace 5, není z rozsahu 1-4", output);

			Assert.Equal(0, Fcmd("rollback", Restore, Queue, "1"));
			Assert.Equal("old", File.ReadAllText(P("dst/a.txt")));
			Assert.False(File.Exists(Queue + ".restore"));
		}

		[Fact]
		public void RollbackRecreatesFoldersOfDeletedFolder()
		{
			// The empty leaf folder holds no file, so only a restore point that records folders
			// can bring it back.
			Directory.CreateDirectory(P("src/sub/deep/empty"));
			File.WriteAllText(P("src/sub/deep/d.txt"), "d");
			WriteQueue(Item("Delete", "Directory", null, P("src/sub"), false));
			Fcmd("create-restore-point", Restore, Queue);
			// The test deletes the folder itself, so only rollback is under test.
			Directory.Delete(P("src/sub"), true);

			Assert.Equal(0, Fcmd("rollback", Restore, Queue, "1"));

			Assert.Equal("d", File.ReadAllText(P("src/sub/deep/d.txt")));
			Assert.True(Directory.Exists(P("src/sub/deep/empty")));
		}

		[Fact]
		public void CommitDeletesRestorePoint()
		{
			WriteFourOperations();
			Fcmd("create-restore-point", Restore, Queue);

			Assert.Equal(0, Fcmd("commit", Restore, Queue));

			Assert.False(Directory.Exists(Path.Combine(Restore, QueueId)));
			Assert.False(File.Exists(Queue + ".restore"));
		}

		/// <summary>
		/// Splits an operation's FineCommander script line into fcmd's arguments.
		/// </summary>
		private static string[] Line(VirtualOperation operation)
		{
			// Splits on spaces and drops empty pieces; the first token, such as CopyFile, becomes
			// fcmd's action and the rest its arguments.
			return operation.GenerateBatchOutput(BatchOutput.FineCommander).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		}

		[Fact]
		public void ScriptLinesRunOperations()
		{
			var manager = VirtualOperationManager.Instance;

			// Each line runs as its own process and in this order; the directory move takes
			// src/sub to dst/sub.
			Assert.Equal(0, Fcmd(Line(new CopyFileVirtualOperation(manager, FileAt("src/a.txt"), FileAt("dst/a.txt"), true))));
			Assert.Equal(0, Fcmd(Line(new CreateDirectoryVirtualOperation(manager, P("dst/new")))));
			Assert.Equal(0, Fcmd(Line(new MoveDirectoryVirtualOperation(manager, P("src/sub"), P("dst/sub")))));
			Assert.Equal(0, Fcmd(Line(new DeleteFileVirtualOperation(manager, P("src/gone.txt")))));

			Assert.Equal("new", File.ReadAllText(P("dst/a.txt")));
			Assert.True(Directory.Exists(P("dst/new")));
			Assert.Equal("s", File.ReadAllText(P("dst/sub/s.txt")));
			Assert.False(Directory.Exists(P("src/sub")));
			Assert.False(File.Exists(P("src/gone.txt")));

			// With overwrite false the same copy now meets the existing dst/a.txt, so it fails
			// with 255 and a message naming CopyFile.
			Assert.Equal(255, Fcmd(Line(new CopyFileVirtualOperation(manager, FileAt("src/a.txt"), FileAt("dst/a.txt"), false))));
			Assert.Contains("Nelze provést operaci CopyFile", output);
		}

		[Fact]
		public void ExecuteRunsCopyAndRenames()
		{
			WriteQueue(Item("Copy", "File", P("src/a.txt"), P("dst/c.txt"), false),
				Item("Rename", "File", P("src/gone.txt"), P("src/kept.txt"), false),
				Item("Rename", "Directory", P("src/sub"), P("src/renamed"), false));

			Assert.Equal(0, Fcmd("execute", Restore, Queue, "true"));

			Assert.Equal("new", File.ReadAllText(P("dst/c.txt")));
			Assert.Equal("gone", File.ReadAllText(P("src/kept.txt")));
			Assert.Equal("s", File.ReadAllText(P("src/renamed/s.txt")));
		}
	}
}
