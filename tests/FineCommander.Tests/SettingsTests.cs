/*
 * Exercises ConfigurationManager's loading and saving of per-user settings. The tests cover a
 * first run after the settings folder is deleted, a value round trip, the panel-count check, and a
 * first run in a separate AppDomain whose config file declares no main section. The settings
 * folder is taken as the directory of RestoreFilename().
 */
using System;
using System.IO;
using FineCommander.Core.Configuration;
using Xunit;

namespace FineCommander.Tests
{
	/// <summary>
	/// The per-user settings, with the "main" section declared in this project's App.config.
	/// </summary>
	public class SettingsTests
	{
		[Fact]
		public void FirstRunCreatesSettingsFolder()
		{
			ConfigurationManager.Instance.Load();
			var folder = Path.GetDirectoryName(ConfigurationManager.Instance.RestoreFilename());
			// Deleting the folder makes the next Load a first run; Save must then create the
			// folder and the restore file.
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}

			ConfigurationManager.Instance.Load();
			ConfigurationManager.Instance.Save();

			Assert.True(File.Exists(ConfigurationManager.Instance.RestoreFilename()));
		}

		[Fact]
		public void SavedValueLoadsBackAndPanelCountIsChecked()
		{
			// A fresh GUID means the reloaded value can only come from this save.
			var path = Guid.NewGuid().ToString();
			ConfigurationManager.Instance.Load();
			ConfigurationManager.Instance.MainConfig.VirtualQueuePath = path;
			ConfigurationManager.Instance.Save();

			ConfigurationManager.Instance.Load();

			Assert.Equal(path, ConfigurationManager.Instance.MainConfig.VirtualQueuePath);
			// Three panels is refused with ConfigurationErrorsException.
			Assert.Throws<System.Configuration.ConfigurationErrorsException>(() => ConfigurationManager.Instance.MainConfig.NumberOfPanels = 3);
		}

		/// <summary>
		/// A first run in an AppDomain whose config file declares no "main" section; the settings
		/// folder, shared with this domain, is removed before and after.
		/// </summary>
		[Fact]
		public void FirstRunWithoutDeclaredSectionSavesSettings()
		{
			ConfigurationManager.Instance.Load();
			var folder = Path.GetDirectoryName(ConfigurationManager.Instance.RestoreFilename());
			var config = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
			File.WriteAllText(config, "<configuration />");
			Directory.Delete(folder, true);
			// The new domain keeps this base directory, and so finds the same assemblies and
			// settings folder, but reads the bare config file.
			var domain = AppDomain.CreateDomain("bare", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
			try
			{
				// LoadAndSave runs in the new domain, whose static singleton is separate from this
				// domain's, and hands the reloaded value back through domain data.
				domain.DoCallBack(LoadAndSave);
				Assert.Equal("saved", domain.GetData("path"));
			}
			finally
			{
				AppDomain.Unload(domain);
				File.Delete(config);
				// Removing the folder again keeps settings written without a main section from
				// reaching later tests.
				Directory.Delete(folder, true);
			}
		}

		private static void LoadAndSave()
		{
			ConfigurationManager.Instance.Load();
			ConfigurationManager.Instance.MainConfig.VirtualQueuePath = "saved";
			ConfigurationManager.Instance.Save();
			ConfigurationManager.Instance.Load();
			AppDomain.CurrentDomain.SetData("path", ConfigurationManager.Instance.MainConfig.VirtualQueuePath);
		}
	}
}
