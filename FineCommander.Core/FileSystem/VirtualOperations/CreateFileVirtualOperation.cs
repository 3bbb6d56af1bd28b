/*
 * Records a pending creation of a file, identified only by its destination path. It is classed as
 * a Create operation on a File, and its text form is the operation name followed by the path.
 */
using System;

namespace FineCommander.Core.FileSystem.VirtualOperations
{
    public sealed class CreateFileVirtualOperation : VirtualOperation
    {
        public override string DestPath
        {
            get;
            protected set;
        }

        /// <summary>
        /// Stores only the file name. Overwrite and Recursive keep their base defaults.
        /// </summary>
        public CreateFileVirtualOperation(VirtualOperationManager manager, string filename)
            : base(manager)
        {
            this.DestPath = filename;
        }

        public override string OperationName
        {
            get { return "CreateFile"; }
        }

        public override FileSystemType FileSystemType
        {
            get { return FileSystemType.File; }
        }

        public override VirtualOperationType OperationType
        {
            get { return VirtualOperationType.Create; }
        }

        public override void Execute(IFileSystemOperation executor)
        {
            throw new NotImplementedException();
        }

        public override string GenerateBatchOutput(BatchOutput output)
        {
            throw new NotImplementedException();
        }

        public override string ToString()
        {
            return String.Format("{0}: {1}", OperationName, DestPath);
        }
    }
}
