/*
 * Copies a directory tree into another as one step of an upgrade, skipping files and folders whose
 * bare name is in an exclusion list. StartAsync first counts the files that will be copied, then
 * walks the tree recursively, and each copied file calls FileCopiedSubscriber, which raises
 * progress against that count. The copy runs on the calling thread, and TaskCompleted is raised
 * before StartAsync returns. CancelAsync only sets a flag that the walk checks before each file
 * and subfolder, so a cancel stops the copy between files and leaves what was already copied in
 * place.
 */
using TelsaDex.ClientUpgrade.Contract;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TelsaDex.ClientUpgrade.Common
{
    public class DirectoryCopyTask : UpgradeTaskInfo, IUpgradeTask
    {
        private string srcDir;
        private string destDir;
        /// <summary>
        /// Set by CancelAsync and passed by reference into DirectoryCopy, so the recursive walk
        /// sees the change while it runs.
        /// </summary>
        private bool cancelled;
        private int fileTotalCount;
        private int curfileCopiedCount;
        private List<string> excludedItems;

        public DirectoryCopyTask(int taskId, string taskName, string taskDescription, string srcDir, string destDir,
            List<string> excludedItems)
        {
            this.Id = taskId;
            this.Name = taskName;
            this.Description = taskDescription;
            this.srcDir = srcDir;
            this.destDir = destDir;
            this.excludedItems = excludedItems;
        }

        public event System.EventHandler<TaskCompletedEventArgs> TaskCompleted;

        public event System.EventHandler<TaskProgressChangedEventArgs> TaskProgressChanged;

        public bool CanCancelAsync
        {
            get { return true; }
        }

        public void CancelAsync()
        {
            this.cancelled = true;
        }

        public void StartAsync()
        {
            try
            {
                DirectoryInfo info = new DirectoryInfo(this.srcDir);
                // Counts a file unless some segment of its path below the source root is an
                // excluded name, which matches the walk, where a file inside an excluded folder is
                // never reached. E.g. with excluded {"logs"}, source\logs\a.txt splits into "",
                // "logs", "a.txt" and is not counted.
                this.fileTotalCount =
                    info.EnumerateFiles("*.*", SearchOption.AllDirectories).Count(f => excludedItems == null ||
                        !f.FullName.Substring(info.FullName.Length).Split(Path.DirectorySeparatorChar).Any(excludedItems.Contains));
                DirectoryCopy(this.srcDir, destDir, true, true, this.FileCopiedSubscriber, excludedItems,ref cancelled);
                string taskResult = this.cancelled ? this.Name + "已放弃" : this.Name + "完成";
                // A cancel is reported as a finished task with Cancelled set and no error, which
                // makes the manager end the upgrade.
                TaskCompleted?.Invoke(this, new TaskCompletedEventArgs(null, this.cancelled, this, taskResult));
            }
            catch (Exception ex)
            {
                // Any failure, a missing source folder included, is reported with its exception
                // and Cancelled set to true, so the upgrade stops.
                TaskCompleted?.Invoke(this, new TaskCompletedEventArgs(ex, true, this, this.Name + "发生错误"));
            }
        }

        public void Dispose()
        {
            
        }


        private void FileCopiedSubscriber(string fileName)
        {
            // Incremented before raising, so the first copied file reports 1 of fileTotalCount.
            this.curfileCopiedCount++;
            TaskProgressChanged?.Invoke(this,
                new TaskProgressChangedEventArgs(fileTotalCount, curfileCopiedCount, fileName, false, this, null));
        }


        /// <summary>
        /// Copies one folder's files before descending into its subfolders, creating the
        /// destination folder if absent. Files are overwritten when overrite is true. At every
        /// level, exclusion matches the bare file or folder name, not a relative path.
        /// </summary>
        private static void DirectoryCopy(string sourceDirName, string destDirName, bool overrite, bool copySubDirs,
            Action<string> fileCopiedSubscriber, List<string> excludedItems, ref bool cancelled)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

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
                // Checked before each file, so a cancel lands between copies. Outer levels test
                // the same flag before their next subfolder, so they return too.
                if (cancelled)
                {
                    return;
                }
                // Create the path to the new copy of the file.
                if (excludedItems == null || !excludedItems.Contains(file.Name))
                {
                    string temppath = System.IO.Path.Combine(destDirName, file.Name);
                    // Copy the file.
                    file.CopyTo(temppath, overrite);
                    fileCopiedSubscriber(file.FullName);
                }
            }


            // If copySubDirs is true, copy the subdirectories.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    if (cancelled)
                    {
                        return;
                    }

                    if (excludedItems == null || !excludedItems.Contains(subdir.Name))
                    {
                        string temppath = System.IO.Path.Combine(destDirName, subdir.Name);


                        // Copy the subdirectories.
                        DirectoryCopy(subdir.FullName, temppath, overrite, copySubDirs, fileCopiedSubscriber,
                            excludedItems, ref cancelled);
                    }
                }
            }
        }
    }
}
