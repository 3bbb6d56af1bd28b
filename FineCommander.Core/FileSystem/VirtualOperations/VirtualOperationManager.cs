/*
 * Keeps the single queue of pending virtual file operations, plus a cache of virtual directory
 * views that show how folders will look once the queue runs. AddOperation checks a new operation
 * against entries already in those views, enqueues it, and adds placeholder file or folder entries
 * to the affected source and target views; DiscardOperation removes them again. Execute runs the
 * queue from the head, optionally under a restore point. LoadQueue, Load, Save and Batch move the
 * queue to and from queue files and scripts. OnChangeQueue subscribers are told when an operation
 * is added or the queue is cleared.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using FineCommander.Core.Configuration;
using FineCommander.Core.Exceptions;

namespace FineCommander.Core.FileSystem.VirtualOperations
{
    public class VirtualOperationManager
    {               
        /// <summary>
        /// Extension for saved queue files. It is also appended to a batch file's full name to form
        /// that script's rollback queue file.
        /// </summary>
        private const string VirtualFileExt = ".vtq";        

        /// <summary>
        /// The live queue. Queue hands out copies of it, while OriginalQueue and Execute work on
        /// this instance.
        /// </summary>
        private readonly VirtualOperationQueue queue = new VirtualOperationQueue();
        /// <summary>
        /// Maps a directory path ending in a backslash to its cached FCVirtualDirectoryInfo.
        /// Entries are added by GetVirtualDirectory and GetDirectory and stay until Clear empties
        /// the map.
        /// </summary>
        private readonly Hashtable directories = new Hashtable();         

        /// <summary>
        /// Private, so the only instance is the one created by Instance.
        /// </summary>
        private VirtualOperationManager() 
        {            
        }      
                                      
        /// <summary>
        /// Returns virtual directory, creating it when missing
        /// </summary>
        public FCVirtualDirectoryInfo GetVirtualDirectory(IFCDirectoryInfo fcDirectoryInfo)
        {
            // Always passes add as true, so the callers in AddOperation and checkOperation never
            // receive null.
            return GetVirtualDirectory(fcDirectoryInfo, true);
        }
        
        /// <summary>
        /// With add set to false, a missing entry yields null and nothing is cached.
        /// </summary>
        public FCVirtualDirectoryInfo GetVirtualDirectory(IFCDirectoryInfo fcDirectoryInfo, bool add)
        {
            if (fcDirectoryInfo == null)
                throw new ArgumentNullException("fcDirectoryInfo");

            string path = fcDirectoryInfo.FullName;
            // Normalises the key to end in a backslash, so "C:\Temp" and "C:\Temp\" share one
            // entry. FullName must be non-empty for the last-character test.
            if (path[path.Length - 1] != '\\')
                path = path + '\\';
            var result = (FCVirtualDirectoryInfo)directories[path];
            if (result == null)
            {
                if (add)
                {
                    // The new view wraps a fresh directory object built from the given
                    // DirectoryInfo, not the caller's own instance.
                    result = new FCVirtualDirectoryInfo(new FCDirectoryInfo(DirectoryInfoEx.Create(fcDirectoryInfo.DirectoryInfo)));
                    directories.Add(path, result);
                }
            }
            
            return result; 
        }

        /// <summary>
        /// Returns directory referenced by the directory's virtual operation or null
        /// </summary>
        public DirectoryInfoEx GetVirtualDirectoryByOperation(IFCDirectoryInfo fcDirectoryInfo)
        {
            if (fcDirectoryInfo == null)
                throw new ArgumentNullException("fcDirectoryInfo");

            // A directory with no operation, which is an ordinary on-disk entry, yields null.
            IVirtualOperation operation = fcDirectoryInfo.Operation;
            if (operation == null)
                return null;

            switch (operation.OperationType)
            {
                case VirtualOperationType.Create:
                    // A Create operation has no source on disk to read.
                    return null;
                case VirtualOperationType.Delete:
                    // Every other known kind points at SourcePath, the directory the operation
                    // reads from.
                    return new DirectoryInfoEx(operation.SourcePath);
                case VirtualOperationType.Copy:
                    return new DirectoryInfoEx(operation.SourcePath);
                case VirtualOperationType.Move:
                    return new DirectoryInfoEx(operation.SourcePath);
                case VirtualOperationType.Modify:
                    return new DirectoryInfoEx(operation.SourcePath);
                case VirtualOperationType.Rename:
                    return new DirectoryInfoEx(operation.SourcePath);
                default:
                    // Any other enum value throws.
                    throw new ArgumentOutOfRangeException();
            }
        } 

        /// <summary>
        /// Return virtual directory or null
        /// </summary>        
        public IFCDirectoryInfo GetDirectory(IFCDirectoryInfo fcDirectoryInfo)
        {
            if (fcDirectoryInfo == null)
                throw new ArgumentNullException("fcDirectoryInfo");

            IFCDirectoryInfo result = null;
            var virtualInfo = GetVirtualDirectoryByOperation(fcDirectoryInfo);
            if (virtualInfo != null)
            {
                // When the source still exists, its current contents are loaded and presented
                // under the caller's path.
                if (System.IO.Directory.Exists(virtualInfo.FullName))
                {
                    result = FCVirtualDirectoryInfo.Create(fcDirectoryInfo.FullName, FileSystemAPI.LoadDirectory(virtualInfo.FullName));

                    string path = fcDirectoryInfo.FullName;
                    if (path[path.Length - 1] != '\\')
                        path = path + '\\';

                    // The loaded view is cached only when no entry exists under that key. An
                    // existing cached view is kept, even though the newly loaded one is the value
                    // returned.
                    var info = (FCVirtualDirectoryInfo)directories[path];
                    if (info == null)
                    {
                        directories.Add(path, result);                        
                    }                
                }
                else
                {
                    // When the source is gone, the result is a wrapper of that path with nothing
                    // loaded, and it is not cached.
                    result = new FCVirtualDirectoryInfo(new DirectoryInfoEx(virtualInfo.FullName));
                }

            }
            
            return result;            
        }        

        public VirtualOperationQueue Queue
        {
            // Returns a clone, so changes made through it leave the live queue untouched.
            get { return queue.Clone(); }
        }

        /// <summary>
        /// The live queue itself. Changes made through it bypass AddOperation and raise no event.
        /// </summary>
        public VirtualOperationQueue OriginalQueue { get { return queue; } }
        

        public delegate void ChangeQueueEventHandler(object sender, EventArgs args);
        public event ChangeQueueEventHandler OnChangeQueue;

        public void AddOperation(VirtualOperation operation)
        {           
            // Throws CoreException before anything is queued when the new operation clashes with
            // an entry from an earlier one.
            checkOperation(operation);

            queue.Add(operation);
            // A QueueId set before the call, such as the one LoadQueue assigns from the saved item,
            // is kept.
            if (operation.QueueId == Guid.Empty)
                operation.QueueId = operation.Id;

            // Placeholder entries. Which ones are filled depends on the operation and item type.
            FCVirtualDirectoryInfo sourceInfo = null;
            FCVirtualDirectoryInfo destInfo = null;
            FCVirtualFileInfo fileInfo = null;
            FCVirtualDirectoryInfo directory = null;

            switch (operation.OperationType)
            {
                // Create adds a new folder entry to the target folder's view.
                case VirtualOperationType.Create:
                    destInfo = GetVirtualDirectory(operation.DestDirectory);
                    directory = new FCVirtualDirectoryInfo(operation, destInfo.DirectoryInfo);
                    operation.SetDestVirtualDirectoryInfo(directory);
                    UpdateDirectoryInfo(destInfo, directory);

                    break;
                case VirtualOperationType.Delete:
                    // Delete and Copy each add one entry, tied to the operation, to the target
                    // folder's view. That entry is what checkOperation later finds at the path.
                    destInfo = GetVirtualDirectory(operation.DestDirectory);                              
                    switch (operation.FileSystemType)
                    {
                        case FileSystemType.File:
                            fileInfo = new FCVirtualFileInfo(operation, destInfo);
                            operation.SetDestVirtualFileInfo(fileInfo);
                            UpdateDirectoryInfo(destInfo, fileInfo);
                            break;
                        case FileSystemType.Directory:
                            directory = new FCVirtualDirectoryInfo(operation, destInfo.DirectoryInfo);
                            operation.SetDestVirtualDirectoryInfo(directory);
                            UpdateDirectoryInfo(destInfo, directory);                            
                            break;
                        case FileSystemType.Drive:
                            throw new NotImplementedException();
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                case VirtualOperationType.Copy:
                    destInfo = GetVirtualDirectory(operation.DestDirectory);
                    switch (operation.FileSystemType)
                    {
                        case FileSystemType.File:
                            fileInfo = new FCVirtualFileInfo(operation, destInfo);
                            operation.SetDestVirtualFileInfo(fileInfo);
                            UpdateDirectoryInfo(destInfo, fileInfo);
                            break;
                        case FileSystemType.Directory:
                            directory = new FCVirtualDirectoryInfo(operation, destInfo.DirectoryInfo);
                            operation.SetDestVirtualDirectoryInfo(directory);
                            UpdateDirectoryInfo(destInfo, directory);                                                        
                            break;
                        case FileSystemType.Drive:
                            throw new NotImplementedException();
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                case VirtualOperationType.Move:
                    // Move touches two views: it adds an entry in the source folder's view and
                    // another in the target's, both tied to the same operation.
                    sourceInfo = GetVirtualDirectory(operation.SourceDirectory);
                    destInfo = GetVirtualDirectory(operation.DestDirectory);
                    switch (operation.FileSystemType)
                    {
                        case FileSystemType.File:
                            fileInfo = new FCVirtualFileInfo(operation, sourceInfo);
                            operation.SetSourceVirtualFileInfo(fileInfo);
                            UpdateDirectoryInfo(sourceInfo, fileInfo);

                            fileInfo = new FCVirtualFileInfo(operation, destInfo);
                            operation.SetDestVirtualFileInfo(fileInfo);
                            UpdateDirectoryInfo(destInfo, fileInfo);
                            break;
                        case FileSystemType.Directory:
                            directory = new FCVirtualDirectoryInfo(operation, sourceInfo.DirectoryInfo);
                            operation.SetSourceVirtualDirectoryInfo(directory);
                            UpdateDirectoryInfo(sourceInfo, directory);                            
                            
                            directory = new FCVirtualDirectoryInfo(operation, destInfo.DirectoryInfo);
                            operation.SetDestVirtualDirectoryInfo(directory);
                            UpdateDirectoryInfo(destInfo, directory);                            
                            break;
                        case FileSystemType.Drive:
                            throw new NotImplementedException();
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                // Modify and Rename are queued but add no entries to any view.
                case VirtualOperationType.Modify:                    
                    break;
                case VirtualOperationType.Rename:                    

                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Raised only after the entries are in place. An exception thrown earlier in the
            // method skips it.
            if (OnChangeQueue != null)
            {
                OnChangeQueue(this, new EventArgs());
            }
        }                        

        /// <summary>
        /// Replaces the entry that has the same FullName, or appends one if none matches, so a
        /// later operation on a path shadows the earlier entry in the view.
        /// </summary>
        private void UpdateDirectoryInfo(IFCDirectoryInfo directoryInfo, FCVirtualFileInfo virtualFileInfo)
        {
            if (directoryInfo == null)
                throw new ArgumentNullException("directoryInfo");

            // The == comparison is ordinal and case-sensitive, so paths that differ only in case
            // count as distinct entries.
            int pos = directoryInfo.Files.FindIndex(x => x.FullName == virtualFileInfo.FullName);
            if (pos == -1)
            {
                directoryInfo.Files.Add(virtualFileInfo);
            }
            else
            {
                directoryInfo.Files[pos] = virtualFileInfo;
            }
        }         

        /// <summary>
        /// Applies the same replace-or-append rule to folder entries in Directories.
        /// </summary>
        private void UpdateDirectoryInfo(IFCDirectoryInfo directoryInfo, IFCDirectoryInfo virtualDirectoryInfo)
        {
            if (directoryInfo == null)
                throw new ArgumentNullException("directoryInfo");
            
            int pos = directoryInfo.Directories.FindIndex(x => x.FullName == virtualDirectoryInfo.FullName);
            if (pos == -1)
            {
                directoryInfo.Directories.Add(virtualDirectoryInfo);
            }
            else
            {
                directoryInfo.Directories[pos] = virtualDirectoryInfo;
            }
        }      
        
        /// <summary>
        /// Check if operation can be put in queue
        /// </summary>
        /// <param name="operation"></param>
        private void checkOperation(VirtualOperation operation)
        {
            // When the queue is empty, nothing can clash and every operation is accepted.
            if (queue == null || queue.Items.Count == 0)
                return;

            bool isSource;
            switch (operation.OperationType)
            {
                // Create and Delete are checked at their target path.
                case VirtualOperationType.Create:
                case VirtualOperationType.Delete:
                    isSource = false;                    
                    break;
                // Copy, Move and Rename are checked at the path they read from.
                case VirtualOperationType.Copy:
                case VirtualOperationType.Move:
                case VirtualOperationType.Rename:
                    isSource = true;
                    break;                
                case VirtualOperationType.Modify:
                    // Modify is never checked.
                    return;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            IVirtualOperation operationInfo = null;

            if (isSource)
            {
                // Uses the adding overload, so the check itself caches a view of the source
                // folder.
                var directoryInfo = GetVirtualDirectory(operation.SourceDirectory);
                switch (operation.FileSystemType)
                {
                    case FileSystemType.File:
                        var fileInfo = directoryInfo.Files.Find(x => x.FullName == operation.SourcePath);
                        // No entry at that path means no earlier operation has touched it, so the
                        // new operation is accepted.
                        if (fileInfo == null)
                        {
                            return;                            
                        }
                        operationInfo = fileInfo.Operation;
                        break;
                    case FileSystemType.Directory:
                        var subDirectoryInfo = directoryInfo.Directories.Find(x => x.FullName == operation.SourcePath);
                        if (subDirectoryInfo == null)
                        {                            
                            return;
                        }
                        operationInfo = subDirectoryInfo.Operation;
                        break;                    
                    case FileSystemType.Drive:
                        // Drive operations are not checked.
                        return;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                
            }
            else
            {
                // Likewise caches a view of the target folder as a side effect.
                var destDirInfo = GetVirtualDirectory(operation.DestDirectory);

                switch (operation.FileSystemType)
                {
                    case FileSystemType.File:
                        var destFileInfo = destDirInfo.Files.Find(x => x.FullName == operation.DestPath);                        
                        if (destFileInfo == null)
                        {                            
                            return;
                        }
                        operationInfo = destFileInfo.Operation;
                        break;
                    case FileSystemType.Directory:
                        var destSubDirInfo = destDirInfo.Directories.Find(x => x.FullName == operation.DestPath);                        
                        if (destSubDirInfo == null)
                        {                            
                            return;
                        }
                        operationInfo = destSubDirInfo.Operation;
                        break;
                    case FileSystemType.Drive:
                        return;
                    default:
                        throw new ArgumentOutOfRangeException();
                }                
            }

            // A real entry has no operation. Bitwise test: it matches when the existing entry's
            // type shares a bit with Delete, Move or Rename. This relies on those enum values being
            // separate flags.
            if (operationInfo != null && (operationInfo.OperationType & (VirtualOperationType.Delete | VirtualOperationType.Move | VirtualOperationType.Rename))
                != 0)
            {
                // For example, a Copy whose source path already carries an entry from a queued
                // Move is refused here.
                throw new CoreException("This operation can not be set!");
            }
        }        

        /// <summary>
        /// Odstraní virtuální operaci z directories
        /// </summary>
        /// <param name="operation"></param>
        public void DiscardOperation(IVirtualOperation operation)
        {
            // Walks every cached view, because one operation can have entries in two of them, as
            // Move does.
            foreach (FCVirtualDirectoryInfo virtualInfo in directories.Values)
            {
                // Matches by reference to the operation object. Matches are collected first so the
                // list is not changed while it is being searched.
                var infos = virtualInfo.Directories.FindAll(d => d.Operation == operation);
                foreach (var info in infos)
                {
                    virtualInfo.Directories.Remove(info);                    
                }

                // Applies the same collect-then-remove pass to file entries. The views themselves
                // stay in the map.
                var fileInfos = virtualInfo.Files.FindAll(d => d.Operation == operation);
                foreach (var fileInfo in fileInfos)
                {
                    virtualInfo.Files.Remove(fileInfo);                    
                }
            }            
        }

        /// <summary>
        /// Replaces the current queue with the saved items. Each operation is rebuilt and passed
        /// through AddOperation, so the checks, view entries and change events happen just as for
        /// new operations.
        /// </summary>
        public void LoadQueue(VirtualQueueConfiguration configuration)
        {   
            if(configuration == null)
                throw new ArgumentNullException("configuration");

            // Empties the queue and the cached views first, then takes the queue's id from the
            // configuration.
            Clear();            
            queue.QueueId = configuration.Id;

            foreach (var item in configuration.Items)
            {
                VirtualOperation operation = null;
                switch (item.FileSystemType)
                {
                    case FileSystemType.File:
                        {
                            switch (item.OperationType)
                            {
                                // Some items have no operation to rebuild here and are skipped:
                                // file Create, any Modify, and drive items.
                                case VirtualOperationType.Create:
                                    break;
                                case VirtualOperationType.Delete:
                                    operation = new DeleteFileVirtualOperation(this, item.DestPath);
                                    break;
                                case VirtualOperationType.Copy:
                                    // Copy and Move wrap fresh FileInfo objects for both paths and
                                    // carry over the item's Overwrite flag.
                                    operation = new CopyFileVirtualOperation(this, new FCFileInfo(new System.IO.FileInfo(item.SourcePath)),
                                        new FCFileInfo(new System.IO.FileInfo(item.DestPath)), item.Overwrite);
                                    break;
                                case VirtualOperationType.Move:
                                    operation = new MoveFileVirtualOperation(this,new FCFileInfo(new System.IO.FileInfo(item.SourcePath)),
                                                                                  new FCFileInfo(new System.IO.FileInfo(item.DestPath)), item.Overwrite);
                                    break;
                                case VirtualOperationType.Rename:
                                    operation = new RenameFileVirtualOperation(this, item.SourcePath, item.DestPath);
                                    break;
                                case VirtualOperationType.Modify:
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        }
                        break;
                    case FileSystemType.Directory:
                        {
                            switch (item.OperationType)
                            {
                                case VirtualOperationType.Create:
                                    operation = new CreateDirectoryVirtualOperation(this, item.DestPath);
                                    break;
                                case VirtualOperationType.Delete:
                                    operation = new DeleteDirectoryVirtualOperation(this, item.DestPath, item.Recursive);
                                    break;
                                case VirtualOperationType.Copy:
                                    operation = new CopyDirectoryVirtualOperation(this, item.SourcePath, item.DestPath);
                                    break;
                                case VirtualOperationType.Move:
                                    operation = new MoveDirectoryVirtualOperation(this, item.SourcePath, item.DestPath);
                                    break;
                                case VirtualOperationType.Rename:
                                    operation = new RenameDirectoryVirtualOperation(this, item.SourcePath, item.DestPath);                                    
                                    break;
                                case VirtualOperationType.Modify:
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        }
                        break;
                    case FileSystemType.Drive:
                        break;                    
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                if (operation != null)
                {
                    // Set before AddOperation, which keeps a non-empty QueueId, so the saved id
                    // survives loading.
                    operation.QueueId = item.Id;
                    // Throws CoreException when a loaded item clashes with one loaded before it.
                    // The items already loaded stay queued.
                    AddOperation(operation);
                }
            }            
        }

        /// <summary>
        /// Runs operations from the head of the queue. Each one is discarded and removed only after
        /// it succeeds, so on failure the failing operation and all later ones stay queued. A
        /// restore point, when enabled, is created before anything runs; if it can't be created,
        /// nothing runs. An exception is rethrown to the caller after the rollback.
        /// </summary>
        public void Execute(IFileSystemOperation executor)
        {
            var restoreManager = new RestoreManager();
            RestorePoint restorePoint = null;
            if (ConfigurationManager.Instance.MainConfig.UseRestore)
            {
                // Snapshots the current queue under the configured queue id and restore folder
                // before any operation runs.
                restorePoint = restoreManager.CreateRestorePoint(queue, 
                                                            ConfigurationManager.Instance.VirtualQueueConfig.Id,
                                                        ConfigurationManager.Instance.MainConfig.RestorePath,
                                                        true);
                if (restorePoint == null)
                {
                    throw new CoreException("Nelze vytvořit bod obnovy");
                }
            }

            // Holds the operation that was running when an exception occurred, and it is the value
            // handed to Rollback.
            VirtualOperation executedOperation = null;
            try
            {
                while (queue.Items.Count > 0)
                {
                    // Always takes the head, because each finished operation is removed before the
                    // next pass.
                    var operation = queue.Items.First();
                    executedOperation = operation;
                    operation.Execute(executor);

                    // The operation's entries leave the views before the operation leaves the
                    // queue.
                    DiscardOperation(operation);                                                            
                    queue.Items.Remove(operation);
                }

                if (ConfigurationManager.Instance.MainConfig.UseRestore && restorePoint != null)
                {
                    // The restore file is deleted only after every operation has run, and the
                    // restore point is then committed.
                    System.IO.File.Delete(ConfigurationManager.Instance.RestoreFilename());
                    restorePoint.Commit();
                }
            }
            catch (Exception)
            {
                // Rolling back needs both a restore point and an operation that had started.
                if (ConfigurationManager.Instance.MainConfig.UseRestore && executedOperation != null && restorePoint != null)
                {
                    restorePoint.Rollback(executedOperation);
                }
                // Rethrown with its original stack, so the caller sees the failure after any
                // rollback.
                throw;
            }
        }
        

        public void Optimize()
        {
            
        }

        /// <summary>
        /// Only stores the flag. Nothing in this class reads it.
        /// </summary>
        public void SetVirtualMode(bool virtualMode)
        {
            VirtualMode = virtualMode;
        }
        
        public bool VirtualMode { get; private set; }

        public static VirtualOperationManager Instance
        {            
            // Created lazily on first access, and every later access returns the same manager.
            get { return instance ?? (instance = new VirtualOperationManager()); }
        }

        private static VirtualOperationManager instance;
      
        public void Clear()
        {
            
            // An empty queue returns at once, leaving the cached views in place and raising no
            // event.
            if(queue.Count == 0)
                return;

            queue.Clear();
                        
            if(OnChangeQueue != null)
            {
                // Raised after the queue is emptied but before the views are cleared, so handlers
                // can still reach the old cached views.
                OnChangeQueue(this,new EventArgs());
            }

            foreach (FCVirtualDirectoryInfo virtualInfo in directories.Values)
            {
                // Each view is cleared before the map is emptied.
                virtualInfo.Clear();
            }
            directories.Clear();
        }
        public void Load()
        {            
            // The dialog accepts only existing .vtq files and starts in the configured queue
            // folder.
            var opFile = new OpenFileDialog();
            
            opFile.DefaultExt = VirtualFileExt;
            opFile.AddExtension = true;
            opFile.Filter = "Virtual queue|*.vtq";
            opFile.CheckFileExists = true;
            opFile.InitialDirectory = ConfigurationManager.Instance.MainConfig.VirtualQueuePath;
            
            // Cancelling leaves the current queue unchanged.
            if(opFile.ShowDialog() != DialogResult.OK)
                return;
            
            // Loading replaces the whole current queue.
            LoadQueue(ConfigurationManager.Instance.LoadVirtualQueueConfiguration(opFile.FileName));
        }
        public void Save()
        {
            // An empty queue is reported, and no dialog is shown.
            if (queue.Count == 0)
            {
                MessageBox.Show("Virtual queue is empty","Error");
                return;
            }

            var saveFile = new SaveFileDialog();
            
            saveFile.DefaultExt = VirtualFileExt;
            saveFile.AddExtension = true;
            saveFile.Filter = "Virtual queue|*.vtq";
            saveFile.InitialDirectory = ConfigurationManager.Instance.MainConfig.VirtualQueuePath;

            if(saveFile.ShowDialog() != DialogResult.OK)
                return;
            
            // Writes the live queue, not a copy.
            ConfigurationManager.Instance.SaveVirtualQueue(queue,saveFile.FileName);
        }

        /// <summary>
        /// Writes a script with one numbered block per queued operation, numbered from 1. With
        /// breakOnError, Windows output checks the error level after each operation and jumps to
        /// errorN. The error labels follow "GOTO end", so normal flow skips them. Linux output is a
        /// shell script that checks the exit status and, on failure, rolls back and exits at once.
        /// FineCommander output gets neither the checks nor the labels.
        /// </summary>
        public void Batch(BatchOutput output, bool useRollback, bool breakOnError)
        {
            var saveFile = new SaveFileDialog();

            // Linux output uses .sh, while Windows and FineCommander output use .bat.
            saveFile.DefaultExt = (output.Equals(BatchOutput.Linux))?".sh":".bat";
            saveFile.AddExtension = true;
            saveFile.Filter = (output.Equals(BatchOutput.Linux)) ? "Batch files|*.sh" : "Batch files|*.bat";
            saveFile.InitialDirectory = ConfigurationManager.Instance.MainConfig.VirtualQueuePath;

            if (saveFile.ShowDialog() != DialogResult.OK)
                return;

            string rollbackPath = null;
            if (useRollback)
            {
                // For example "run.bat" gives "run.bat.vtq". Rollback needs to stop at the failing
                // step, so it forces breakOnError.
                rollbackPath = saveFile.FileName + VirtualFileExt;
                // Saved beside the script so the generated restore, rollback and commit commands
                // can find the queue.
                ConfigurationManager.Instance.SaveVirtualQueue(queue, rollbackPath);                
                breakOnError = true;
            }

            // Quoted because the startup path may contain spaces.
            var fcmdPath = "\"" + System.IO.Path.Combine(Application.StartupPath, "fcmd.exe") + "\"";

            using (var sw = new System.IO.StreamWriter(saveFile.FileName, false))
            {
                // Writes a shebang line for the shell script, or turns off command echoing for
                // cmd.
                sw.WriteLine(output.Equals(BatchOutput.Linux) ? "#!/bin/sh" : "@ECHO OFF");

                if (useRollback)
                {                    
                    
                    // The script creates the restore point itself when it runs, before the first
                    // operation.
                    sw.WriteLine("{0} create-restore-point \"{1}\" \"{2}\"", 
                        fcmdPath, ConfigurationManager.Instance.MainConfig.RestorePath, rollbackPath);                                    

                }

                // Numbering starts at 1 and must match the error labels written later.
                var index = 1;
                foreach (var operation in queue.Items)
                {
                    // The operation's "->" is replaced, because its ">" would redirect echo's
                    // output to a file in both cmd and sh.
                    sw.WriteLine("echo {0}. {1}", index, operation.ToString().Replace("->"," "));

                    switch (output)
                    {
                        case BatchOutput.Windows:

                            sw.WriteLine(operation.GenerateBatchOutput(output));
                            if (breakOnError)
                            {
                                // For example, a failure in the third operation jumps to :error3.
                                sw.WriteLine("IF %ERRORLEVEL% NEQ 0 GOTO error{0}", index);
                            }
                            break;
                        case BatchOutput.Linux:
                            sw.WriteLine(operation.GenerateBatchOutput(output));
                            if (breakOnError)
                            {
                                // With rollback, a failure runs fcmd.exe rollback with the restore
                                // folder, the rollback queue file and this step's number, then
                                // exits with status 1. Without rollback, it only exits.
                                sw.WriteLine("if [ $? -ne 0 ]; then {0}exit 1; fi", useRollback ? String.Format("{0} rollback \"{1}\" \"{2}\" {3}; ",
                                    fcmdPath, ConfigurationManager.Instance.MainConfig.RestorePath, rollbackPath, index) : "");
                            }
                            break;
                        case BatchOutput.FineCommander:
                            // Each line runs fcmd.exe with the operation's own arguments, and no
                            // error check follows.
                            sw.WriteLine("{0} {1}",fcmdPath, operation.GenerateBatchOutput(output));
                            break;
                        default:
                            throw new ArgumentOutOfRangeException("output");
                    }
                    
                    index++;
                }

                if (useRollback)
                {                    
                    // Reached only when no error jump was taken, so the restore point is committed
                    // after every operation has run.
                    sw.WriteLine("{0} commit \"{1}\" \"{2}\"", 
                        fcmdPath, ConfigurationManager.Instance.MainConfig.RestorePath, rollbackPath);                                    
                }
                if (output.Equals(BatchOutput.Linux))
                    return;
                // Skips the error labels on the normal path.
                sw.WriteLine("GOTO end");

                if (breakOnError && output.Equals(BatchOutput.Windows))
                {                    
                    // One label per queued operation, in the same order and numbering as the main
                    // blocks.
                    index = 1;
                    foreach (var operation in queue.Items)
                    {                                                
                        sw.WriteLine(":error{0}",index);
                        
                        if (useRollback)
                        {                            
                            // Passes the failing step's number to the rollback command.
                            sw.WriteLine("{0} rollback \"{1}\" \"{2}\" {3}",
                                fcmdPath, ConfigurationManager.Instance.MainConfig.RestorePath, rollbackPath, index);                                    
                        }

                        // Each label ends at :end, so one error runs only its own rollback.
                        sw.WriteLine("GOTO end");

                        index++;
                    }                    
                }

                // Shared exit target for the success path and every error label.
                sw.WriteLine(":end");
            }


        }        
    }

}
