using System;
using System.IO;

namespace FineCommander.Core.FileSystem.VirtualOperations
{
    /// <summary>
    /// Queues a folder delete; Recursive is passed to the executor.
    /// </summary>
    public sealed class DeleteDirectoryVirtualOperation : VirtualOperation
    {
        public override string DestPath
        {
            get;
            protected set;
        }

        public override bool Recursive
        {
            get;
            protected set;
        }

        public DeleteDirectoryVirtualOperation(VirtualOperationManager manager, string directoryName, bool recursive)
            : base(manager)
        {
            this.DestPath = directoryName;
            this.Recursive = recursive;
        }

        public override FCDirectoryInfo DestDirectory
        {
            get
            {
                return new FCDirectoryInfo(DirectoryInfoEx.Create(new DirectoryInfo(Path.GetDirectoryName(DestPath))));
            }
        }

        public override string OperationName
        {
            get { return "DeleteDirectory"; }
        }

        public override VirtualOperationType OperationType
        {
            get { return VirtualOperationType.Delete; }
        }

        public override FileSystemType FileSystemType
        {
            get { return FileSystemType.Directory; }
        }

        /// <summary>
        /// This reads SourcePath, which this class never overrides, so it gets null from the base
        /// getter.
        /// </summary>
        public override void SetDestVirtualDirectoryInfo(FCVirtualDirectoryInfo info)
        {
            DirectoryInfoEx srcInfo = new DirectoryInfoEx(SourcePath);
            DirectoryInfoEx destInfo = new DirectoryInfoEx(DestPath);
            info.SetDirectoryInfo(destInfo.FullName, destInfo.Name, srcInfo.LastWriteTime, srcInfo.Attributes);
        }  

        public override void Execute(IFileSystemOperation executor)
        {
            if (executor == null)
            {
                throw new ArgumentNullException("executor");
            }
            executor.DeleteDirectory(new FCDirectoryInfo(DirectoryInfoEx.Create(new DirectoryInfo(DestPath))), Recursive);
        }

        public override string GenerateBatchOutput(BatchOutput output)
        {
            switch (output)
            {
                case BatchOutput.Windows:
                    // Script output always deletes recursively (/S, -r), even when Recursive is
                    // false; only Execute honours the flag.
                    return String.Format("rmdir {0} /S", QuoteForWindows(DestPath));
                case BatchOutput.Linux:
                    return String.Format("rm {0} -r", QuoteForLinux(DestPath));
                case BatchOutput.FineCommander:
                    return String.Format("{0} {1}", OperationName, DestPath);
                default:
                    throw new ArgumentOutOfRangeException("output");
            }
        }

        public override string ToString()
        {
            return String.Format("{0}: {1}", OperationName, DestPath);
        }
    }
}
