/*
 * Turns queued virtual operations into records that can be written as XML. AddItem copies one
 * operation's identity, kind, paths and flags into a VirtualQueueItem and appends it to Items.
 * VirtualQueueConfiguration is the root element that holds that list under its own Id, and
 * RestorePoint builds one from a queue so that backups can later be matched to items by Id.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using FineCommander.Core.FileSystem;
using FineCommander.Core.FileSystem.VirtualOperations;
namespace FineCommander.Core.Configuration
{
    /// <summary>
    /// A flat snapshot of one operation in which directory objects are reduced to their full-name
    /// strings, so the record can be written to and read back from XML.
    /// </summary>
    public class VirtualQueueItem
    {
        public VirtualQueueItem()
        {
        }

        [XmlAttribute("id")]
        public Guid Id { get; set; }

        [XmlAttribute("opereationType")]
        public VirtualOperationType OperationType { get; set; }

        [XmlAttribute("fileSystemType")]
        public FileSystemType FileSystemType { get; set; }

        [XmlAttribute("SourceDirectory")]
        public string SourceDirectory { get; set; }

        [XmlAttribute("DestDirectory")]
        public string DestDirectory { get; set; }

        [XmlAttribute("SourcePath")]
        public string SourcePath { get; set; }

        [XmlAttribute("DestPath")]
        public string DestPath { get; set; }
        
        [XmlAttribute("Overwrite")]
        public bool Overwrite { get; set; }

        [XmlAttribute("Recursive")]
        public bool Recursive { get; set; }
    }

    [XmlRoot("VirtualQueue", Namespace = "", IsNullable = false)]
    public sealed class VirtualQueueConfiguration
    {
        /// <summary>
        /// Each new instance gets a fresh Id. XmlSerializer runs this constructor and then
        /// overwrites the Id from the attribute, and RestorePoint replaces it with the queue's id.
        /// </summary>
        public VirtualQueueConfiguration()
        {
            Id = Guid.NewGuid();
        }

        [XmlAttribute("Id")]
        public Guid Id { get; set; }

        [XmlArray("VirtualItems")]
        [XmlArrayItem("VirtualItem", typeof (VirtualQueueItem))]
        public List<VirtualQueueItem> Items = new List<VirtualQueueItem>();

        public void AddItem(IVirtualOperation operation)
        {
            VirtualQueueItem item = new VirtualQueueItem();

            // The operation's QueueId becomes this record's Id, which is the key RestorePoint uses
            // to find the backups taken for it.
            item.Id = operation.QueueId;
            item.OperationType = operation.OperationType;
            item.FileSystemType = operation.FileSystemType;
            // A missing directory leaves the string null, and XmlSerializer then omits that
            // attribute.
            if (operation.SourceDirectory != null)
            {
                item.SourceDirectory = operation.SourceDirectory.FullName;
            }
            item.SourcePath = operation.SourcePath;
            if (operation.DestDirectory != null)
            {
                item.DestDirectory = operation.DestDirectory.FullName;
            }
            item.DestPath = operation.DestPath;
            item.Overwrite = operation.Overwrite;
            item.Recursive = operation.Recursive;

            Items.Add(item);
        }
    }
}
