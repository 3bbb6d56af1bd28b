/*
 * Keeps the application's settings in two places: a "main" section inside the per-user exe
 * configuration file, and two XML files for restore state and the virtual operation queue, kept in
 * the same folder as that configuration file. Load has to run first, because Init, Save and every
 * path helper read exeConfiguration, and the path helpers also read mainConfig for the file names.
 * Load opens the configuration and makes sure a main section exists. It then reads the restore and
 * queue files. Save writes the configuration and then the restore file.
 */
using System;
using System.Configuration;
using System.Xml.Serialization;
using System.IO;

using FineCommander.Core.FileSystem.VirtualOperations;
using FineCommander.Core.FileSystem;
using FineCommander.Core.Exceptions;

namespace FineCommander.Core.Configuration
{
    /// <summary>
    /// Reached only through Instance, because the constructor is private.
    /// </summary>
    public class ConfigurationManager
    {
        /// <summary>
        /// Created on the first read of Instance and reused after that.
        /// </summary>
        private static ConfigurationManager instance;
        private MainConfiguration mainConfig;
        private VirtualQueueConfiguration virtualQueueConfig;
        private RestoreConfiguration restoreConfig;

        /// <summary>
        /// Set by Load; the members that build paths or save read it, so calling them before Load
        /// fails.
        /// </summary>
        private System.Configuration.Configuration exeConfiguration;

        private ConfigurationManager()
        {
        }

        /// <summary>
        /// Creates the single instance on its first call, without any locking.
        /// </summary>
        public static ConfigurationManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ConfigurationManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns an unsaved default section if Load has not yet set one; that section is not
        /// registered with the configuration file.
        /// </summary>
        public MainConfiguration MainConfig
        {
            get 
            {
                if (mainConfig == null)
                {
                    mainConfig = new MainConfiguration();
                }
                return mainConfig;
            }
        }

        public VirtualQueueConfiguration VirtualQueueConfig
        { 
            get 
            {
                if (virtualQueueConfig == null)
                {
                    virtualQueueConfig = new VirtualQueueConfiguration();
                }
                return virtualQueueConfig;
            }
        }

        public RestoreConfiguration RestoreConfig
        {
            get
            {
                if (restoreConfig == null)
                {
                    restoreConfig = new RestoreConfiguration();
                }
                return restoreConfig;
            }
        }

        /// <summary>
        /// Does nothing when a main section already exists. Otherwise it builds one that can be
        /// defined at user level and sets RestorePath to the configuration file's folder. It needs
        /// exeConfiguration to be set.
        /// </summary>
        public void Init()
        {
            if (mainConfig == null)
            {
                mainConfig = new MainConfiguration();
                mainConfig.SectionInformation.AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToLocalUser;
                mainConfig.RestorePath = new FileInfo(exeConfiguration.FilePath).DirectoryName;
            }
        }

        public void Load()
        {
            try
            {
                // PerUserRoamingAndLocal gives the local user-level file, so the main section is
                // written per user rather than into the exe's own config.
                exeConfiguration = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);

                // When the user configuration file does not exist yet, its containing folder is
                // passed to FileSystemUtils.RestoreCompletePath before anything else reads or
                // writes there.
                if (!new FileInfo(exeConfiguration.FilePath).Exists)
                {
                    FileSystemUtils.RestoreCompletePath(new FileInfoEx(exeConfiguration.FilePath).DirectoryName);
                }

                if (!exeConfiguration.HasFile)
                {
                    Init();
                }

                // Replaces whatever Init just created; where the "main" section is not present,
                // Init's section is registered instead, so the loads below and Save have one.
                mainConfig = exeConfiguration.GetSection("main") as MainConfiguration;
                if (mainConfig == null)
                {
                    Init();
                    exeConfiguration.Sections.Add("main", mainConfig);
                }
                // These loads must follow the mainConfig step, because both build their file paths
                // from names stored in mainConfig.
                restoreConfig = LoadRestoreConfiguration();
                virtualQueueConfig = LoadVirtualQueueConfiguration();
            }
            catch (ConfigurationErrorsException ex)
            {
                // Only configuration errors are wrapped here; the two file loads already wrap
                // their own failures in CoreException.
                throw new CoreException(ex);
            }
        }

        /// <summary>
        /// ForceSave makes the section be written even when nothing in it changed, and then the
        /// whole configuration file is saved.
        /// </summary>
        public void Save(ConfigurationSection section)
        {
            if (section == null)
            {
                throw new ArgumentNullException("section");
            }

            try
            {
                section.SectionInformation.ForceSave = true;
                exeConfiguration.Save();
            }
            catch (ConfigurationErrorsException ex)
            {
                throw new CoreException(ex);
            }
        }

        /// <summary>
        /// Writes the configuration file first, then the restore file. If the configuration save
        /// fails, the restore file is left as it was.
        /// </summary>
        public void Save()
        {
            try
            {
                // Rebuilds and registers a main section if none was loaded, so the save below
                // always has one to write.
                if (mainConfig == null)
                {
                    mainConfig = new MainConfiguration();
                    mainConfig.SectionInformation.AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToLocalUser;
                    exeConfiguration.Sections.Add("main", mainConfig);
                }
                mainConfig.SectionInformation.AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToLocalUser;
                mainConfig.SectionInformation.ForceSave = true;
                exeConfiguration.Save();
                SaveRestoreConfiguration(restoreConfig);
            }
            catch (ConfigurationErrorsException ex)
            {
                throw new CoreException(ex);
            }
        }

        public VirtualQueueConfiguration LoadVirtualQueueConfiguration()
        {
            return LoadVirtualQueueConfiguration(Path.Combine(new FileInfo(exeConfiguration.FilePath).DirectoryName, mainConfig.VirtualQueueFilename));
        }

        /// <summary>
        /// A missing file gives an empty configuration rather than an error. Unreadable or
        /// malformed XML, or any other failure, is rethrown as CoreException.
        /// </summary>
        public VirtualQueueConfiguration LoadVirtualQueueConfiguration(string filename)
        {
            try
            {
                if (!File.Exists(filename))
                {
                    return new VirtualQueueConfiguration();
                }
                XmlSerializer serializer = new XmlSerializer(typeof(VirtualQueueConfiguration));
                using (StreamReader reader = new StreamReader(filename))
                {
                    return (VirtualQueueConfiguration)serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                throw new CoreException(ex);
            }
        }

        /// <summary>
        /// Copies the queue's id and each of its items, in order, into a new configuration and
        /// writes it to the default queue file.
        /// </summary>
        public void SaveVirtualQueue(VirtualOperationQueue queue)
        {
            VirtualQueueConfiguration configuration = new VirtualQueueConfiguration();
            configuration.Id = queue.QueueId;
            foreach (VirtualOperation item in queue.Items)
            {
                configuration.AddItem(item);
            }
            SaveVirtualQueueConfiguration(configuration);
        }

        /// <summary>
        /// Same as the overload above, but writes to the given file instead of the default path.
        /// </summary>
        public void SaveVirtualQueue(VirtualOperationQueue queue, string filename)
        {
            VirtualQueueConfiguration configuration = new VirtualQueueConfiguration();
            configuration.Id = queue.QueueId;
            foreach (VirtualOperation item in queue.Items)
            {
                configuration.AddItem(item);
            }
            SaveVirtualQueueConfiguration(configuration, filename);
        }

        public void SaveVirtualQueueConfiguration(VirtualQueueConfiguration configuration)
        {
            SaveVirtualQueueConfiguration(configuration, Path.Combine(new FileInfo(exeConfiguration.FilePath).DirectoryName, mainConfig.VirtualQueueFilename));
        }

        /// <summary>
        /// StreamWriter creates the file or replaces an existing one, so the previous queue
        /// contents are lost. Any failure is wrapped in CoreException.
        /// </summary>
        public void SaveVirtualQueueConfiguration(VirtualQueueConfiguration configuration, string filename)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(VirtualQueueConfiguration));
                using (TextWriter writer = new StreamWriter(filename))
                {
                    serializer.Serialize(writer, configuration);
                }
            }
            catch (Exception ex)
            {
                throw new CoreException(ex);
            }
        }

        /// <summary>
        /// The file is built from the configuration folder and mainConfig.RestoreFilename, and it
        /// is built again on every call.
        /// </summary>
        public string RestoreFilename()
        {
            return Path.Combine(new FileInfo(exeConfiguration.FilePath).DirectoryName, mainConfig.RestoreFilename);
        }

        /// <summary>
        /// Deletes the restore file if it exists and resets the in-memory copy, so a later Save
        /// writes an empty restore state. Delete errors are not wrapped.
        /// </summary>
        public void ClearRestoreConfig()
        {
            if (File.Exists(RestoreFilename()))
            {
                File.Delete(RestoreFilename());
            }
            restoreConfig = new RestoreConfiguration();
        }

        public RestoreConfiguration LoadRestoreConfiguration()
        {
            return LoadRestoreConfiguration(RestoreFilename());
        }

        /// <summary>
        /// Behaves like the queue loader: a missing file gives an empty RestoreConfiguration, and
        /// other failures become CoreException.
        /// </summary>
        public RestoreConfiguration LoadRestoreConfiguration(string filename)
        {
            try
            {
                if (!File.Exists(filename))
                {
                    return new RestoreConfiguration();
                }
                XmlSerializer serializer = new XmlSerializer(typeof(RestoreConfiguration));
                using (StreamReader reader = new StreamReader(filename))
                {
                    return (RestoreConfiguration)serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                throw new CoreException(ex);
            }
        }

        public void SaveRestoreConfiguration(RestoreConfiguration config)
        {
            SaveRestoreConfiguration(config, Path.Combine(new FileInfo(exeConfiguration.FilePath).DirectoryName, mainConfig.RestoreFilename));
        }

        /// <summary>
        /// Overwrites the target file with the serialized restore state. Any failure is wrapped in
        /// CoreException.
        /// </summary>
        public void SaveRestoreConfiguration(RestoreConfiguration config, string filename)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(RestoreConfiguration));
                using (TextWriter writer = new StreamWriter(filename))
                {
                    serializer.Serialize(writer, config);
                }
            }
            catch (Exception ex)
            {
                throw new CoreException(ex);
            }
        }
    }
}
