/*
 * Describes a pending copy of a whole folder, stored as two path strings. The manager's queue can
 * run it later through an IFileSystemOperation, show the result as a virtual folder entry, or
 * write it out as a Windows, Linux or FineCommander command line. It is classed as a Copy
 * operation on a Directory.
 */
using System;
using System.IO;

namespace FineCommander.Core.FileSystem.VirtualOperations
{
    public sealed class CopyDirectoryVirtualOperation : VirtualOperation
    {
        public override string SourcePath
        {
            get;
            protected set;
        }

        public override string DestPath
        {
            get;
            protected set;
        }

        public override string OperationName
        {
            get { return "CopyDirectory"; }
        }

        public override VirtualOperationType OperationType
        {
            get { return VirtualOperationType.Copy; }
        }

        public override FileSystemType FileSystemType
        {
            get { return FileSystemType.Directory; }
        }

        /// <summary>
        /// Gives the parent of SourcePath, not the folder being copied. For example, a SourcePath
        /// of C:\a\b gives C:\a.
        /// </summary>
        public override FCDirectoryInfo SourceDirectory
        {
            get
            {
                return new FCDirectoryInfo(DirectoryInfoEx.Create(new DirectoryInfo(Path.GetDirectoryName(SourcePath))));
            }
        }

        public override FCDirectoryInfo DestDirectory
        {
            get
            {
                return new FCDirectoryInfo(DirectoryInfoEx.Create(new DirectoryInfo(Path.GetDirectoryName(DestPath))));
            }
        }

        /// <summary>
        /// Sets only the two paths. Overwrite is never assigned in this class, so it keeps its
        /// default of false.
        /// </summary>
        public CopyDirectoryVirtualOperation(VirtualOperationManager manager, string sourceDirectoryName, string destDirectoryName)
            : base(manager)
        {
            this.SourcePath = sourceDirectoryName;
            this.DestPath = destDirectoryName;
        }

        

        /// <summary>
        /// The entry is named after the destination but takes the source folder's last write time
        /// and attributes, so the preview shows the copy as it will look.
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
            // Both folders are wrapped fresh from the stored paths at run time. The copy itself is
            // done by the executor.
            executor.CopyDirectory(new FCDirectoryInfo(new DirectoryInfoEx(SourcePath)), 
                new FCDirectoryInfo(new DirectoryInfoEx(DestPath)));
        }

        public override string GenerateBatchOutput(BatchOutput output)
        {
            switch (output)
            {
                case BatchOutput.Windows:
                    // The /E switch copies subfolders, including empty ones, and /I takes a missing
                    // destination as a folder. When Overwrite is false the middle placeholder is
                    // empty, which leaves an extra space in the line.
                    return String.Format("xcopy {0} {1} {2} /E /I", QuoteForWindows(SourcePath), QuoteForWindows(DestPath), Overwrite ? "/Y" : "");
                case BatchOutput.Linux:
                    // -r copies the tree recursively, and -f is added only for Overwrite. As with
                    // xcopy, an empty flag leaves an extra space in the line.
                    return String.Format("cp {0} {1} {2} -r", QuoteForLinux(SourcePath), QuoteForLinux(DestPath), Overwrite ? "-f" : "");
                case BatchOutput.FineCommander:
                    // The paths are not quoted here, so a path with a space cannot be split apart
                    // again from this line.
                    return String.Format("{0} {1} {2} {3}", OperationName, SourcePath, DestPath, Overwrite ? "/Y" : "");
                default:
                    // Any BatchOutput value not handled above is rejected.
                    throw new ArgumentOutOfRangeException("output");
            }
        }

        public override string ToString()
        {
            // For example, "CopyDirectory: C:\a->D:\a".
            return String.Format("{0}: {1}->{2}", OperationName, SourcePath, DestPath);
        }
    }
}
