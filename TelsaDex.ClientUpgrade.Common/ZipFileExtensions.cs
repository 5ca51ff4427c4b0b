/*
 * Extracts a zip archive entry by entry, reporting progress after each one and stopping early when
 * a caller-owned flag is set. The path overload opens the archive and hands it to the archive
 * overloads, which default to not overwriting existing files. Each entry's target path is resolved
 * and must stay inside the destination folder. Entries ending in a separator become folders, and
 * the others become files whose parent folders are created first.
 */
using TelsaDex.ClientUpgrade.Contract;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace TelsaDex.ClientUpgrade.Common
{
    internal static class ZipFileExtensions
    {
        public static void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName,
            IProgress<CephProgressChangedEventArgs> progress, ref bool cancel)
        {
            if (sourceArchiveFileName == null)
                throw new ArgumentNullException("sourceArchiveFileName");

            using (ZipArchive archive = System.IO.Compression.ZipFile.Open(sourceArchiveFileName, ZipArchiveMode.Read))
            {
                ExtractToDirectory(archive, destinationDirectoryName, progress, ref cancel);
            }
        }

        public static void ExtractToDirectory(this ZipArchive source, string destinationDirectoryName,
            IProgress<CephProgressChangedEventArgs> progress, ref bool cancel)
        {
            ExtractToDirectory(source, destinationDirectoryName, progress, ref cancel, false);
        }



        public static void ExtractToDirectory(this ZipArchive source, string destinationDirectoryName,
            IProgress<CephProgressChangedEventArgs> progress, ref bool cancel, bool overwrite)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (destinationDirectoryName == null) throw new ArgumentNullException("destinationDirectoryName");

            // With its separator, so that a sibling folder whose name starts with this one's name
            // fails the check below.
            string fullDestDirPath = Directory.CreateDirectory(destinationDirectoryName).FullName
                .TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Counts every entry, folders included, against source.Entries.Count, so the last
            // report has Processed equal to Total.
            int progressProcessed = 0;
            foreach (ZipArchiveEntry entry in source.Entries)
            {
                if (cancel)
                {
                    // The cancel report carries the count already done, not including this entry,
                    // with Cancelled set to true.
                    var cancelProgressArg = new CephProgressChangedEventArgs(source.Entries.Count, progressProcessed,
                        entry.FullName, true, null);
                    progress.Report(cancelProgressArg);
                    return;
                }

                progressProcessed++;
                // GetFullPath collapses ".." segments, so an entry named ../a.txt resolves outside
                // the folder and fails the check below.
                string fullPath = Path.GetFullPath(Path.Combine(fullDestDirPath, entry.FullName));

                // Compared without regard to case, as Windows compares file names.
                if (!fullPath.StartsWith(fullDestDirPath, StringComparison.OrdinalIgnoreCase))
                    throw new IOException("File is extracting to outside of the folder specified.");

                // An entry name ending in a separator leaves an empty file name and marks a
                // folder, which must hold no data.
                if (Path.GetFileName(fullPath).Length == 0)
                {
                    if (entry.Length != 0)
                        throw new IOException("Directory entry with data.");

                    Directory.CreateDirectory(fullPath);
                }
                else
                {
                    System.IO.Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                    // Throws if the file already exists and overwrite is false.
                    System.IO.Compression.ZipFileExtensions.ExtractToFile(entry, fullPath, overwrite);
                }

                var progressArg = new CephProgressChangedEventArgs(source.Entries.Count, progressProcessed, entry.FullName,false, null);
                progress.Report(progressArg);
            }
        }
    }
}
