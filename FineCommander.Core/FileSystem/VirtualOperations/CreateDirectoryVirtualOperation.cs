/*
 * Describes a pending creation of a folder at DestPath. It is classed as a Create operation on a
 * Directory. Its destination folder is the parent of the new one, and it is executed by the
 * executor or rendered as mkdir.
 */
using System;
using System.IO;

namespace FineCommander.Core.FileSystem.VirtualOperations
{
    public sealed class CreateDirectoryVirtualOperation : VirtualOperation
    {
        public override string DestPath
        {
            get;
            protected set;
        }

        /// <summary>
        /// The parent of the folder to be created. For example, D:\x\new gives D:\x.
        /// </summary>
        public override FCDirectoryInfo DestDirectory
        {
            get
            {
                return new FCDirectoryInfo(DirectoryInfoEx.Create(new DirectoryInfo(Path.GetDirectoryName(DestPath))));
            }
        }

        public CreateDirectoryVirtualOperation(VirtualOperationManager manager, string directoryName)
            : base(manager)
        {
            this.DestPath = directoryName;
        }

        public override string OperationName
        {
            get { return "CreateDirectory"; }
        }

        public override VirtualOperationType OperationType
        {
            get { return VirtualOperationType.Create; }
        }

        public override FileSystemType FileSystemType
        {
            get { return FileSystemType.Directory; }
        }

        /// <summary>
        /// Every value in the virtual entry, including time and attributes, is read from DestPath
        /// itself, since this operation has no source.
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
            // The executor is given the raw path string, not a wrapped folder object.
            executor.CreateDirectory(DestPath);
        }

        public override string GenerateBatchOutput(BatchOutput output)
        {
            switch (output)
            {
                case BatchOutput.Windows:
                    // The same mkdir command is used on both platforms; only the quoting differs.
                    return String.Format("mkdir {0}", QuoteForWindows(DestPath));
                case BatchOutput.Linux:
                    return String.Format("mkdir {0}", QuoteForLinux(DestPath));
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
