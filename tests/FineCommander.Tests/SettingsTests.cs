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
			var path = Guid.NewGuid().ToString();
			ConfigurationManager.Instance.Load();
			ConfigurationManager.Instance.MainConfig.VirtualQueuePath = path;
			ConfigurationManager.Instance.Save();

			ConfigurationManager.Instance.Load();

			Assert.Equal(path, ConfigurationManager.Instance.MainConfig.VirtualQueuePath);
			Assert.Throws<System.Configuration.ConfigurationErrorsException>(() => ConfigurationManager.Instance.MainConfig.NumberOfPanels = 3);
		}
	}
}
