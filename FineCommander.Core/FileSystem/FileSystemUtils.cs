/*
 * Static helpers that keep no state. They format sizes in decimal units, turn attribute flags into
 * letters, hash a file with MD5 into hex, and create every missing folder along a path.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace FineCommander.Core.FileSystem
{
    /// <summary>
    /// Class implements generic file system operations
    /// </summary>
    public class FileSystemUtils
    {
        /// <summary>
        /// Counts how many times the value can be divided by 1000, picks the unit from that count,
        /// then divides the original length by 1000 to that power. For example, 1,234,567 reduces
        /// to 1234 and then 1, so place is 2 and the result is 1.23 MB, with two decimals in the
        /// current culture's format.
        /// </summary>
        public static string FormatLength(long length)
        {            
            long d = length;
            int place = 0;
            string suf = null;
            // Integer division truncates toward zero, so a negative length gets the same unit as
            // its absolute value.
            while (d / 1000 != 0)
            {
                d = d / 1000;
                place++;
            }
            switch (place)
            {
                case 0:
                    suf = @" B";
                    break;
                case 1:
                    suf = @" KB";
                    break;
                case 2:
                    suf = @" MB";
                    break;
                case 3:
                    suf = @" GB";
                    break;
                case 4:
                    suf = @" TB";
                    break;
            }
            // Bytes are shown without dividing, so 999 prints as 999.00 B.
            double number = place == 0 ? length : length / Math.Pow(1000, place);
                                    
            return number.ToString("N2") + suf;
        }

        /// <summary>
        /// Tests each flag, so combined flags such as ReadOnly and Archive give "RA". Letters always
        /// come in the order R, H, S, A, and other flags are ignored.
        /// </summary>
        public static string FileAttributes(FileAttributes attributes)
        {
           
            StringBuilder builder = new StringBuilder();
            if ((attributes & System.IO.FileAttributes.ReadOnly) != 0)
            {
                builder.Append('R');
            }
            if ((attributes & System.IO.FileAttributes.Hidden) != 0)
            {
                builder.Append('H');
            }
            if ((attributes & System.IO.FileAttributes.System) != 0)
            {
                builder.Append('S');
            }
            if ((attributes & System.IO.FileAttributes.Archive) != 0)
            {
                builder.Append('A');
            }

            return builder.ToString();
        }

        /// <summary>
        /// Convert hash into string
        /// </summary>
        /// <param name="hash"></param>
        /// <returns></returns>
        public static string HashToString(byte[] hash)
        {
            if(hash == null)
                throw new ArgumentNullException("hash");
            
            // Each byte becomes two characters, so the capacity is exact.
            StringBuilder sb = new StringBuilder(hash.Length * 2);

            foreach (byte b in hash)
            {
                //append byte as hex string
                sb.Append(b.ToString("X2")); //two-character upper-case hexadecimal
            }

            //return the hash
            return sb.ToString();
        }

        public static string ComputeFileHash(string filename)
        {            
            // A missing file gives null rather than an exception.
            if(!File.Exists(filename))
                return null;
            // FileShare.Read lets other readers keep the file open while it is hashed. The result
            // is 32 upper-case hex characters.
            using(var stream = new FileStream(filename,FileMode.Open,FileAccess.Read,FileShare.Read))
                return HashToString(MD5.Create().ComputeHash(stream));
        }

        public static void RestoreCompletePath(string path)
        {
            if(path == null)
                throw new ArgumentNullException("path");
            
            var dirs = path.Split(Path.DirectorySeparatorChar);
            // The loop starts at 1, so the first element alone, such as "C:" of "C:\a\b", is never
            // checked. It then ensures "C:\a" and "C:\a\b" in that order, each parent before its
            // child.
            for (int i = 1; i < dirs.Length; i++)
            {
                var currentPath = string.Join(Path.DirectorySeparatorChar.ToString(), dirs, 0, i + 1);

                if(!Directory.Exists(currentPath))
                    Directory.CreateDirectory(currentPath);
            }
        }
    }
}
