/*
 * Downloads an upgrade package with WebClient, saves it to disk and checks its MD5 against the
 * expected value. StartAsync only starts the download. WebClient then raises progress and
 * completion callbacks, and the completion handler writes the bytes, hashes the written file and
 * raises TaskCompleted. A cancelled download, an error and a hash mismatch are each reported with
 * Cancelled set, which stops the upgrade manager, and only a matching hash reports success. The
 * whole package is held in memory as one byte array before it is written.
 */
using TelsaDex.ClientUpgrade.Contract;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace TelsaDex.ClientUpgrade.Common
{
    public class DownloadUpgradePackageTask : UpgradeTaskInfo, IUpgradeTask
    {
        public event System.EventHandler<TaskCompletedEventArgs> TaskCompleted;
        public event System.EventHandler<TaskProgressChangedEventArgs> TaskProgressChanged;

        const double downloadRatio = 0.95; //下载比例
        const double saveRatio = 0.05; //保存更新包比例

        /// <summary>
        /// Created on the first StartAsync and kept for CancelAsync and Dispose.
        /// </summary>
        private WebClient downloadClient;
        private string downloadUri;
        private string packageFilePath;
        /// <summary>
        /// Expected size in bytes, used for progress only when the server gives no length.
        /// </summary>
        private long packageSize;
        /// <summary>
        /// Compared as-is, with case, against a lowercase hex digest, so it must be lowercase to
        /// match.
        /// </summary>
        private string packageMD5;

        public DownloadUpgradePackageTask(int taskId, string taskName, string taskDescription, string downloadUri,
            string packageFilePath, long packageSize, string packageMD5)
        {
            this.Id = taskId;
            this.Name = taskName;
            this.Description = taskDescription;
            this.downloadUri = downloadUri;
            this.packageFilePath = packageFilePath;
            this.packageSize = packageSize;
            this.packageMD5 = packageMD5;
        }

        public bool CanCancelAsync
        {
            get { return true; }
        }

        public void CancelAsync()
        {
            // Does nothing before StartAsync. After it, WebClient ends the download and raises
            // DownloadDataCompleted with Cancelled set.
            this.downloadClient?.CancelAsync();
        }

        public void StartAsync()
        {
            if (downloadClient == null)
            {
                downloadClient = new WebClient();
            }

            // Handlers are attached before the download starts, so no early callback is missed.
            downloadClient.DownloadProgressChanged +=
                new DownloadProgressChangedEventHandler(DownloadClient_DownloadProgressChanged);
            downloadClient.DownloadDataCompleted +=
                new DownloadDataCompletedEventHandler((DownloadClient_DownloadDataCompleted));
            downloadClient.DownloadDataAsync(new Uri(downloadUri));
        }

        private void DownloadClient_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            // Reading e.Result throws when the call was cancelled or failed, so both cases return
            // before it is used.
            if (e.Cancelled)
            {
                this.TaskCompleted?.Invoke(this,
                    new TaskCompletedEventArgs(null, true, this, this.Name + "已放弃。"));
                return;
            }

            if (e.Error != null)
            {
                this.TaskCompleted?.Invoke(this,
                    new TaskCompletedEventArgs(e.Error, true, this, this.Name + "发生错误"));
                return;
            }

            using (MemoryStream stream = new MemoryStream(e.Result))
            {
                bool verified;
                try
                {
                    // Creates the parent folder and removes any old package, so the new file is
                    // written from empty.
                    var downloadDir = Directory.GetParent(packageFilePath);
                    if (!downloadDir.Exists)
                    {
                        downloadDir.Create();
                    }

                    if (File.Exists(packageFilePath))
                    {
                        File.Delete(packageFilePath);
                    }
                
                    using (FileStream fs = new FileStream(packageFilePath, FileMode.Create, FileAccess.Write))
                    {
                        stream.WriteTo(fs);
                    }

                    // Hashes the file as written to disk, not the bytes in memory. A write or hash
                    // failure goes to the catch below and is reported as an error.
                    verified = VerifyMD5();
                }
                catch (Exception ex)
                {
                    this.TaskCompleted?.Invoke(this,
                        new TaskCompletedEventArgs(ex, true, this, this.Name + "发生错误"));
                    return;
                }

                if (verified)
                {
                    this.TaskCompleted?.Invoke(this, new TaskCompletedEventArgs(null, false,
                        this,
                        this.Name + "完成。"));
                }
                else
                {
                    // A mismatch is turned into an exception so listeners get a non-null Error,
                    // with Cancelled set to stop the upgrade.
                    var ex = new Exception("更新包MD5验证错误。");
                    this.TaskCompleted?.Invoke(this, new TaskCompletedEventArgs(ex, true, this,
                        this.Name + " MD5验证错误。"));
                }
            }
        }

        private void DownloadClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // TotalBytesToReceive is -1 when the server sends no length, and then packageSize is
            // used. E.g. 5,242,880 of 10,485,760 bytes gives "5.00M / 10.00M".
            var totalSize = e.TotalBytesToReceive > 0 ? e.TotalBytesToReceive : packageSize;
            double totalMB = (double)totalSize / 1024 / 1024;
            var downloadedMB = (double)e.BytesReceived / 1024 / 1024;
            string description = $"{downloadedMB:N2}M / {totalMB:N2}M";
            TaskProgressChanged?.Invoke(this,
                new TaskProgressChangedEventArgs(totalSize, e.BytesReceived, description, false, this, null));
        }

        bool VerifyMD5()
        {
            var calcMD5 = GetMD5HashFromFile(this.packageFilePath);
            return this.packageMD5 == calcMD5;
        }


        /// <summary>
        /// Reads the whole file through MD5 and writes each of the 16 hash bytes as two lowercase
        /// hex digits, giving a 32-character string.
        /// </summary>
        private static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                using (FileStream file = new FileStream(fileName, FileMode.Open))
                {
                    byte[] retVal;
                    using (MD5 md5 = new MD5CryptoServiceProvider())
                    {
                        retVal = md5.ComputeHash(file);
                    }
                    StringBuilder builder = new StringBuilder();
                    for (int i = 0; i < retVal.Length; i++)
                    {
                        builder.Append(retVal[i].ToString("x2"));
                    }
                    return builder.ToString();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void Dispose()
        {
            // Only the WebClient needs releasing, and it is null if StartAsync was never called.
            downloadClient?.Dispose();
        }
    }
}
