using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using TelsaDex.ClientUpgrade.Contract;

namespace TelsaDex.ClientUpgrade.Bootstrap
{
    /// <summary>
    ///   UpgradeBootstrap.exe curVersion pkgName pkgVersion size md5 appPath
    /// as Context.CheckUpgradePackageInfo starts it before the program closes: installs the package
    /// into appPath's folder, showing the progress, then starts the program again (the new build,
    /// or the old one when the upgrade failed or was cancelled).
    /// </summary>
    internal static class Program
    {
        /// <summary>The upgrade service's port, as in TelsaDexConfig.UpgradeServiceUrl.</summary>
        private const int UpgradeServicePort = 17386;

        [STAThread]
        private static int Main(string[] args)
        {
            UpgradeTarget target;
            try
            {
                target = ReadTarget(args);
            }
            catch (Exception)
            {
                MessageBox.Show("用法：UpgradeBootstrap.exe curVersion pkgName pkgVersion size md5 appPath", "TelsaDex");
                return 1;
            }

            // A task that throws ends this process: the program is then started as it is.
            AppDomain.CurrentDomain.UnhandledException += (s, e) => StartProgram(target);
            var manager = new BootstrapUpgradeManager(target, UpgradeServiceUrl(target));
            // Before any control exists: the extraction's progress (a Progress<T>) then arrives on
            // the thread pool and the tasks after it run there, not on the window's thread.
            manager.Initialize();
            Application.EnableVisualStyles();
            Application.Run(new UpgradeForm(manager, target));
            manager.Dispose();
            StartProgram(target);
            return 0;
        }

        /// <summary>
        /// The arguments as an UpgradeTarget. Its working folders are in a folder beside the
        /// program's ("net48.upgrade" beside "net48"), so the program's folder changes only when
        /// the new files are copied over it.
        /// </summary>
        internal static UpgradeTarget ReadTarget(string[] args)
        {
            if (args.Length != 6)
            {
                throw new ArgumentException("Six arguments expected.");
            }
            string appPath = Path.GetFullPath(args[5]);
            string work = Path.Combine("..", Path.GetFileName(Path.GetDirectoryName(appPath)) + ".upgrade");
            return new UpgradeTarget
            {
                CurVersion = args[0],
                PackageName = args[1],
                PackageVersion = args[2],
                PackageSize = long.Parse(args[3], CultureInfo.InvariantCulture),
                PackageMD5 = args[4],
                AppPath = appPath,
                ZipedPackageFolder = Path.Combine(work, "Package"),
                ExtractedFolder = Path.Combine(work, "Extracted"),
                BackupFolder = Path.Combine(work, "Backup-" + args[0]),
                // The package holds the program's folder at its root.
                NewAppFolder = ""
            };
        }

        /// <summary>The upgrade service on the program's server: the ServerHost of its .config.</summary>
        private static string UpgradeServiceUrl(UpgradeTarget target)
        {
            string host = XDocument.Load(target.AppPath + ".config").Root.Element("appSettings").Elements("add")
                .Single(a => (string)a.Attribute("key") == "ServerHost").Attribute("value").Value;
            return "http://" + host + ":" + UpgradeServicePort + "/Upgrade/";
        }

        private static void StartProgram(UpgradeTarget target)
        {
            Process.Start(new ProcessStartInfo(target.AppPath) { WorkingDirectory = target.AppDirectory });
        }
    }
}
