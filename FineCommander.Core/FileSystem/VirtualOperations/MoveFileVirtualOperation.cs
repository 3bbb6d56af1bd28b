/*
 * Queued move of a file that stores the two full paths and an overwrite flag. It fills placeholder
 * file entries for both panels and runs the move through an executor. It can also render itself as
 * a Windows, Linux or FineCommander command.
 */
using System;
using System.IO;

namespace FineCommander.Core.FileSystem.VirtualOperations
{
	public sealed class MoveFileVirtualOperation : VirtualOperation
	{
		public override string SourcePath { get; protected set; }
		public override string DestPath { get; protected set; }

		public override bool Overwrite { get; protected set; }

		public MoveFileVirtualOperation(VirtualOperationManager manager, IFileInfo sourceFile, IFileInfo destFile, bool overwrite)
			: base(manager)
		{
			// Only the FullName values are kept; later reads go back to disk through new
			// FileInfoEx objects.
			SourcePath = sourceFile.FullName;
			DestPath = destFile.FullName;
			Overwrite = overwrite;
		}

		#region public override string OperationName { get; }
		public override string OperationName
		{
			get { return "MoveFile"; }
		} 
		#endregion

		public override VirtualOperationType OperationType
		{
			get { return VirtualOperationType.Move; }
		}

		public override FileSystemType FileSystemType
		{
			get { return FileSystemType.File; }
		}

		public override FCDirectoryInfo SourceDirectory
		{
			// The folder holding the file, found with Path.GetDirectoryName.
			get { return new FCDirectoryInfo(DirectoryInfoEx.Create(new DirectoryInfo(System.IO.Path.GetDirectoryName(this.SourcePath)))); }
		}

		public override FCDirectoryInfo DestDirectory
		{
			get { return new FCDirectoryInfo(DirectoryInfoEx.Create(new DirectoryInfo(System.IO.Path.GetDirectoryName(this.DestPath)))); }
		}

		public override void SetSourceVirtualFileInfo(FCVirtualFileInfo fileInfo)
		{
			var file = new FileInfoEx(SourcePath);
			// Read through FileInfoEx, so a source that is already gone still yields name and
			// extension from the path, with size 0 and DateTime.MinValue.
			fileInfo.SetFileInfo(file.FullName, file.Name, file.Extension, file.Length, file.LastWriteTime, file.Attributes, file.DirectoryName);
		}

		public override void SetDestVirtualFileInfo(FCVirtualFileInfo fileInfo)
		{
			var source = new FileInfoEx(SourcePath);
			var dest = new FileInfoEx(DestPath);
			// Size, time and attributes are borrowed from the source, as the destination does not
			// exist yet.
			fileInfo.SetFileInfo(dest.FullName, dest.Name, dest.Extension, source.Length, source.LastWriteTime, source.Attributes, dest.DirectoryName);
			// Set only while the source exists; otherwise SymLink keeps whatever it already held.
			if (File.Exists(this.SourcePath))
				fileInfo.SymLink = this.SourcePath;
		}

		#region public override void Execute(IFileSystemOperation executor)
		public override void Execute(IFileSystemOperation executor)
		{
			if (executor == null)
				throw new ArgumentNullException("executor");
			// The destination entry comes from the executor's GetFileInfo, while the source is a
			// new FCFileInfo over the path.
			executor.MoveFile(new FCFileInfo(new FileInfo(this.SourcePath)), executor.GetFileInfo(DestPath), Overwrite);
		} 
		#endregion 

		/// <summary>
		/// Without overwrite the separator stays, so the line ends in a space, e.g. move "C:\a.txt"
		/// "D:\a.txt" followed by a space.
		/// </summary>
		public override string GenerateBatchOutput(BatchOutput output)
		{
			switch (output)
			{
				case BatchOutput.Windows:
					return System.String.Format("move {0} {1} {2}", QuoteForWindows(SourcePath), QuoteForWindows(DestPath), Overwrite ? "/Y" : "");
				case BatchOutput.Linux:
					return System.String.Format("mv {0} {1} {2}", QuoteForLinux(SourcePath), QuoteForLinux(DestPath), Overwrite ? "-f" : "");
				case BatchOutput.FineCommander:
					// Paths are unquoted, and the separator before an empty flag stays here too.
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
