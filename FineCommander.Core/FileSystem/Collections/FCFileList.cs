/*
 * List of file entries with an exact, case-sensitive FullName lookup.
 */
using System.Collections.Generic;
using System.Linq;

namespace FineCommander.Core.FileSystem.Collections
{
	public class FCFileList : List<IFCFileInfo>
	{
		public IFileInfo Search(string fullName)
		{
			// Null if absent; throws if two entries match.
			return this.SingleOrDefault(p => p.FullName == fullName);
		}
	}
}
