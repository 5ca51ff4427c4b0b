// TelsaDexServer: a stand-in for the vendor's server that TelsaDex talks to (the WCF service
// CyreTro.IMKCephService for licences, notices, feedback and payments, and the HTTP upgrade
// service). The vendor's server is not available; this small replacement was written from the
// program's callers (TelsaDex.BLL/Authorization/Validator.cs, Context.cs). It refuses every
// licence, never marks a trade paid, and keeps what it is told in one plain data file beside it.
//
//   mono TelsaDexServer.exe [servicePort] [upgradePort] [dataFolder]
//
// Ports and folder default to the appSettings of TelsaDexServer.exe.config (17385, 17386, the
// program's folder). It listens on 127.0.0.1 only.
using System;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.Threading;

namespace TelsaDexServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int servicePort = int.Parse(args.Length > 0 ? args[0] : Setting("ServicePort", "17385"));
            int upgradePort = int.Parse(args.Length > 1 ? args[1] : Setting("UpgradePort", "17386"));
            string exeFolder = AppDomain.CurrentDomain.BaseDirectory;
            string folder = Path.Combine(exeFolder, args.Length > 2 ? args[2] : Setting("DataFolder", ""));
            Directory.CreateDirectory(folder);

            // A new data folder starts from the data file shipped beside the program.
            string dataPath = Path.Combine(folder, DataFile.FileName);
            if (!File.Exists(dataPath))
            {
                File.Copy(Path.Combine(exeFolder, DataFile.FileName), dataPath);
            }
            string packages = Path.Combine(folder, "packages");
            Directory.CreateDirectory(packages);

            string serviceAddress = "http://127.0.0.1:" + servicePort + "/MKCephService";
            var host = new ServiceHost(new MKCephService(new DataFile(dataPath)));
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = 4 * 1024 * 1024 };
            binding.ReaderQuotas.MaxStringContentLength = 4 * 1024 * 1024;
            host.AddServiceEndpoint(typeof(CyreTro.IMKCephService), binding, serviceAddress);
            host.Open();

            var upgrade = new UpgradeServer(packages, upgradePort);

            Console.WriteLine("IMKCephService: " + serviceAddress);
            Console.WriteLine("Upgrade:        http://127.0.0.1:" + upgradePort + "/Upgrade/");
            Console.WriteLine("Data file:      " + dataPath);
            Console.WriteLine("Packages:       " + packages);
            Console.WriteLine("TelsaDexServer ready (Ctrl+C stops it)");

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();

            upgrade.Stop();
            host.Close();
            return 0;
        }

        private static string Setting(string key, string fallback)
        {
            return ConfigurationManager.AppSettings[key] ?? fallback;
        }
    }
}
