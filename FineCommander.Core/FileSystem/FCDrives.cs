/*
 * Holds the process-wide list of drives in a single instance. It raises OnChangedDrives when
 * RefreshDrives receives a list that differs from the stored one in count or in any name-and-type
 * pair.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using FineCommander.Core.FileSystem.Collections;
using System.Runtime.CompilerServices;

using Exceptions = FineCommander.Core.Exceptions;

namespace FineCommander.Core.FileSystem
{
	public class FCDrives
	{
		public static readonly FCDrives Instance = new FCDrives ();
		private FCDrives ()
		{
		}

		public event ChangedDrivesEventHandler OnChangedDrives;

		private FCDriveList drives = new FCDriveList ();
		public FCDriveList Drives
		{
			get
			{
				return drives;
			}
		}

		private bool NeedUpdate (ICollection<FCDriveInfo> newDrives)
		{
			if (newDrives == null)
			{
				throw new ArgumentNullException ("newDrives");
			}
			if (newDrives.Count != drives.Count)
			{
				return true;
			}

			foreach (var newDrive in newDrives)
			{
			    // Example: the old list has C: Fixed and D: CDRom, and the new list has C: Fixed
			    // and D: Removable; D: finds no match, so an update is needed. SingleOrDefault
			    // throws if the old list holds two drives with the same name and type.
			    var oldDrive = drives.SingleOrDefault(p =>
			        {
			            return p.Name == newDrive.Name &&
			                   p.DriveType == newDrive.DriveType;
			        });
			    if (oldDrive == null)
				{
					return true;
				}
			}

			return false;
		}

		public void RefreshDrives (FCDriveList newDrives)
		{
			if (newDrives == null)
			{
				throw new ArgumentNullException ("newDrives");
			}
			if (NeedUpdate (newDrives))
			{
				// The caller's list object itself becomes the stored list, and it is replaced only
				// when a difference was found.
				drives = newDrives;
				if (OnChangedDrives != null)
				{
					OnChangedDrives (this, new EventArgs ());
				}
			}
		}

		public FCDriveInfo GetFirstFixedDrive ()
		{
            foreach (var p in drives)
            {
                var fcDriveInfo = drives.FirstOrDefault(pp => pp.DriveType == DriveType.Fixed);
			    if (fcDriveInfo != null)
			    {
			        return fcDriveInfo;
			    }
			}
			return null;
		}

		public delegate void ChangedDrivesEventHandler (object sender, EventArgs args);
	}
}
