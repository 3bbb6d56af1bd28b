/*
 * Describes a pending copy of a single file, stored as its source path, destination path and
 * overwrite flag. Like the other virtual operations, it can be run through an executor, shown as a
 * virtual file entry in the destination listing, or rendered as a shell or FineCommander command.
 * Its source and destination folders are the parents of the two paths.
 */
using System;
using System.IO;

namespace FineCommander.Core.FileSystem.VirtualOperations
{
    public sealed class CopyFileVirtualOperation : VirtualOperation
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

        /// <summary>
        /// Overridden here so that the constructor can set it; the base only provides the default.
        /// </summary>
        public override bool Overwrite
        {
            get;
            protected set;
        }

        /// <summary>
        /// Keeps only the full names, not the IFileInfo objects, so the files are looked up again
        /// whenever they are needed.
        /// </summary>
        public CopyFileVirtualOperation(VirtualOperationManager manager, IFileInfo sourceFile, IFileInfo destFile, bool overwrite)
            : base(manager)
        {
            this.SourcePath = sourceFile.FullName;
            this.DestPath = destFile.FullName;
            this.Overwrite = overwrite;
        }

        public override string OperationName
        {
            get { return "CopyFile"; }
        }

        public override VirtualOperationType OperationType
        {
            get { return VirtualOperationType.Copy; }
        }

        public override FileSystemType FileSystemType
        {
            get { return FileSystemType.File; }
        }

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
        /// Name, extension and folder come from the destination; length, time and attributes come
        /// from the source. When the source file exists, SymLink points back to it so the virtual
        /// entry refers to the real data.
        /// </summary>
        public override void SetDestVirtualFileInfo(FCVirtualFileInfo fileInfo)
        {
            FileInfoEx srcInfo = new FileInfoEx(SourcePath);
            FileInfoEx destInfo = new FileInfoEx(DestPath);
            fileInfo.SetFileInfo(destInfo.FullName, destInfo.Name, destInfo.Extension, srcInfo.Length, srcInfo.LastWriteTime, srcInfo.Attributes, destInfo.DirectoryName);
            if (File.Exists(SourcePath))
            {
                fileInfo.SymLink = SourcePath;
            }
        }  

        public override void Execute(IFileSystemOperation executor)
        {
            if (executor == null)
            {
                throw new ArgumentNullException("executor");
            }
            // The destination is resolved through the executor, while the source is built straight
            // from the stored path.
            executor.CopyFile(new FCFileInfo(new FileInfo(SourcePath)), executor.GetFileInfo(DestPath), Overwrite);
        }

        public override string GenerateBatchOutput(BatchOutput output)
        {
            switch (output)
            {
                case BatchOutput.Windows:
                    // /Y suppresses copy's overwrite prompt. Without Overwrite, the placeholder is
                    // empty and leaves a trailing space.
                    return String.Format("copy {0} {1} {2}", QuoteForWindows(SourcePath), QuoteForWindows(DestPath), Overwrite ? "/Y" : "");
                case BatchOutput.Linux:
                    return String.Format("cp {0} {1} {2}", QuoteForLinux(SourcePath), QuoteForLinux(DestPath), Overwrite ? "-f" : "");
                case BatchOutput.FineCommander:
                    // Unquoted, like the other FineCommander lines.
                    return String.Format("{0} {1} {2} {3}", OperationName, SourcePath, DestPath, Overwrite ? "/Y" : "");
                default:
                    throw new ArgumentOutOfRangeException("output");
            }
        }

        public override string ToString()
        {
            // For example, "CopyFile: a.txt->b.txt Overwrite". Without Overwrite the text ends in
            // a space.
            return String.Format("{0}: {1}->{2} {3}", OperationName, SourcePath, DestPath, Overwrite ? "Overwrite" : "");
        }
    }
}
