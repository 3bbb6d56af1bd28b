/*
 * Queued move of a folder that records only source and destination paths and reads the disk when
 * asked. The source-side setter fills a placeholder from the current folder. The destination side
 * takes name and path from DestPath but time and attributes from the source, since the target does
 * not exist yet. Execute hands the real move to the given executor, and GenerateBatchOutput
 * renders the same move as a command line.
 */
using System;
using System.IO;

namespace FineCommander.Core.FileSystem.VirtualOperations
{
	public sealed class MoveDirectoryVirtualOperation : VirtualOperation
	{
		public override string SourcePath { get; protected set; }
		public override string DestPath { get; protected set; }

		public MoveDirectoryVirtualOperation(VirtualOperationManager manager, string sourceDirectoryName, string destDirectoryName)
			: base(manager)
		{
			this.SourcePath = sourceDirectoryName;
			this.DestPath = destDirectoryName;
		}

		public override FCDirectoryInfo SourceDirectory
		{
			// The folder containing SourcePath; for a root path Path.GetDirectoryName returns null
			// and building the DirectoryInfo throws.
			get { return new FCDirectoryInfo(DirectoryInfoEx.Create(new DirectoryInfo(System.IO.Path.GetDirectoryName(SourcePath)))); }
		}

		public override FCDirectoryInfo DestDirectory
		{
			get { return new FCDirectoryInfo(DirectoryInfoEx.Create(new DirectoryInfo(System.IO.Path.GetDirectoryName(DestPath)))); }
		}

		public override string OperationName
		{
			get { return "MoveDirectory"; }
		}

		public override VirtualOperationType OperationType
		{
			get { return VirtualOperationType.Move; }
		}

		public override FileSystemType FileSystemType
		{
			get { return FileSystemType.Directory; }
		}

		public override void SetSourceVirtualDirectoryInfo(FCVirtualDirectoryInfo info)
		{
			var directory = new DirectoryInfoEx(this.SourcePath);
			info.SetDirectoryInfo(directory.FullName, directory.Name, directory.LastWriteTime, directory.Attributes);
		}

		public override void SetDestVirtualDirectoryInfo(FCVirtualDirectoryInfo info)
		{
			DirectoryInfo source = new DirectoryInfo(this.SourcePath);
			DirectoryInfo dest = new DirectoryInfo(this.DestPath);
			// Time and attributes come from the source, so the placeholder shows the folder as it
			// will arrive.
			info.SetDirectoryInfo(dest.FullName, dest.Name, source.LastWriteTime, source.Attributes);
		}

		#region public override void Execute(IFileSystemOperation executor)
		public override void Execute(IFileSystemOperation executor)
		{
			if (executor == null)
				throw new ArgumentNullException("executor");
			// Only the destination is passed as a plain path string.
			executor.MoveDirectory(new FCDirectoryInfo(new DirectoryInfoEx(this.SourcePath)), DestPath);
		} 
		#endregion 

		public override string GenerateBatchOutput(BatchOutput output)
		{
			switch (output)
			{
				case BatchOutput.Windows:
					return System.String.Format("move {0} {1} {2}", QuoteForWindows(SourcePath), QuoteForWindows(DestPath), Overwrite ? "/Y" : "");
				case BatchOutput.Linux:
					return System.String.Format("mv {0} {1} {2}", QuoteForLinux(SourcePath), QuoteForLinux(DestPath), Overwrite ? "-f" : "");
				case BatchOutput.FineCommander:
					// Paths are written unquoted here, unlike the Windows and Linux forms.
					return System.String.Format("{0} {1} {2} {3}", this.OperationName, this.SourcePath, this.DestPath, Overwrite ? "/Y" : "");
				default:
					throw new System.ArgumentOutOfRangeException("output");
			}
		}

		public override string ToString()
		{
			return System.String.Format("{0}: {1}->{2}", this.OperationName, SourcePath, DestPath);
		}
	}
}
