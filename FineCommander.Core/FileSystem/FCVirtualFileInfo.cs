/*
 * Represents a file that exists only as the source or target of a pending virtual operation,
 * listed inside a virtual directory view. Its metadata is not read from disk: SetFileInfo supplies
 * it, and until that call FullName and the other values stay at their defaults.
 */
using System;
using System.IO;
using FineCommander.Core.FileSystem.VirtualOperations;

namespace FineCommander.Core.FileSystem
{
    public class FCVirtualFileInfo : IFileSystemInfo, IFCFileInfo, IFileInfo, IFCVirtualType
    {
        /// <summary>
        /// The queued operation this entry belongs to. The manager finds and removes entries by
        /// comparing against this reference.
        /// </summary>
        private readonly IVirtualOperation operation;
        private readonly FCVirtualDirectoryInfo fcDirectoryInfo;

        public string Name { get; private set; }
        public string NameWithoutExtension
        {
            // Derived from FullName on every call, so it depends on SetFileInfo having run first.
            get { return new FileInfoEx(FullName).NameWithoutExtension; }            
        }
        public string FullName { get; private set; }
        public string Extension { get; private set; }
        public long Length { get; private set; }
        public DateTime LastWriteTime { get; private set; }
        public FileAttributes Attributes { get; private set; }
        public string DirectoryName { get; private set; }

        public IVirtualOperation Operation { get { return operation; } }

        public FCVirtualFileInfo(IVirtualOperation operation, FCVirtualDirectoryInfo directoryInfo)
        {
            this.operation = operation;         
            this.fcDirectoryInfo = directoryInfo;
        }


        /// <summary>
        /// Stores the values exactly as given, without checking them against each other or against
        /// the disk.
        /// </summary>
        public void SetFileInfo(string fullName, string name,
            string extension, long length, DateTime lastWriteTime,
            FileAttributes attributes, string directoryName)
        {
            FullName = fullName;
            Name = name;            
            Extension = extension;    
            Length = length;
            LastWriteTime = lastWriteTime;
            Attributes = attributes;                        
            DirectoryName = directoryName;
        }

        public IDirectoryInfo Directory
        {
            // Returns the virtual directory passed to the constructor, which is the view whose
            // Files list receives this entry.
            get { return fcDirectoryInfo; }
        }
        public void Clear()
        {
            
        }
        public void Refresh()
        {
            throw new System.NotImplementedException();
        }

        public bool IsSymLink
        {
            // True whenever SymLink holds any non-null string, including an empty one.
            get { return SymLink != null; }
        }

        public string SymLink { get; set; }
    }
}
