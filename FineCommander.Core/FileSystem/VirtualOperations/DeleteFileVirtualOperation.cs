/*
 * Represents a pending deletion of one file whose path is held in DestPath. It reports its kind as
 * a Delete of a File and can describe the file to be deleted for the virtual view. It replays the
 * deletion through a supplied IFileSystemOperation and renders itself as a del, rm or
 * FineCommander batch line.
 */
using System;
using System.IO;
namespace FineCommander.Core.FileSystem.VirtualOperations
{
    public sealed class DeleteFileVirtualOperation : VirtualOperation
    {
        public DeleteFileVirtualOperation(VirtualOperationManager manager, string filename)
            : base(manager)
        {
            DestPath = filename;
        }

        public override FCDirectoryInfo DestDirectory
        {
            // Computed on each read from DestPath's parent folder, so every access builds a new
            // FCDirectoryInfo.
            get { return new FCDirectoryInfo(DirectoryInfoEx.Create(new DirectoryInfo(Path.GetDirectoryName(DestPath)))); }
        }

        public override string OperationName
        {
            get { return "DeleteFile"; }
        }

        public override VirtualOperationType OperationType
        {
            get { return VirtualOperationType.Delete; }
        }

        public override FileSystemType FileSystemType
        {
            get { return FileSystemType.File; }
        }

        /// <summary>
        /// Fills the virtual entry from DestPath's name parts, taking size, time and attributes
        /// from the file to be deleted, which is DestPath.
        /// </summary>
        public override void SetDestVirtualFileInfo(FCVirtualFileInfo fileInfo)
        {
            FileInfoEx target = new FileInfoEx(DestPath);
            fileInfo.SetFileInfo(target.FullName, target.Name, target.Extension, target.Length, target.LastWriteTime, target.Attributes, target.DirectoryName);
            // This class does not set SourcePath, so the link is added only when whatever
            // SourcePath holds names an existing file.
            if(File.Exists(SourcePath))
            {
                fileInfo.SymLink = SourcePath;
            }
        }

        public override void Execute(IFileSystemOperation executor)
        {
            if(executor == null)
            {
                throw new ArgumentNullException("executor");
            }
            // The result depends on the executor: given a VirtualFileSystemOperation, this call
            // only queues another DeleteFileVirtualOperation.
            executor.DeleteFile(new FCFileInfo(new FileInfo(DestPath)));
        }

        public override string GenerateBatchOutput(BatchOutput output)
        {
            switch(output)
            {
                case BatchOutput.Windows:
                    // The Windows and Linux forms pass the path through the quoting helpers for
                    // each shell.
                    return string.Format("del {0}", QuoteForWindows(DestPath));
                case BatchOutput.Linux:
                    return string.Format("rm {0}", QuoteForLinux(DestPath));
                case BatchOutput.FineCommander:
                    // The FineCommander form writes the path unquoted, for example DeleteFile
                    // C:\x\a.txt.
                    return string.Format("{0} {1}", OperationName, DestPath);
                default:
                    throw new ArgumentOutOfRangeException("output");
            }
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}", OperationName, DestPath);
        }

        public override string DestPath { get; protected set; }
    }
}
