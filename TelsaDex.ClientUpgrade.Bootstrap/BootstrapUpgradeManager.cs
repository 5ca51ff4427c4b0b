using System;
using System.Collections.Generic;
using System.IO;
using TelsaDex.ClientUpgrade.Common;
using TelsaDex.ClientUpgrade.Contract;

namespace TelsaDex.ClientUpgrade.Bootstrap
{
    /// <summary>
    /// The upgrade of one program folder: download the package (its MD5 checked), extract it, back
    /// up the program's folder, copy the new files over it. A failed or cancelled task stops the
    /// upgrade; when that happens during the copy, the backup is copied back. Finished tells the
    /// outcome once the working files are removed.
    /// </summary>
    internal class BootstrapUpgradeManager : UpgradeManagerBase
    {
        /// <summary>
        /// Left as they are in the program's folder: the user's database, settings and log, and
        /// this program's own files (it is running).
        /// </summary>
        internal static readonly List<string> KeptItems = new List<string>
        {
            "TelsaDex.db", "TelsaDex.exe.config", "TelsaDex.log", "UpgradeBootstrap.exe", "UpgradeBootstrap.pdb"
        };

        private readonly UpgradeTarget target;
        private readonly string upgradeServiceUrl;
        private IUpgradeTask copyTask;
        private bool copyStarted;
        private volatile bool cancelRequested;

        public BootstrapUpgradeManager(UpgradeTarget target, string upgradeServiceUrl)
        {
            this.target = target;
            this.upgradeServiceUrl = upgradeServiceUrl;
        }

        public event EventHandler<UpgradeCompletedEventArgs> Finished;

        public override void Initialize()
        {
            UpgradeTarget t = target;
            AddTask(new DownloadUpgradePackageTask(1, "下载更新包", "正在下载 " + t.PackageName,
                upgradeServiceUrl + "Packages/" + Uri.EscapeDataString(t.PackageName), t.PackagePath, t.PackageSize, t.PackageMD5), 0.4);
            AddTask(new ExtractPackageTask(2, "解压更新包", "正在解压更新包", t.PackagePath, t.ExtractDirectory), 0.2);
            AddTask(new DirectoryCopyTask(3, "备份程序", "正在备份程序", t.AppDirectory, t.BackupDirectory, null), 0.2);
            copyTask = new DirectoryCopyTask(4, "更新程序", "正在更新程序文件", t.NewAppDirectory, t.AppDirectory, KeptItems);
            AddTask(copyTask, 0.2);

            NextTaskIsAboutToStart += (s, task) => copyStarted |= task == copyTask;
            // A cancel asked for between two tasks (or before the first has begun) reaches the
            // task that runs next.
            TaskProgressChanged += (s, e) =>
            {
                if (cancelRequested) e.Task.CancelAsync();
            };
            UpgradeCompleted += OnUpgradeCompleted;
        }

        /// <summary>Cancels the running task, or the next one to run.</summary>
        public void Cancel()
        {
            cancelRequested = true;
            CancelAsync();
        }

        private void OnUpgradeCompleted(object sender, UpgradeCompletedEventArgs e)
        {
            if ((e.Cancelled || e.Error != null) && copyStarted)
            {
                try
                {
                    Util.DirectoryCopy(target.BackupDirectory, target.AppDirectory, true, true, KeptItems);
                }
                catch (Exception ex)
                {
                    e = new UpgradeCompletedEventArgs(ex, true, null);
                }
            }
            try
            {
                foreach (string folder in new[] { target.PackageDirectory, target.ExtractDirectory })
                {
                    if (Directory.Exists(folder)) Directory.Delete(folder, true);
                }
            }
            catch (IOException)
            {
                // Left to the next upgrade, whose tasks replace them.
            }
            Finished?.Invoke(this, e);
        }
    }
}
