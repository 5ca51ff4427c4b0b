/*
 * Runs BootstrapUpgradeManager against a temporary tree with a new build and an old program
 * folder. The new build is zipped into the packages folder of the shared fixture server. The old
 * program folder holds an exe, a config and a database. Run builds the arguments, waits for
 * Finished and returns its result, and the tests then read the program folder and its sibling work
 * folder. The constructor rebuilds the package before every test, so a package damaged by one test
 * does not reach the next. Dispose removes the whole tree.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using TelsaDex.ClientUpgrade.Bootstrap;
using TelsaDex.ClientUpgrade.Contract;
using Xunit;

namespace TelsaDex.Tests
{
    /// <summary>
    /// UpgradeBootstrap's upgrade of a temporary program folder with a package the stand-in serves,
    /// started with the arguments Context.CheckUpgradePackageInfo gives it.
    /// </summary>
    public class UpgradeBootstrapTests : IClassFixture<StandInServer>, IDisposable
    {
        /// <summary>
        /// The package's file name is used both as an upgrade argument and as its file name in the
        /// server's packages folder.
        /// </summary>
        private const string PackageName = "TelsaDex-9.0.0.zip";
        private readonly StandInServer server;
        private readonly string root = Path.Combine(Path.GetTempPath(), "bootstrap-" + Guid.NewGuid().ToString("N"));
        private readonly string appDir;
        private readonly string packagePath;

        public UpgradeBootstrapTests(StandInServer server)
        {
            this.server = server;
            server.EnsureRunning();
            string newBuild = Path.Combine(root, "build");
            // A doc subfolder gives the package a nested folder, on which the failed-copy test
            // relies.
            Directory.CreateDirectory(Path.Combine(newBuild, "doc"));
            File.WriteAllText(Path.Combine(newBuild, "TelsaDex.exe"), "new");
            // The new build ships its own config and database, which the upgrade must not put over
            // the user's copies.
            File.WriteAllText(Path.Combine(newBuild, "TelsaDex.exe.config"), "shipped settings");
            File.WriteAllText(Path.Combine(newBuild, "TelsaDex.db"), "empty database");
            File.WriteAllText(Path.Combine(newBuild, "doc", "readme.txt"), "doc");
            packagePath = Path.Combine(server.Folder, "packages", PackageName);
            // ZipFile.CreateFromDirectory throws when the zip already exists, so a package left by
            // an earlier test is removed first.
            File.Delete(packagePath);
            ZipFile.CreateFromDirectory(newBuild, packagePath);

            appDir = Path.Combine(root, "app");
            Directory.CreateDirectory(appDir);
            // Three entries: the tests count them to show that a stopped upgrade added nothing.
            File.WriteAllText(Path.Combine(appDir, "TelsaDex.exe"), "old");
            File.WriteAllText(Path.Combine(appDir, "TelsaDex.exe.config"), "user settings");
            File.WriteAllText(Path.Combine(appDir, "TelsaDex.db"), "user data");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private string App(string file) => File.ReadAllText(Path.Combine(appDir, file));

        private static string MD5Of(string file)
        {
            using (var hash = MD5.Create())
                return string.Concat(hash.ComputeHash(File.ReadAllBytes(file)).Select(b => b.ToString("x2")));
        }

        private UpgradeCompletedEventArgs Run(string md5, bool cancel = false)
        {
            // The arguments are: old version, package name, new version, package size in bytes,
            // MD5 and the program's path.
            string[] args = { "1.0.0", PackageName, "9.0.0", new FileInfo(packagePath).Length.ToString(), md5, Path.Combine(appDir, "TelsaDex.exe") };
            using (var manager = new BootstrapUpgradeManager(Program.ReadTarget(args), server.UpgradeUrl) { TaskInterval = 0 })
            {
                // As in Main, with no synchronization context: the extraction reports on the pool.
                Task.Run(() => manager.Initialize()).Wait();
                UpgradeCompletedEventArgs result = null;
                var done = new ManualResetEventSlim();
                // Subscribed before StartAsync, so a quick finish is not missed.
                manager.Finished += (s, e) => { result = e; done.Set(); };
                manager.StartAsync(0);
                // Cancel comes straight after the start, possibly before the first task has begun.
                if (cancel) manager.Cancel();
                // The wait is bounded, so a hung upgrade fails the test instead of blocking it.
                Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
                return result;
            }
        }

        [Fact]
        public void UpgradeInstallsTheNewBuildKeepingTheUsersDatabaseAndSettings()
        {
            UpgradeCompletedEventArgs result = Run(MD5Of(packagePath));

            Assert.Null(result.Error);
            Assert.False(result.Cancelled);
            Assert.Equal("new", App("TelsaDex.exe"));
            Assert.Equal("doc", App(Path.Combine("doc", "readme.txt")));
            Assert.Equal("user data", App("TelsaDex.db"));
            Assert.Equal("user settings", App("TelsaDex.exe.config"));
            // The work folder sits beside the program folder, and the backup is named after the
            // old version.
            string work = Path.Combine(root, "app.upgrade");
            Assert.Equal("old", File.ReadAllText(Path.Combine(work, "Backup-1.0.0", "TelsaDex.exe")));
            // Only the backup is left in the work folder after a successful upgrade.
            Assert.Equal(new[] { "Backup-1.0.0" }, Directory.GetDirectories(work).Select(Path.GetFileName));
        }

        [Fact]
        public void WrongMd5StopsBeforeAnyFileOfTheProgramChanges()
        {
            UpgradeCompletedEventArgs result = Run("00000000000000000000000000000000");

            Assert.True(result.Cancelled);
            Assert.Equal("更新包MD5验证错误。", result.Error.Message);
            Assert.Equal("old", App("TelsaDex.exe"));
            Assert.Equal(3, Directory.GetFileSystemEntries(appDir).Length);
            // The MD5 check comes before the backup, so no backup folder exists.
            Assert.False(Directory.Exists(Path.Combine(root, "app.upgrade", "Backup-1.0.0")));
        }

        /// <summary>A package that can't be saved, or that is no zip, ends the upgrade with its error.</summary>
        [Fact]
        public void PackageThatCantBeSavedOrExtractedEndsTheUpgradeWithItsError()
        {
            // A file where the package's folder goes.
            Directory.CreateDirectory(Path.Combine(root, "app.upgrade"));
            // A file named Package blocks the folder for the download, so saving ends with an
            // IOException.
            File.WriteAllText(Path.Combine(root, "app.upgrade", "Package"), "a file");
            UpgradeCompletedEventArgs result = Run(MD5Of(packagePath));
            Assert.True(result.Cancelled);
            Assert.IsAssignableFrom<IOException>(result.Error);

            File.Delete(Path.Combine(root, "app.upgrade", "Package"));
            // The text is not a zip; its own MD5 is passed, so the check passes and the extraction
            // throws InvalidDataException.
            File.WriteAllText(packagePath, "damaged");
            result = Run(MD5Of(packagePath));
            Assert.True(result.Cancelled);
            Assert.IsType<InvalidDataException>(result.Error);
            Assert.Equal("old", App("TelsaDex.exe"));
        }

        /// <summary>The copy fails after the program's files were replaced: the backup is put back.</summary>
        [Fact]
        public void FailedCopyPutsTheBackupBack()
        {
            // A file where the new build has a folder: the copy fails after the top folder's files.
            File.WriteAllText(Path.Combine(appDir, "doc"), "a file");

            // A file "doc" stands where the new build has a folder, so the copy fails partway.
            UpgradeCompletedEventArgs result = Run(MD5Of(packagePath));

            Assert.True(result.Cancelled);
            Assert.NotNull(result.Error);
            // The old exe is back, so the backup was restored; the database stayed the user's.
            Assert.Equal("old", App("TelsaDex.exe"));
            Assert.Equal("user data", App("TelsaDex.db"));
        }

        /// <summary>Cancel, even before a task has begun, stops the upgrade; the program stays as it was.</summary>
        [Fact]
        public void CancelStopsTheUpgrade()
        {
            UpgradeCompletedEventArgs result = Run(MD5Of(packagePath), cancel: true);

            Assert.True(result.Cancelled);
            Assert.Null(result.Error);
            Assert.Equal("old", App("TelsaDex.exe"));
            // Still three entries: the cancelled upgrade left nothing behind.
            Assert.Equal(3, Directory.GetFileSystemEntries(appDir).Length);
        }
    }
}
