/*
 * Pairs a file-system entry with an operation type in private properties.
 */
namespace FineCommander.Core.FileSystem.VirtualOperations
{
    public class VirtualOperationFileSystemItem
    {
        private IFileSystemInfo FsInfo { get; set; }
        private VirtualOperationType VirtualOperationType { get; set; }
    }
}
