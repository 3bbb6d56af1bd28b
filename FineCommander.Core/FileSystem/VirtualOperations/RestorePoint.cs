/*
 * Snapshots whatever a queue of virtual operations could destroy so that it can be put back later.
 * The constructor flattens the queue into a VirtualQueueConfiguration and fixes a backup folder at
 * restorePath\<queue id>. Create copies at-risk files into that folder, names each copy by its
 * content hash and records it, optionally saving the record to the global restore configuration or
 * to a separate file. Rollback replays those records for queue items up to a chosen operation,
 * Commit or Clean removes the backups, and LoadConfiguration reloads a record written by the
 * file-based Create.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FineCommander.Core.Configuration;
namespace FineCommander.Core.FileSystem.VirtualOperations
{
    public class RestorePoint
    {
        private readonly VirtualOperationQueue queue;
        /// <summary>
        /// Holds the backup records. It is not readonly because LoadConfiguration swaps in a record
        /// read from disk.
        /// </summary>
        private RestorePointConfiguration configuration;
        private readonly Guid virtualQueueId;
        private readonly string restorePath;
        /// <summary>
        /// Set only by the file-based Create. Clean deletes this file, and while the field is null
        /// File.Exists returns false, so no file is deleted.
        /// </summary>
        private string configFilename;

        public RestorePoint(VirtualOperationQueue queue, Guid virtualQueueId, string restorePath)
        {
            this.queue = queue;
            this.virtualQueueId = virtualQueueId;
            this.restorePath = restorePath;
            configuration = new RestorePointConfiguration();
            VirtualQueueConfiguration virtualQueueConfiguration = new VirtualQueueConfiguration();
            // Flattening happens at construction, so operations added to the queue later are not
            // covered by this restore point.
            foreach(VirtualOperation operation in queue.Items)
            {
                virtualQueueConfiguration.AddItem(operation);
            }
            // Each queue gets its own subfolder, for example restorePath D:\rp gives D:\rp\<id>.
            configuration.Directory = Path.Combine(restorePath, virtualQueueId.ToString());
            configuration.VirtualQueue = virtualQueueConfiguration;
            // The record's queue takes the supplied id instead of the random one its constructor
            // made.
            configuration.VirtualQueue.Id = virtualQueueId;
        }

        public void Create(bool saveConfig)
        {
            // All backup copies are made before anything is saved, and an exception during backup
            // skips the save.
            BackupQueueItems();
            if (saveConfig)
            {
                // Registers the record in the global restore configuration and marks it as current
                // before saving all settings.
                ConfigurationManager.Instance.RestoreConfig.AddItem(configuration);
                ConfigurationManager.Instance.RestoreConfig.Current = configuration.Id;
                ConfigurationManager.Instance.Save();
            }
        }

        public void Create(bool saveConfig, string configFilename)
        {
            this.configFilename = configFilename;
            BackupQueueItems();
            if (saveConfig)
            {
                // Writes a standalone RestoreConfiguration holding exactly this one record, which
                // is the shape LoadConfiguration expects when it reads the first item.
                RestoreConfiguration restoreConfiguration = new RestoreConfiguration();
                restoreConfiguration.AddItem(configuration);
                ConfigurationManager.Instance.SaveRestoreConfiguration(restoreConfiguration, configFilename);
            }
        }

        /// <summary>
        /// Restores every queue item in order, from the first up to and including the one whose Id
        /// equals the given operation's QueueId. If no item matches, all items are restored.
        /// </summary>
        public void Rollback(VirtualOperation virtualQueueItem)
        {
            if(configuration == null)
            {
                throw new ArgumentNullException("restorePoint");
            }
            RestoreQueueItems(virtualQueueItem);
        }

        /// <summary>
        /// Commit only cleans up and restores nothing.
        /// </summary>
        public void Commit()
        {
            Clean();
        }

        public void Clean()
        {
            // Removes the whole backup folder recursively, then the standalone config file if one
            // was written.
            if(Directory.Exists(configuration.Directory))
            {
                Directory.Delete(configuration.Directory, true);
            }
            if(File.Exists(configFilename))
            {
                File.Delete(configFilename);
            }
        }

        private void RestoreFile(VirtualQueueItem queueItem, RestorePointBackupFileItemConfiguration backupItem, string filename)
        {
            if(queueItem == null)
            {
                throw new ArgumentNullException("queueItem");
            }
            if(backupItem == null)
            {
                throw new ArgumentNullException("backupItem");
            }
            // If the backup exists and the current file hashes to the recorded value, the file
            // already holds the backed-up content and no copy is made.
            if(File.Exists(backupItem.BackupFilename))
            {
                string hash = FileSystemUtils.ComputeFileHash(filename);
                if(hash == backupItem.Hash)
                {
                    return;
                }
            }
            string directory = new FileInfoEx(filename).DirectoryName;
            // Recreates the full parent path first, because a moved or deleted directory may have
            // taken the file's folder with it.
            FileSystemUtils.RestoreCompletePath(directory);

            // Overwrite is true so that the file's current version is replaced by the backup.
            FileSystemAPI.CopyFile(new FCFileInfo(new FileInfo(backupItem.BackupFilename)), new FCFileInfo(new FileInfo(filename)), true);
        }

        private void RestoreDirectoryName(VirtualQueueItem queueItem, RestorePointBackupDirectoryNameItemConfiguration backupItem)
        {
            if(queueItem == null)
            {
                throw new ArgumentNullException("queueItem");
            }
            if(backupItem == null)
            {
                throw new ArgumentNullException("backupItem");
            }
            // Only the path of a subdirectory is recorded, so restoring it means recreating the
            // folder. Its files come back through the file records.
            FileSystemUtils.RestoreCompletePath(backupItem.DirectoryName);
        }

        private void RestoreDirectory(VirtualQueueItem queueItem, RestorePointBackupDirectoryItemConfiguration backupItem, string path)
        {
            if(queueItem == null)
            {
                throw new ArgumentNullException("queueItem");
            }
            if(backupItem == null)
            {
                throw new ArgumentNullException("backupItem");
            }
            // The top folder is recreated even if it held no files.
            if(!Directory.Exists(backupItem.DirectoryName))
            {
                Directory.CreateDirectory(backupItem.DirectoryName);
            }
            // Each file returns to its own recorded path, held in OriginalFilename, whichever side
            // it was backed up from.
            foreach(RestorePointBackupFileItemConfiguration item in backupItem.BackupFiles)
            {
                switch(backupItem.QueueSource)
                {
                    case BackupQueueSource.Source:
                        RestoreFile(queueItem, item, item.OriginalFilename);
                        break;

                    case BackupQueueSource.Destination:
                        RestoreFile(queueItem, item, item.OriginalFilename);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            // Names are replayed after the files because RestoreFile already builds every folder
            // that contains a file. This pass recreates the folders that were empty.
            foreach(RestorePointBackupDirectoryNameItemConfiguration item in backupItem.BackupDirectories)
            {
                RestoreDirectoryName(queueItem, item);
            }
        }

        private void RestoreQueueItems(VirtualOperation virtualQueueItem)
        {
            // Within each item, the file records are restored before the directory records.
            foreach(VirtualQueueItem item in configuration.VirtualQueue.Items)
            {
                IEnumerable<RestorePointBackupFileItemConfiguration> backupFileItems =
                    configuration.Files.Where(x => x.QueueItemId == item.Id);
                foreach(RestorePointBackupFileItemConfiguration backupItem in backupFileItems)
                {
                    switch(backupItem.QueueSource)
                    {
                        case BackupQueueSource.Source:
                            // For a file record the target comes from the queue item, SourcePath
                            // or DestPath depending on the side, which is the same path
                            // BackupQueueItems copied from.
                            RestoreFile(item, backupItem, item.SourcePath);
                            break;

                        case BackupQueueSource.Destination:
                            RestoreFile(item, backupItem, item.DestPath);
                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                IEnumerable<RestorePointBackupDirectoryItemConfiguration> backupDirectoryItems =
                    configuration.Directories.Where(x => x.QueueItemId == item.Id);
                foreach(RestorePointBackupDirectoryItemConfiguration backupItem in backupDirectoryItems)
                {
                    switch(backupItem.QueueSource)
                    {
                        case BackupQueueSource.Source:
                            // Directory records take the same path by side, but RestoreDirectory
                            // sends each file back to its own OriginalFilename.
                            RestoreDirectory(item, backupItem, item.SourcePath);
                            break;

                        case BackupQueueSource.Destination:
                            RestoreDirectory(item, backupItem, item.DestPath);
                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                // The check runs after the item has been restored, so the matching operation's own
                // backups are included.
                if(item.Id == virtualQueueItem.QueueId)
                {
                    break;
                }
            }
        }

        private void BackupFile(ICollection<RestorePointBackupFileItemConfiguration> backupItems, VirtualQueueItem queueItem, BackupQueueSource queueSource, string filename)
        {
            if(backupItems == null)
            {
                throw new ArgumentNullException("backupItems");
            }
            // A missing file is skipped silently, so no record exists for it and Rollback has
            // nothing to put back.
            if(!File.Exists(filename))
                return;
            string hash = FileSystemUtils.ComputeFileHash(filename);
            // The backup is named by content hash alone, so two files with equal content share one
            // backup file. Each still gets its own record with its own OriginalFilename.
            string backupFilename = Path.Combine(configuration.Directory, hash);
            FileSystemAPI.CopyFile(new FCFileInfo(new FileInfo(filename)), new FCFileInfo(new FileInfo(backupFilename)), true);
            RestorePointBackupFileItemConfiguration item = new RestorePointBackupFileItemConfiguration();
            item.BackupFilename = backupFilename;
            item.OriginalFilename = filename;
            item.Hash = hash;
            item.QueueItemId = queueItem.Id;
            item.QueueSource = queueSource;
            backupItems.Add(item);
        }

        /// <summary>
        /// Records only the directory path so the folder can be recreated; nothing is copied.
        /// </summary>
        private void BackupDirectoryName(ICollection<RestorePointBackupDirectoryNameItemConfiguration> backupItems, VirtualQueueItem queueItem, BackupQueueSource queueSource, string directoryName)
        {
            if(backupItems == null)
            {
                throw new ArgumentNullException("backupItems");
            }
            RestorePointBackupDirectoryNameItemConfiguration item = new RestorePointBackupDirectoryNameItemConfiguration();
            item.DirectoryName = directoryName;
            item.QueueItemId = queueItem.Id;
            backupItems.Add(item);
        }

        private void BackupDirectory(ICollection<RestorePointBackupDirectoryItemConfiguration> backupItems, VirtualQueueItem queueItem, BackupQueueSource queueSource, string path)
        {
            // The record is added even when the path is missing, in which case it has no files.
            RestorePointBackupDirectoryItemConfiguration item = new RestorePointBackupDirectoryItemConfiguration();
            item.DirectoryName = path;
            item.QueueItemId = queueItem.Id;
            item.QueueSource = queueSource;
            backupItems.Add(item);
            if(!Directory.Exists(path))
                return;
            // AllDirectories flattens the whole tree into this one record. For example, D:\d
            // containing D:\d\s\f.txt gives one file entry for D:\d\s\f.txt and one name entry for
            // D:\d\s.
            string[] files = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories);
            foreach(string filename in files)
            {
                BackupFile(item.BackupFiles, queueItem, queueSource, filename);
            }
            string[] subDirectories = Directory.GetDirectories(path, "*.*", SearchOption.AllDirectories);
            foreach(string name in subDirectories)
            {
                BackupDirectoryName(item.BackupDirectories, queueItem, queueSource, name);
            }
        }

        private void BackupQueueItems()
        {
            if(configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }
            // The backup folder is emptied first, so creating again for the same queue id discards
            // earlier copies.
            if(Directory.Exists(configuration.Directory))
            {
                Directory.Delete(configuration.Directory, true);
            }
            Directory.CreateDirectory(configuration.Directory);
            // Each item is backed up against the disk as it is now, not as earlier items in the
            // queue would leave it.
            foreach(VirtualQueueItem item in configuration.VirtualQueue.Items)
            {
                switch(item.FileSystemType)
                {
                    case FileSystemType.File:
                        switch(item.OperationType)
                        {
                            case VirtualOperationType.Create:
                                // Noting on restore point, no need for restore
                                break;

                            case VirtualOperationType.Modify:
                                // Noting on restore point, no need for restore
                                break;

                            case VirtualOperationType.Delete:
                                // A delete keeps its target in DestPath, so that side is the one
                                // copied.
                                BackupFile(configuration.Files, item, BackupQueueSource.Destination, item.DestPath);
                                break;

                            case VirtualOperationType.Copy:
                                // A copy can lose data only by overwriting, so the destination is
                                // backed up only when it already exists.
                                if(File.Exists(item.DestPath))
                                {
                                    BackupFile(configuration.Files, item, BackupQueueSource.Destination, item.DestPath);
                                }
                                break;

                            case VirtualOperationType.Move:
                                // A move backs up the source it takes away, and also the
                                // destination when that would be overwritten. For example, moving
                                // a.txt onto an existing b.txt records a Source copy of a.txt and
                                // a Destination copy of b.txt.
                                BackupFile(configuration.Files, item, BackupQueueSource.Source, item.SourcePath);
                                if(File.Exists(item.DestPath))
                                {
                                    BackupFile(configuration.Files, item, BackupQueueSource.Destination, item.DestPath);
                                }
                                break;

                            case VirtualOperationType.Rename:
                                // A rename is backed up exactly like a move.
                                BackupFile(configuration.Files, item, BackupQueueSource.Source, item.SourcePath);
                                if(File.Exists(item.DestPath))
                                {
                                    BackupFile(configuration.Files, item, BackupQueueSource.Destination, item.DestPath);
                                }
                                break;

                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                        break;
                    case FileSystemType.Directory:
                        switch(item.OperationType)
                        {
                            case VirtualOperationType.Create:
                                // Noting on restore point, no need for restore
                                break;

                            case VirtualOperationType.Modify:
                                // Noting on restore point, no need for restore
                                break;

                            case VirtualOperationType.Delete:
                                BackupDirectory(configuration.Directories, item, BackupQueueSource.Destination, item.DestPath);
                                break;

                            case VirtualOperationType.Copy:
                                if(Directory.Exists(item.DestPath))
                                {
                                    BackupDirectory(configuration.Directories, item, BackupQueueSource.Destination, item.DestPath);
                                }
                                break;

                            case VirtualOperationType.Move:
                                // Directory moves and renames follow the same rule as files, but
                                // copy the whole tree on each side.
                                BackupDirectory(configuration.Directories, item, BackupQueueSource.Source, item.SourcePath);
                                if(Directory.Exists(item.DestPath))
                                {
                                    BackupDirectory(configuration.Directories, item, BackupQueueSource.Destination, item.DestPath);
                                }
                                break;

                            case VirtualOperationType.Rename:
                                BackupDirectory(configuration.Directories, item, BackupQueueSource.Source, item.SourcePath);
                                if(Directory.Exists(item.DestPath))
                                {
                                    BackupDirectory(configuration.Directories, item, BackupQueueSource.Destination, item.DestPath);
                                }
                                break;

                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                        break;

                    // Drive items have nothing to back up.
                    case FileSystemType.Drive:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public void LoadConfiguration(string configFilename)
        {
            RestoreConfiguration restoreConfiguration = ConfigurationManager.Instance.LoadRestoreConfiguration(configFilename);
            // Takes the first record, which matches the single-record file that the file-based
            // Create writes.
            configuration = restoreConfiguration.Items[0];
        }
    }
}
