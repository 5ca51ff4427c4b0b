using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Practices.Unity;
using TelsaDex.DI;
using TelsaDex.View.Presenter;

namespace TelsaDex.App
{
    /// <summary>
    /// The program: its name, this machine's id and the main container.
    /// </summary>
    public static class TelsaDexApp
    {
        public const string ApplicationName = "TelsaDex";

        private static readonly Lazy<IUnityContainer> mainContainer =
            new Lazy<IUnityContainer>(CompositionRoot.CreateContainer);

        private static readonly Lazy<string> machineId = new Lazy<string>(ReadMachineId);

        /// <summary>
        /// Identifies this machine to the licence server; the same on every start.
        /// </summary>
        public static string MachineId
        {
            get { return machineId.Value; }
        }

        public static IUnityContainer GetMainContainer()
        {
            return mainContainer.Value;
        }

        [STAThread]
        private static void Main()
        {
            TelsaDex.DAL_SQLite.DatabaseCreator.CreateIfMissing();
            // Under Mono a synchronous WCF call made on a thread that has the Windows Forms
            // synchronization context can wait for that thread until it times out, and the program
            // calls its server from the window's thread; nothing of it posts to that context.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            Application.EnableVisualStyles();
            MainPresenter presenter = GetMainContainer().Resolve<MainPresenter>();
            presenter.Initialize();
            Application.Run((Form)presenter.View);
        }

        private static string ReadMachineId()
        {
            const string systemIdFile = "/etc/machine-id";
            string source = File.Exists(systemIdFile) ? File.ReadAllText(systemIdFile).Trim() : Environment.MachineName;
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(source));
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }
    }
}
