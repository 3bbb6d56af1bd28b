/*
 * Keeps one process-wide map from a directory's full name to its FCDirectoryInfo, reached through
 * the lazily created Instance. Add, Remove and Clear call Destroy on each instance they drop from
 * the map, while the Get overloads only look entries up. GetCache hands out the table itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace FineCommander.Core.FileSystem
{
    public class FCDirectoryCache
    {
        private static FCDirectoryCache instance;

        /// <summary>
        /// Keys are FullName strings compared with the default case-sensitive string equality.
        /// </summary>
        private readonly Hashtable directories = new Hashtable();

        private FCDirectoryCache()
        {
        }

        public static FCDirectoryCache Instance
        {
            get
            {
                if(instance == null)
                    instance = new FCDirectoryCache();
                return instance;
            }
        }

        public void Add(FCDirectoryInfo fcDirectoryInfo)
        {
            // The indexer returns object, so != compares references. Re-adding the same instance
            // keeps it alive, while a different instance under the same name destroys the old one
            // first.
            if(directories[fcDirectoryInfo.FullName] != null && directories[fcDirectoryInfo.FullName] != fcDirectoryInfo)
            {
                ((FCDirectoryInfo)directories[fcDirectoryInfo.FullName]).Destroy();
            }
            directories[fcDirectoryInfo.FullName] = fcDirectoryInfo;
        }

        /// <summary>
        /// Removes the folder and every cached key below its path; removing C:\a keeps C:\ab.
        /// </summary>
        public void Remove(FCDirectoryInfo fcDirectoryInfo)
        {
            FCDirectoryInfo dirInfo = (FCDirectoryInfo)directories[fcDirectoryInfo.FullName];
            if(dirInfo != null)
            {
                dirInfo.Destroy();
                directories.Remove(fcDirectoryInfo.FullName);
            }
            // Matching keys are collected first, because removing entries from a Hashtable while
            // enumerating it makes the enumeration throw.
            List<string> destroyDirs = new List<string>();
            foreach(DictionaryEntry entry in directories)
            {
                string key = (string)entry.Key;
                // Trimming and then appending one separator gives the prefix C:\a\ for both C:\a
                // and C:\a\, so this check matches only descendants.
                if(key.StartsWith(fcDirectoryInfo.FullName.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar))
                {
                    destroyDirs.Add(key);
                }
            }
            foreach(string key in destroyDirs)
            {
                FCDirectoryInfo remDirInfo = (FCDirectoryInfo)directories[key];
                if(remDirInfo != null)
                {
                    remDirInfo.Destroy();
                    directories.Remove(key);
                }
            }
        }

        public FCDirectoryInfo Get(string path, bool isDirectory)
        {
            FCDirectoryInfo info;
            // For a directory the path itself is the key. For a file the parent folder's full name
            // is looked up, so C:\x\f.txt finds the entry for C:\x.
            if(isDirectory)
            {
                info = (FCDirectoryInfo)directories[path];
            }
            else
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
                // A root path has no parent directory, so a file path there cannot be mapped to a
                // cached folder.
                if(fileInfo.Directory == null)
                {
                    throw new ArgumentException("path");
                }
                info = (FCDirectoryInfo)directories[fileInfo.Directory.FullName];
            }
            return info;
        }

        public FCDirectoryInfo Get(string fullName)
        {
            return (FCDirectoryInfo)directories[fullName];
        }

        /// <summary>
        /// Returns the live table, so changes made through it skip the Destroy calls that the other
        /// methods make.
        /// </summary>
        public Hashtable GetCache()
        {
            return directories;
        }

        public void Clear()
        {
            foreach(DictionaryEntry entry in directories)
            {
                FCDirectoryInfo info = entry.Value as FCDirectoryInfo;
                if(info != null)
                {
                    info.Destroy();
                }
            }
            directories.Clear();
        }
    }
}
