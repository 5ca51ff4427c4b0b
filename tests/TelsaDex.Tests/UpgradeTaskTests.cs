using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Threading;
using TelsaDex.ClientUpgrade.Common;
using TelsaDex.ClientUpgrade.Contract;
using Xunit;

namespace TelsaDex.Tests
{
    public class UpgradeTaskTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "upgrade-" + Guid.NewGuid().ToString("N"));
        private readonly string appDir;
        private readonly string packagePath;

        public UpgradeTaskTests()
        {
            string newBuild = Path.Combine(root, "build");
            Directory.CreateDirectory(Path.Combine(newBuild, "doc"));
            File.WriteAllText(Path.Combine(newBuild, "TelsaDex.exe"), "new");
            File.WriteAllText(Path.Combine(newBuild, "TelsaDex.db"), "empty database");
            File.WriteAllText(Path.Combine(newBuild, "doc", "readme.txt"), "doc");
            packagePath = Path.Combine(root, "package.zip");
            ZipFile.CreateFromDirectory(newBuild, packagePath);

            appDir = Path.Combine(root, "app");
            Directory.CreateDirectory(appDir);
            File.WriteAllText(Path.Combine(appDir, "TelsaDex.exe"), "old");
            File.WriteAllText(Path.Combine(appDir, "TelsaDex.db"), "user data");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private static string Md5Of(string file)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(file))).Replace("-", "").ToLowerInvariant();
            }
        }

        private UpgradeCompletedEventArgs Run(string md5)
        {
            string downloaded = Path.Combine(root, "download", "package.zip");
            string extracted = Path.Combine(root, "extract");
            var manager = new UpgradeManagerBase { TaskInterval = 0 };
            manager.AddTask(new DownloadUpgradePackageTask(1, "下载", "", new Uri(packagePath).AbsoluteUri,
                downloaded, new FileInfo(packagePath).Length, md5), 0.4);
            manager.AddTask(new ExtractPackageTask(2, "解压", "", downloaded, extracted), 0.3);
            manager.AddTask(new DirectoryCopyTask(3, "复制", "", extracted, appDir, new List<string> { "TelsaDex.db" }), 0.3);
            UpgradeCompletedEventArgs result = null;
            var done = new ManualResetEventSlim();
            manager.UpgradeCompleted += (s, e) => { result = e; done.Set(); };
            manager.StartAsync(0);
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            return result;
        }

        [Fact]
        public void PackageIsExtractedAndCopiedOverTheProgramKeepingExcludedItems()
        {
            var result = Run(Md5Of(packagePath));

            Assert.Null(result.Error);
            Assert.False(result.Cancelled);
            Assert.Equal("new", File.ReadAllText(Path.Combine(appDir, "TelsaDex.exe")));
            Assert.Equal("doc", File.ReadAllText(Path.Combine(appDir, "doc", "readme.txt")));
            Assert.Equal("user data", File.ReadAllText(Path.Combine(appDir, "TelsaDex.db")));
        }

        [Fact]
        public void WrongMd5StopsBeforeAnyFileOfTheProgramChanges()
        {
            var result = Run("00000000000000000000000000000000");

            Assert.True(result.Cancelled);
            Assert.Equal("更新包MD5验证错误。", result.Error.Message);
            Assert.Equal("old", File.ReadAllText(Path.Combine(appDir, "TelsaDex.exe")));
            Assert.False(Directory.Exists(Path.Combine(root, "extract")));
        }
    }
}
