/*
 * Describes a pending folder delete that names only a target, kept in DestPath, and leaves
 * SourcePath and SourceDirectory at the base's null. The operation either runs through the
 * executor's DeleteDirectory or renders as one rmdir, rm or FineCommander script line, with
 * Recursive choosing the form.
 */
using System;
using System.IO;

namespace FineCommander.Core.FileSystem.VirtualOperations
{
    /// <summary>
    /// Queues a folder delete; Recursive is passed to the executor.
    /// </summary>
    public sealed class DeleteDirectoryVirtualOperation : VirtualOperation
    {
        /// <summary>
        /// Both accessors are overridden because the base setter throws NotImplementedException,
        /// and the constructor assigns this property.
        /// </summary>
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

        /// <summary>
        /// Returns the parent of the folder being deleted, not the folder itself; for D:\work\old
        /// it is D:\work. DestPath must have a parent, since Path.GetDirectoryName returns null for
        /// a root and DirectoryInfo rejects null.
        /// </summary>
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
        /// The placeholder takes its name, date and attributes from the folder to be deleted,
        /// which is DestPath.
        /// </summary>
        public override void SetDestVirtualDirectoryInfo(FCVirtualDirectoryInfo info)
        {
            DirectoryInfoEx destInfo = new DirectoryInfoEx(DestPath);
            info.SetDirectoryInfo(destInfo.FullName, destInfo.Name, destInfo.LastWriteTime, destInfo.Attributes);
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
                    // Deletes the contents (/S, rm -r) only when Recursive is set.
                    return String.Format("rmdir {0}{1}", QuoteForWindows(DestPath), Recursive ? " /S" : "");
                case BatchOutput.Linux:
                    // The ternary picks the whole format string: with Recursive a path /tmp/old
                    // gives rm '/tmp/old' -r, otherwise rmdir '/tmp/old', which fails on a folder
                    // that is not empty.
                    return String.Format(Recursive ? "rm {0} -r" : "rmdir {0}", QuoteForLinux(DestPath));
                case BatchOutput.FineCommander:
                    // Only the operation name and the unquoted path are written; Recursive is not
                    // part of this line.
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
