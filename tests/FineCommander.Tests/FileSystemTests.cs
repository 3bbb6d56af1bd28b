using System.IO;
using System.Linq;
using FineCommander.Core.Configuration;
using FineCommander.Core.FileSystem;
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
			File.WriteAllText(P("src/.hidden"), "h");

			ConfigurationManager.Instance.MainConfig.VisibleHiddenAndSystemItems = true;
			var all = FileSystemAPI.LoadDirectory(P("src"));
			ConfigurationManager.Instance.MainConfig.VisibleHiddenAndSystemItems = false;
			var visible = FileSystemAPI.LoadDirectory(P("src"));

			Assert.Equal(new[] { "sub" }, all.Directories.Select(d => d.Name));
			Assert.Equal(new[] { ".hidden", "a.txt", "gone.txt" }, all.Files.Select(f => f.Name).OrderBy(n => n));
			Assert.Equal(new[] { "a.txt", "gone.txt" }, visible.Files.Select(f => f.Name).OrderBy(n => n));
		}
	}
}
