/*
 * An empty class that has only a parameterless constructor.
 */
namespace FineCommander.Core.FileSystem
{
    public class IFileSystemInfo
    {
        public IFileSystemInfo()
        {
        }
    }
}
