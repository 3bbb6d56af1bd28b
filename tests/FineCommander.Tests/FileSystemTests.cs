/*
 * Checks file-system helpers directly, without queues: a folder listing under the hidden-items
 * setting, the drive list's change event, size and attribute formatting, file hashing, and the
 * interface test that tells real entries from planned ones. Each test uses the base class's src
 * and dst files.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using FineCommander.Core.Configuration;
using FineCommander.Core.FileSystem;
using FineCommander.Core.FileSystem.Collections;
using FineCommander.Core.Reflection;
using Xunit;

namespace FineCommander.Tests
{
	/// <summary>
	/// Directory listing, drives and the file helpers.
	/// </summary>
	public class FileSystemTests : TempFolderTest
	{
		[Fact]
		public void LoadDirectoryShowsHiddenItemsOnlyWhenSettingIsOn()
		{
			// The dot-prefixed file is the one expected only in the listing taken with hidden
			// items shown.
			File.WriteAllText(P("src/.hidden"), "h");
			// Read-only marks on a file and a folder do not hide them: both stay listed with the
			// setting off.
			File.SetAttributes(P("src/a.txt"), FileAttributes.ReadOnly);
			new DirectoryInfo(P("src/sub")).Attributes |= FileAttributes.ReadOnly;

			// The global setting is toggled between the two loads, so the listings differ only by
			// it.
			ConfigurationManager.Instance.MainConfig.VisibleHiddenAndSystemItems = true;
			var all = FileSystemAPI.LoadDirectory(P("src"));
			ConfigurationManager.Instance.MainConfig.VisibleHiddenAndSystemItems = false;
			var visible = FileSystemAPI.LoadDirectory(P("src"));

			Assert.Equal(new[] { "sub" }, all.Directories.Select(d => d.Name));
			Assert.Equal(new[] { ".hidden", "a.txt", "gone.txt" }, all.Files.Select(f => f.Name).OrderBy(n => n));
			Assert.Equal(new[] { "a.txt", "gone.txt" }, visible.Files.Select(f => f.Name).OrderBy(n => n));
			Assert.Equal(Directory.GetLastWriteTime(P("src/sub")), visible.Directories.Single().DirectoryInfo.LastWriteTime);
		}

		[Fact]
		public void RefreshDrivesRaisesEventOnlyWhenDrivesDiffer()
		{
			var raised = 0;
			FCDrives.ChangedDrivesEventHandler handler = (sender, args) => raised++;
			// A refresh with an empty list, made before subscribing, sets a known starting list.
			FCDrives.Instance.RefreshDrives(new FCDriveList());
			FCDrives.Instance.OnChangedDrives += handler;

			// Going from no drives to the root drive raises the event once; the identical second
			// list raises nothing, so raised ends at 1.
			FCDrives.Instance.RefreshDrives(new FCDriveList { new FCDriveInfo(new DriveInfo("/")) });
			FCDrives.Instance.RefreshDrives(new FCDriveList { new FCDriveInfo(new DriveInfo("/")) });

			FCDrives.Instance.OnChangedDrives -= handler;
			Assert.Equal(1, raised);
		}

		[Fact]
		public void FileHelpersFormatSizesAttributesAndHashes()
		{
			// Invariant culture fixes the decimal point in the formatted sizes.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			File.WriteAllText(P("abc.txt"), "abc");

			Assert.Equal("999.00 B", FileSystemUtils.FormatLength(999));
			// 1536000 bytes gives 1.54 MB: divided by 1000 twice it is 1.536, rounded to two
			// places, whereas dividing by 1024 twice would give about 1.46.
			Assert.Equal("1.54 MB", FileSystemUtils.FormatLength(1536000));
			// Letters come out as R then A whatever the flag order, and the extra bit adds no
			// letter.
			Assert.Equal("RA", FileSystemUtils.FileAttributes(FileAttributes.Archive | FileAttributes.ReadOnly));
			Assert.Equal("RA", FileSystemUtils.FileAttributes(FileAttributes.Archive | FileAttributes.ReadOnly | (FileAttributes)0x80000));
			// The digest is 32 uppercase hex characters; a missing file gives null instead of an
			// exception.
			Assert.Equal("900150983CD24FB0D6963F7D28E17F72", FileSystemUtils.ComputeFileHash(P("abc.txt")));
			Assert.Null(FileSystemUtils.ComputeFileHash(P("missing.txt")));
		}

		[Fact]
		public void HasInterfaceTellsRealEntriesFromPlannedOnes()
		{
			Assert.True(Types.HasInterface(typeof(FCFileInfo), typeof(IFCNormalType)));
			Assert.False(Types.HasInterface(typeof(FCFileInfo), typeof(IFCVirtualType)));
			Assert.True(Types.HasInterface(typeof(FCVirtualDirectoryInfo), typeof(IFCVirtualType)));
		}
	}
}
