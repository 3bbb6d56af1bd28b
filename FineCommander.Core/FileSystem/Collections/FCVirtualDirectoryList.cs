/*
 * A named list type for virtual directory entries that adds nothing to List.
 */
using System.Collections.Generic;
namespace FineCommander.Core.FileSystem.Collections
{
    public class FCVirtualDirectoryList : List<FCVirtualDirectoryInfo>
    {
    }
}
