/*
 * Defines the object graph that XmlSerializer reads and writes for restore data. A
 * RestoreConfiguration root holds restore points, each restore point holds backed-up file entries
 * and directory entries, and each directory entry holds its own file and directory-name lists.
 * Every list is created by its field initializer, so a new or deserialized object has empty lists
 * rather than null when the XML omits them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FineCommander.Core.Configuration
{
	public class RestorePointBackupFileItemConfiguration
	{
        [XmlAttribute("queueItemId")]
        public Guid QueueItemId;
		/// <summary>
		/// The XML attribute names of the two file names stay as restore files store them.
		/// </summary>
		[XmlAttribute("filename")]
		public string BackupFilename;

		[XmlAttribute("backupFilename")]
		public string OriginalFilename;

        [XmlAttribute("Hash")]
        public string Hash { get; set; }

        [XmlAttribute("Source")]
        public BackupQueueSource QueueSource { get; set; }
	}

    public class RestorePointBackupDirectoryNameItemConfiguration
    {
        [XmlAttribute("queueItemId")]
        public Guid QueueItemId;

        [XmlAttribute("directoryName")]
        public string DirectoryName;
    }

    public class RestorePointBackupDirectoryItemConfiguration
    {
        [XmlAttribute("queueItemId")]
        public Guid QueueItemId;

        [XmlAttribute("filename")]
        public string DirectoryName;

        [XmlAttribute("Source")]
        public BackupQueueSource QueueSource { get; set; }

        /// <summary>
        /// Serialized under the directory entry as a BackupFiles element with one BackupFile child
        /// per item; the XML must use these element names.
        /// </summary>
        [XmlArrayItem("BackupFile", typeof(RestorePointBackupFileItemConfiguration))]
        [XmlArray("BackupFiles")]
        public List<RestorePointBackupFileItemConfiguration> BackupFiles = new List<RestorePointBackupFileItemConfiguration>();

        [XmlArrayItem("BackupDirectory", typeof(RestorePointBackupDirectoryNameItemConfiguration))]
        [XmlArray("BackupDirectories")]
        public List<RestorePointBackupDirectoryNameItemConfiguration> BackupDirectories = new List<RestorePointBackupDirectoryNameItemConfiguration>();
    }

    public sealed class RestorePointConfiguration
    {
        /// <summary>
        /// XmlSerializer calls this constructor before reading attributes, so a loaded point keeps
        /// the Id from its XML. A point made in code, or read from XML without an Id attribute,
        /// gets a fresh Guid.
        /// </summary>
        public RestorePointConfiguration()
        {
            Id = Guid.NewGuid();
        }

        [XmlAttribute("Id")]
        public Guid Id { get; set; }

        [XmlAttribute("Directory")]
        public string Directory { get; set; }

        [XmlElement("VirtualQueue")]
        public VirtualQueueConfiguration VirtualQueue { get; set; }

        [XmlArray("Files")]
        [XmlArrayItem("File", typeof(RestorePointBackupFileItemConfiguration))]
        public List<RestorePointBackupFileItemConfiguration> Files = new List<RestorePointBackupFileItemConfiguration>();

        [XmlArrayItem("Directory", typeof(RestorePointBackupDirectoryItemConfiguration))]
        [XmlArray("Directories")]
        public List<RestorePointBackupDirectoryItemConfiguration> Directories = new List<RestorePointBackupDirectoryItemConfiguration>();
    }

    [XmlRoot("RestoreConfiguration", Namespace = "", IsNullable = false)]
    public sealed class RestoreConfiguration
    {
        [XmlAttribute("Current")]
        public Guid Current { get; set; }

        /// <summary>
        /// Appends without checking Id, so adding the same point twice stores it twice; Current is
        /// left unchanged.
        /// </summary>
        public void AddItem(RestorePointConfiguration restorePoint)
        {
            Items.Add(restorePoint);
        }

        [XmlArray("RestorePoints")]
        [XmlArrayItem("RestorePoint", typeof(RestorePointConfiguration))]
        public List<RestorePointConfiguration> Items = new List<RestorePointConfiguration>();
    }
}
