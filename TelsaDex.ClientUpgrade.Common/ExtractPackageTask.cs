/*
 * Unpacks a zip package into a folder, replacing any folder already there, and turns the
 * extractor's per-entry progress into task progress and completion events. Extraction runs on the
 * calling thread. Progress goes through a Progress<T> created in the constructor, so reports are
 * posted to the synchronization context current at construction, or to the thread pool if there is
 * none. TaskCompleted for success or cancel comes from that handler, not from StartAsync.
 */
using TelsaDex.ClientUpgrade.Contract;
using System;
using System.IO;
using System.IO.Compression;

namespace TelsaDex.ClientUpgrade.Common
{
    public class ExtractPackageTask : UpgradeTaskInfo, IUpgradeTask
    {
        public event System.EventHandler<TaskCompletedEventArgs> TaskCompleted;
        public event System.EventHandler<TaskProgressChangedEventArgs> TaskProgressChanged;
        /// <summary>
        /// Passed by reference into the extractor, which checks it before each entry.
        /// </summary>
        private bool cancel = false;


        private string sourceArchiveFileName;
        private string destinationDirectoryName;

        private Progress<CephProgressChangedEventArgs> progress;

        public ExtractPackageTask(int taskId, string taskName, string taskDescription, string sourceArchiveFileName,
            string destinationDirectoryName)
        {
            this.Id = taskId;
            this.Name = taskName;
            this.Description = taskDescription;
            this.sourceArchiveFileName = sourceArchiveFileName;
            this.destinationDirectoryName = destinationDirectoryName;
            progress = new Progress<CephProgressChangedEventArgs>();
            progress.ProgressChanged += Progress_ProgressChanged;
        }



        public bool CanCancelAsync
        {
            get { return true; }
        }

        public void CancelAsync()
        {
            this.cancel = true;
        }

        public void Dispose()
        {
            
        }


        public void StartAsync()
        {
            try
            {
                if (Directory.Exists(this.destinationDirectoryName))
                {
                    // Removes the old folder with all its contents, so no files from an earlier
                    // extraction remain.
                    Directory.Delete(this.destinationDirectoryName, true);
                }
                ZipFileExtensions.ExtractToDirectory(this.sourceArchiveFileName, this.destinationDirectoryName, this.progress, ref this.cancel);
            }
            catch (Exception ex)
            {
                // Only failures are reported here. Success and cancel are reported from the
                // progress handler.
                TaskCompleted?.Invoke(this, new TaskCompletedEventArgs(ex, true, this, this.Name + "发生错误"));
            }
        }

        private void Progress_ProgressChanged(object sender, CephProgressChangedEventArgs e)
        {
            TaskProgressChanged?.Invoke(this, new TaskProgressChangedEventArgs(e.Total, e.Processed, e.CurrentItem, e.Cancelled, this, null));
            // Completion is the report in which every entry is processed, or a cancel report. An
            // archive with no entries makes no report, so this is never reached for it.
            if (e.Cancelled || e.Processed == e.Total)
            {
                string taskResult = e.Cancelled ? this.Name + "已放弃" : this.Name + "完成";
                TaskCompleted?.Invoke(this, new TaskCompletedEventArgs(null, e.Cancelled, this, taskResult));

            }
        }
    }
}
