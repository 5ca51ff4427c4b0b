using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace TelsaDex.ClientUpgrade.Common
{
    public class Util
    {
        /// <summary>
        /// Excluded names are compared to bare file and folder names, case-sensitively, at every
        /// depth.
        /// </summary>
        public static void DirectoryCopy(string sourceDirName, string destDirName, bool overrite, bool copySubDirs, List<string> excludedItems)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            // Subfolders are listed before the destination is created. A destination inside the
            // source is therefore not copied into itself at this level.
            DirectoryInfo[] dirs = dir.GetDirectories();
            // If the destination directory doesn't exist, create it. 

            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the file contents of the directory to copy.
            FileInfo[] files = dir.GetFiles();

            foreach (FileInfo file in files)
            {
                // Create the path to the new copy of the file.
                if (excludedItems == null || !excludedItems.Contains(file.Name))
                {
                    // With overrite false, an existing destination file makes CopyTo throw, and
                    // the copy is left partly done.
                    string temppath = Path.Combine(destDirName, file.Name);
                    // Copy the file.
                    file.CopyTo(temppath, overrite);
                }
            }


            // If copySubDirs is true, copy the subdirectories.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    if (excludedItems == null || !excludedItems.Contains(subdir.Name))
                    {
                        string temppath = Path.Combine(destDirName, subdir.Name);


                        // Copy the subdirectories.
                        DirectoryCopy(subdir.FullName, temppath, overrite, copySubDirs,excludedItems);
                    }
                }
            }
        }
    }
}
