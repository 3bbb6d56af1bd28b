/*
 * Describes a pending file rename as an original and a new full name. Execute moves the file
 * through the executor without overwriting, and GenerateBatchOutput renders the pair as a ren, mv
 * or FineCommander line. Unlike the other operations here, the class is not sealed.
 */
using System;
using System.IO;

namespace FineCommander.Core.FileSystem.VirtualOperations
{
    /// <summary>
    /// Queues a file rename. Its paths are kept in OrigFilename and NewFilename, which SourcePath and
    /// DestPath return.
    /// </summary>
    public class RenameFileVirtualOperation : VirtualOperation
    {
        public string OrigFilename
        {
            get;
            private set;
        }

        public string NewFilename
        {
            get;
            private set;
        }

        /// <summary>
        /// Only the getter is overridden, so the inherited setter still throws
        /// NotImplementedException; with OrigFilename and NewFilename privately set, the paths can
        /// be given only through the constructor, even in a subclass.
        /// </summary>
        public override string SourcePath
        {
            get { return OrigFilename; }
        }

        public override string DestPath
        {
            get { return NewFilename; }
        }

        /// <summary>
        /// Returns the parent folder of the original file; DestDirectory is not overridden and
        /// stays null.
        /// </summary>
        public override FCDirectoryInfo SourceDirectory
        {
            get
            {
                return new FCDirectoryInfo(DirectoryInfoEx.Create(new DirectoryInfo(Path.GetDirectoryName(SourcePath))));
            }
        }

        public RenameFileVirtualOperation(VirtualOperationManager manager, string origFilename, string newFilename) : base(manager)
        {
            this.OrigFilename = origFilename;
            this.NewFilename = newFilename;
        }

        public override string OperationName
        {
            get { return "RenameFile"; }
        }

        public override VirtualOperationType OperationType
        {
            get { return VirtualOperationType.Rename; }
        }

        public override FileSystemType FileSystemType
        {
            get { return FileSystemType.File; }
        }

        /// <summary>
        /// A rename is a move to the new name that never overwrites.
        /// </summary>
        public override void Execute(IFileSystemOperation executor)
        {
            if (executor == null)
            {
                throw new ArgumentNullException("executor");
            }
            // The source info is built from the path directly, while the destination info comes
            // from the executor's GetFileInfo rather than the base GetFileInfo, which returns null
            // for a name that does not exist yet.
            executor.MoveFile(new FCFileInfo(new FileInfo(SourcePath)), executor.GetFileInfo(DestPath), false);
        }

        public override string GenerateBatchOutput(BatchOutput output)
        {
            switch (output)
            {
                case BatchOutput.Windows:
                    // The ren command only accepts a bare name as its second argument; a full path
                    // in NewFilename makes ren fail.
                    return String.Format("ren {0} {1}", QuoteForWindows(OrigFilename), QuoteForWindows(NewFilename));
                case BatchOutput.Linux:
                    // mv accepts a full path as its target, so NewFilename may point into another
                    // folder here.
                    return String.Format("mv {0} {1}", QuoteForLinux(OrigFilename), QuoteForLinux(NewFilename));
                case BatchOutput.FineCommander:
                    // Paths are written unquoted here, unlike the Windows and Linux lines.
                    return String.Format("{0} {1} {2}", OperationName, OrigFilename, NewFilename);
                default:
                    throw new ArgumentOutOfRangeException("output");
            }
        }

        public override string ToString()
        {
            return String.Format("{0}: {1}->{2}", OperationName, OrigFilename, NewFilename);
        }
    }
}
