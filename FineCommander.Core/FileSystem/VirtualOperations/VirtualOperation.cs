/*
 * The common base for queued file-system operations. Each instance gets its own Guid when it is
 * built, and it is tied to a queue through QueueId. Subclasses supply the name, type, paths,
 * execution and batch text, and override only the virtual-entry setters they support. The quoting
 * helpers escape paths for Windows batch files and POSIX shells.
 */
using System;
using System.IO;

namespace FineCommander.Core.FileSystem.VirtualOperations
{
    public abstract class VirtualOperation : IVirtualOperation, ICloneable
    {
        /// <summary>
        /// The manager handed in by each subclass constructor.
        /// </summary>
        protected VirtualOperationManager manager;

        /// <summary>
        /// Every new operation gets a fresh random Id. Clone does not.
        /// </summary>
        protected VirtualOperation(VirtualOperationManager manager)
        {
            this.manager = manager;
            this.Id = Guid.NewGuid();
        }

        public Guid Id
        {
            get; 
            protected set;
        }

        /// <summary>
        /// Publicly settable, unlike Id, so the operation can be attached to a queue after it is
        /// built.
        /// </summary>
        public Guid QueueId
        {
            get;
            set;
        }

        public abstract string OperationName
        {
            get;
        }

        public abstract VirtualOperationType OperationType
        {
            get;
        }

        public abstract FileSystemType FileSystemType
        {
            get;
        }

        /// <summary>
        /// Null by default, for operations that have no source folder. The copy operations override
        /// it.
        /// </summary>
        public virtual FCDirectoryInfo SourceDirectory
        {
            get
            {
                return null;
            }
        }


        public virtual FCDirectoryInfo DestDirectory
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The getter returns null and the setter throws, so a subclass that stores a path must
        /// override both accessors, as the operations here do with auto-properties.
        /// </summary>
        public virtual string SourcePath
        {
            get
            {
                return null;
            }

            protected set
            {
                throw new NotImplementedException();
            }
        }

        public virtual string DestPath
        {
            get
            {
                return null;
            }

            protected set
            {
                throw new NotImplementedException();
            }
        }


        public virtual bool Overwrite
        {
            get;
            protected set;
        }

        public virtual bool Recursive
        {
            get;
            protected set;
        }

        /// <summary>
        /// These four setters throw unless a subclass overrides them. Each operation overrides only
        /// the ones that match its kind.
        /// </summary>
        public virtual void SetSourceVirtualFileInfo(FCVirtualFileInfo fileInfo)
        {
            throw new NotImplementedException();
        }

        public virtual void SetDestVirtualFileInfo(FCVirtualFileInfo info)
        {
            throw new NotImplementedException();
        }
        
        public virtual void SetSourceVirtualDirectoryInfo(FCVirtualDirectoryInfo info)
        {
            throw new NotImplementedException();
        }

        public virtual void SetDestVirtualDirectoryInfo(FCVirtualDirectoryInfo info)
        {
            throw new NotImplementedException();
        }




        public abstract void Execute(IFileSystemOperation executor);

        public virtual void Clear()
        {
        }

        public abstract string GenerateBatchOutput(BatchOutput output);

        /// <summary>
        /// Wraps the path in double quotes and doubles every % so a batch file does not expand it.
        /// For example, C:\100%\a becomes "C:\100%%\a". Null stays null and formats as empty text.
        /// </summary>
        protected static string QuoteForWindows(string path)
        {
            if (path == null)
            {
                return null;
            }
            return "\"" + path.Replace("%", "%%") + "\"";
        }

        /// <summary>
        /// Wraps the path in single quotes and turns each embedded ' into '\'' (close the quote,
        /// add an escaped quote, reopen). For example, it's becomes 'it'\''s'.
        /// </summary>
        protected static string QuoteForLinux(string path)
        {
            if (path == null)
            {
                return null;
            }
            return "'" + path.Replace("'", "'\\''") + "'";
        }

        /// <summary>
        /// Returns null, not an error, when the file does not exist.
        /// </summary>
        protected IFileInfo GetFileInfo(string filename)
        {
            if (File.Exists(filename))
            {
                return new FCFileInfo(new FileInfo(filename));
            }
            return null;
        }

        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone is a shallow copy, so the clone keeps the same Id, QueueId and manager
        /// reference.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }
}
