/*
 * Drive list; the capacity constructor only presizes storage, and the list still starts empty.
 */
using System.Collections.Generic;

namespace FineCommander.Core.FileSystem.Collections
{
    public class FCDriveList : List<FCDriveInfo>
    {
        public FCDriveList()
        {
            
        }

        public FCDriveList(int capacity) : base(capacity)
        {
        }
    }
}
