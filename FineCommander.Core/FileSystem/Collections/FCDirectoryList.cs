/*
 * Directory entries with a Search that matches FullName exactly, returning null on no match and
 * throwing when several entries match.
 */
using System.Collections.Generic;
using System.Linq;

namespace FineCommander.Core.FileSystem.Collections
{
    public class FCDirectoryList : List<IFCDirectoryInfo>
    {
        public IDirectoryInfo Search(string fullName)
        {
            return this.SingleOrDefault(p => p.FullName == fullName);
        }
    }
}
