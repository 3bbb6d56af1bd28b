/*
 * Wraps a System.IO.DriveInfo for the file panels and turns failures of the size and label queries
 * into 0 or null, so listing drives does not throw there. Removable drives are reported as not
 * ready and with no label, without asking the device. The root directory wrapper is built on first
 * use and then cached.
 */
using System;
using System.IO;
using FineCommander.Core.Exceptions;

namespace FineCommander.Core.FileSystem
{
    public class FCDriveInfo : IFileSystemInfo,IFCNormalType
    {

        /// <summary>
        /// The wrapped drive. Every property reads through it, so each value reflects the drive at
        /// the moment of the call.
        /// </summary>
        protected DriveInfo driveInfo;
        protected FCDirectoryInfo rootDirectory;                

        public FCDriveInfo(DriveInfo dinfo)
        {
            driveInfo = dinfo;            
        }

        public string Name
        {
            get { return driveInfo.Name; }
        }

        public string DisplayName
        {
            // Strips the ":\" suffix, so "C:\" displays as "C".
            get { return driveInfo.Name.Replace(@":\","");}
        }

        public DriveType DriveType
        {
            get { return driveInfo.DriveType; }
        }

        public string DriveFormat
        {
            // Unlike the space properties, this is not guarded, so an error from DriveInfo when
            // reading the format reaches the caller.
            get { return driveInfo.DriveFormat; }
        }

        public bool IsReady
        {
            get
            {
                // Removable drives give false without querying DriveInfo.IsReady at all.
                if(driveInfo.DriveType == DriveType.Removable)
                    return false;
                
                return driveInfo.IsReady;
            }
        }

        public long AvailableFreeSpace
        {
            get
            {
                try
                {
                    return driveInfo.AvailableFreeSpace;
                }
                catch
                {
                    // Any exception from DriveInfo yields 0, so callers see the same value for an
                    // unreadable drive and a full one.
                    return 0;
                }
            }
        }


        public string AvailableShortFormatedFreeSpace
        {
            // Uses the decimal units of FileSystemUtils.FormatLength, so an unreadable drive shows
            // as 0.00 B.
            get { return FileSystemUtils.FormatLength(AvailableFreeSpace); }
        }

        public long TotalFreeSpace
        {
            get
            {
                try
                {

                    return driveInfo.TotalFreeSpace;
                }
                catch
                {
                    // Errors give 0 here as well, the same as in AvailableFreeSpace.
                    return 0;
                }
            }
        }

        public long TotalSize
        {
            get
            {
                try
                {                       
                    return driveInfo.TotalSize;
                }
                catch
                {
                    return 0;
                }
            }
        }




        public FCDirectoryInfo RootDirectory
        {
            get
            {
                // Built once and cached, so later calls return the same instance.
                if(rootDirectory == null)
                    rootDirectory = new FCDirectoryInfo(new DirectoryInfoEx(driveInfo.RootDirectory));
                
                return rootDirectory;
            }
        }

        public string VolumeLabel
        {
            get
            {
                try
                {   
                    // Removable drives give null without reading the label, and any error while
                    // reading also gives null.
                    return driveInfo.DriveType == DriveType.Removable? null : driveInfo.VolumeLabel;
                }
                catch
                {
                    return null;
                }    
            }
            set
            {
                // Passed straight to DriveInfo with no try/catch, so failures reach the caller.
                driveInfo.VolumeLabel = value;
            }
        }
    }
}
