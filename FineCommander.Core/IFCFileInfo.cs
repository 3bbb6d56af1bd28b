/*
 * Extends a file description with its queued operation plus Clear and Refresh.
 */
using FineCommander.Core.FileSystem;
using FineCommander.Core.FileSystem.VirtualOperations;

namespace FineCommander.Core
{
	public interface IFCFileInfo : IFileInfo
	{
		IVirtualOperation Operation { get; }
		void Clear();
		void Refresh();
	}
}
