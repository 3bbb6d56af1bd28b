/*
 * Describes a pending folder rename as a source path and a new path. Execute hands both to the
 * executor's MoveDirectory, and GenerateBatchOutput renders the same pair as a move, mv or
 * FineCommander line.
 */
using System;
using System.IO;

namespace FineCommander.Core.FileSystem.VirtualOperations
{
    /// <summary>
    /// Queues a folder rename, which runs as a move of the folder to its new name.
    /// </summary>
    public sealed class RenameDirectoryVirtualOperation : VirtualOperation
    {
        public override string SourcePath
        {
            get;
            protected set;
        }

        /// <summary>
        /// DestDirectory is not overridden here, so it stays null; only SourceDirectory gives a
        /// folder.
        /// </summary>
        public override string DestPath
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gives the folder that holds the renamed folder, not the folder itself: for C:\data\old
        /// it is C:\data.
        /// </summary>
        public override FCDirectoryInfo SourceDirectory
        {
            get
            {
                return new FCDirectoryInfo(DirectoryInfoEx.Create(new DirectoryInfo(Path.GetDirectoryName(SourcePath))));
            }
        }

        public RenameDirectoryVirtualOperation(VirtualOperationManager manager, string origDirectoryName, string newDirectoryName)
            : base(manager)
        {
            this.SourcePath = origDirectoryName;
            this.DestPath = newDirectoryName;
        }

        public override string OperationName
        {
            get { return "RenameDirectory"; }
        }

        public override VirtualOperationType OperationType
        {
            get { return VirtualOperationType.Rename; }
        }

        public override FileSystemType FileSystemType
        {
            get { return FileSystemType.Directory; }
        }

        /// <summary>
        /// Neither placeholder setter is overridden, so SetSourceVirtualDirectoryInfo and
        /// SetDestVirtualDirectoryInfo reach the base versions, which throw
        /// NotImplementedException.
        /// </summary>
        public override void Execute(IFileSystemOperation executor)
        {
            if (executor == null)
            {
                throw new ArgumentNullException("executor");
            }
            // The new name goes over as a plain string, not as a directory info, so the executor
            // resolves the target itself.
            executor.MoveDirectory(new FCDirectoryInfo(new DirectoryInfoEx(SourcePath)), DestPath);
        }

        /// <summary>
        /// The FineCommander format writes paths unquoted and space-separated, so a path that
        /// contains spaces cannot be split back apart reliably.
        /// </summary>
        public override string GenerateBatchOutput(BatchOutput output)
        {
            switch (output)
            {
                case BatchOutput.Windows:
                    // No overwrite switch is added to either command; Overwrite is never set by
                    // this class and stays false.
                    return String.Format("move {0} {1}", QuoteForWindows(SourcePath), QuoteForWindows(DestPath));
                case BatchOutput.Linux:
                    return String.Format("mv {0} {1}", QuoteForLinux(SourcePath), QuoteForLinux(DestPath));
                case BatchOutput.FineCommander:
                    return String.Format("{0} {1} {2}", OperationName, SourcePath, DestPath);
                default:
                    // Any BatchOutput value not listed here is rejected.
                    throw new ArgumentOutOfRangeException("output");
            }
        }

        public override string ToString()
        {
            return String.Format("{0}: {1}->{2}", OperationName, SourcePath, DestPath);
        }
    }
}
