using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using CyreTro;
using TelsaDex.BLL;
using TelsaDex.BLL.Authorization;
using Xunit;

namespace TelsaDex.Tests
{
    /// <summary>
    /// The stand-in server stubs/TelsaDexServer, run as a child process on free loopback ports with
    /// a temporary data folder, and an AppDomain whose .config (a copy of this run's, with the
    /// client endpoint's address rewritten) points Validator at it. A separate domain is needed:
    /// Mono does not re-read a .config section that was read once (RefreshSection has no effect),
    /// and it also gives that domain its own Validator.Instance.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        private readonly AppDomain validatorDomain;
        private Process process;

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "telsadexserver-" + Guid.NewGuid().ToString("N"));
        public int ServicePort { get; }
        public int UpgradePort { get; }

        public StandInServer()
        {
            var listeners = new[] { new TcpListener(IPAddress.Loopback, 0), new TcpListener(IPAddress.Loopback, 0) };
            foreach (var l in listeners) l.Start();
            ServicePort = ((IPEndPoint)listeners[0].LocalEndpoint).Port;
            UpgradePort = ((IPEndPoint)listeners[1].LocalEndpoint).Port;
            foreach (var l in listeners) l.Stop();
            Directory.CreateDirectory(Folder);

            XDocument config = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            config.Descendants("endpoint").Single(e => (string)e.Attribute("name") == "WSHttpBinding_IMKCephService")
                .SetAttributeValue("address", "http://127.0.0.1:" + ServicePort + "/MKCephService");
            string configFile = Path.Combine(Folder, "TelsaDex.Tests.dll.config");
            config.Save(configFile);
            var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = configFile };
            validatorDomain = AppDomain.CreateDomain("Validator", null, setup);
            validatorDomain.SetData("DataFile", DataFile);
        }

        public string DataFile => Path.Combine(Folder, "TelsaDexServer.data.xml");

        public string UpgradeUrl => "http://127.0.0.1:" + UpgradePort + "/Upgrade/";

        /// <summary>
        /// Runs body in the Validator's domain. It must capture nothing (it is copied there); a
        /// failure comes back as an Exception with the original's text.
        /// </summary>
        public void InValidatorDomain(Action body)
        {
            validatorDomain.DoCallBack(new Call { Body = body }.Invoke);
        }

        [Serializable]
        private class Call
        {
            public Action Body;

            public void Invoke()
            {
                try { Body(); }
                catch (Exception ex) { throw new Exception(ex.ToString()); }
            }
        }

        public void EnsureRunning()
        {
            if (process != null) return;
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "TelsaDex.slnx"))) root = Path.GetDirectoryName(root.TrimEnd('/', '\\'));
#if DEBUG
            string configuration = "Debug";
#else
            string configuration = "Release";
#endif
            string exe = Path.Combine(root, "stubs", "TelsaDexServer", "bin", configuration, "net48", "TelsaDexServer.exe");
            var start = new ProcessStartInfo("mono", $"\"{exe}\" {ServicePort} {UpgradePort} \"{Folder}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            process = Process.Start(start);
            var ready = new ManualResetEventSlim();
            process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("ready")) ready.Set(); };
            process.BeginOutputReadLine();
            Assert.True(ready.Wait(TimeSpan.FromSeconds(60)), "the stand-in did not start: " + exe);
        }

        public void Stop()
        {
            if (process == null) return;
            process.Kill();
            process.WaitForExit();
            process.Dispose();
            process = null;
        }

        public void Dispose()
        {
            Stop();
            // The domain is not unloaded: under Mono, NLog set up in one domain after another
            // domain that used it was unloaded crashes the runtime now and then (seen with the
            // stand-in of HelpAndPurchaseJobTests).
            Directory.Delete(Folder, true);
        }
    }

    public class TelsaDexServerTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public TelsaDexServerTests(StandInServer server)
        {
            this.server = server;
        }

        private static string NewMachineId() => Guid.NewGuid().ToString("N").ToUpperInvariant();

        [Fact]
        public void NewMachineIsRegistered()
        {
            server.EnsureRunning();
            server.InValidatorDomain(() =>
            {
                string machineId = NewMachineId();
                Assert.False(Validator.Instance.IsRegistered(machineId));
                Assert.NotNull(Validator.Instance.Register(machineId));
                Assert.True(Validator.Instance.IsRegistered(machineId));
            });
        }

        /// <summary>The stand-in grants no licence, registered or not; it still counts the use.</summary>
        [Fact]
        public void LicenceIsRefused()
        {
            server.EnsureRunning();
            server.InValidatorDomain(() =>
            {
                string machineId = NewMachineId();
                Validator.Instance.Register(machineId);

                AuthorizationResult auth = Validator.Instance.QueryAuthorizationInfo(machineId);
                Assert.Equal(AuthorizationStatus.Unregistered, auth.Status);
                Assert.Equal(0, auth.TotalCount);
                Assert.Contains("未获授权", auth.PromptMessage);

                AuthorizationResult used = Validator.Instance.AddUsageCount(machineId, 1);
                Assert.Equal(AuthorizationStatus.Unregistered, used.Status);
                Assert.Equal(1, used.UsageCount);
                Assert.Equal(0, used.TotalCount);
                Assert.Contains("可用 0 次", used.UsageMessage);
            });
        }

        /// <summary>A trade is created and stays unpaid: the poller ends reporting the old licence.</summary>
        [Fact]
        public void TradeStaysUnpaid()
        {
            server.EnsureRunning();
            server.InValidatorDomain(() =>
            {
                string machineId = NewMachineId();
                Validator validator = Validator.Instance;
                TradeType type = validator.GetAllTradeType().First();

                PrecreateResult trade = validator.PreCreateTrade(machineId, PayPlatform.WxPay, type.Id);
                Assert.Equal(PrecreateResutStatus.Success, trade.Status);
                Assert.False(string.IsNullOrEmpty(trade.OutTradeNumber));
                Assert.Contains(trade.OutTradeNumber, trade.QrCode);
                Assert.Equal(PrecreateResutStatus.Falied, validator.PreCreateTrade(machineId, PayPlatform.AliPay, "no such type").Status);

                AuthorizationResult before = validator.QueryAuthorizationInfo(machineId);
                AuthorizationResult reported = null;
                var done = new ManualResetEventSlim();
                using (var poller = new AuthResultPoller())
                {
                    poller.PollingCompleted += (s, e) => { reported = e; done.Set(); };
                    poller.PollingAuthResult(0, 20, 3, before);
                    Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
                }
                Assert.Same(before, reported);
                Assert.False(Context.PaySuccess(before, validator.QueryAuthorizationInfo(machineId)));
            });
        }

        /// <summary>Feedback is listed back; a reply written into the data file is unread until listed.</summary>
        [Fact]
        public void FeedbackIsListedBack()
        {
            server.EnsureRunning();
            server.InValidatorDomain(() =>
            {
                string machineId = NewMachineId();
                Validator validator = Validator.Instance;
                validator.Feedback(machineId, "描点后数值不显示", "13800000000");

                Feedback sent = Assert.Single(validator.GetAllFeedback(machineId));
                Assert.Equal("描点后数值不显示", sent.FeedbackContent);
                Assert.Equal("13800000000", sent.Contact);
                Assert.Null(sent.ReplyContent);
                Assert.Null(sent.Unread);
                Assert.Equal(0, validator.CountOfUnreadReply(machineId));

                string dataFile = (string)AppDomain.CurrentDomain.GetData("DataFile");
                XDocument data = XDocument.Load(dataFile);
                data.Descendants("FeedbackEntry").Single(f => (string)f.Element("MachineId") == machineId)
                    .Add(new XElement("ReplyContent", "已修复，请更新。"));
                data.Save(dataFile);

                Assert.Equal(1, validator.CountOfUnreadReply(machineId));
                Assert.True(Assert.Single(validator.GetAllFeedback(machineId)).Unread);
                Assert.Equal(0, validator.CountOfUnreadReply(machineId));
            });
        }

        /// <summary>Without a server every call answers its failure value; once back, calls work again.</summary>
        [Fact]
        public void NoServerAnswersNullOrEmpty()
        {
            server.Stop();
            server.InValidatorDomain(() =>
            {
                string machineId = NewMachineId();
                Validator validator = Validator.Instance;
                Assert.Null(validator.IsRegistered(machineId));
                Assert.Null(validator.Register(machineId));
                Assert.Null(validator.QueryAuthorizationInfo(machineId));
                Assert.Null(validator.AddUsageCount(machineId, 1));
                Assert.Null(validator.GetAllTradeType());
                Assert.Null(validator.PreCreateTrade(machineId, PayPlatform.AliPay, "T100"));
                Assert.Null(validator.GetNotifications());
                Assert.Equal(string.Empty, validator.GetImportantNotify());
                Assert.Empty(validator.GetAllFeedback(machineId));
                Assert.Equal(0, validator.CountOfUnreadReply(machineId));
                Assert.Equal(DateTime.MinValue, validator.KeepAlive());
            });

            server.EnsureRunning();
            server.InValidatorDomain(() => Assert.False(Validator.Instance.IsRegistered(NewMachineId())));
        }
    }
}
