/*
 * Describes a deferred file-system action that keeps its source and destination entries and flags,
 * can run itself against a supplied IFileSystemOperation executor, and can render itself as batch
 * text for a chosen target.
 */
using System;

namespace FineCommander.Core.FileSystem.VirtualOperations
{
    /// <summary>
    /// Create is zero, so it has no bit of its own: a HasFlag test for Create is true for any
    /// value, and a combined value such as Delete | Copy is 3.
    /// </summary>
    [Flags]
    public enum VirtualOperationType
    {
        Create=0,
        Delete=1,
        Copy=2,
        Move=4,
        Modify=8,
        Rename=16
    }

    public enum BatchOutput
    {
        Windows,
        Linux,
        FineCommander
    }

    public interface IVirtualOperation
    {
        Guid Id { get; }
        Guid QueueId { get; set; }
        string OperationName { get; }
        VirtualOperationType OperationType { get; }

        FileSystemType FileSystemType { get; }

        FCDirectoryInfo SourceDirectory { get; }
        FCDirectoryInfo DestDirectory { get; }

        string SourcePath { get; }
        string DestPath { get; }
        bool Overwrite { get; }
        bool Recursive { get; }

        void SetSourceVirtualFileInfo(FCVirtualFileInfo info);
        void SetDestVirtualFileInfo(FCVirtualFileInfo info);
        void SetSourceVirtualDirectoryInfo(FCVirtualDirectoryInfo info);
        void SetDestVirtualDirectoryInfo(FCVirtualDirectoryInfo info);

        void Execute(IFileSystemOperation executor);

        void Clear();

        string GenerateBatchOutput(BatchOutput output);
    }
}
