/*
 * A list of IFCFileInfo entries that adds nothing to List.
 */
using System.Collections.Generic;

namespace FineCommander.Core.FileSystem.Collections
{
    public class FCVirtualFileList : List<IFCFileInfo>
    {
        public FCVirtualFileList()
        {
        }
    }
}
