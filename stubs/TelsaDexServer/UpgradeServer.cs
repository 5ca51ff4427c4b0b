using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;

namespace TelsaDexServer
{
    /// <summary>
    /// The upgrade service, from a folder of zip packages whose version is the end of the file name
    /// (TelsaDex-1.2.0.zip is version 1.2.0):
    ///   GET /Upgrade/AvailablePackages?curVersion=V  the newest package above V as JSON, or null
    ///   GET /Upgrade/Packages/NAME                   the package itself
    /// </summary>
    internal class UpgradeServer
    {
        /// <summary>What Context.CheckUpgradePackageInfo reads (DataContractJsonSerializer).</summary>
        [DataContract]
        public class UpgradePackage
        {
            [DataMember] public string Name { get; set; }
            [DataMember] public DateTime CreateDate { get; set; }
            [DataMember] public string Version { get; set; }
            [DataMember] public long Size { get; set; }
            /// <summary>Lower-case hex, as DownloadUpgradePackageTask checks it.</summary>
            [DataMember] public string MD5 { get; set; }
        }

        private const string PackagesPath = "/Upgrade/Packages/";
        private readonly string folder;
        private readonly HttpListener listener = new HttpListener();

        public UpgradeServer(string folder, int port)
        {
            this.folder = folder;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                if (context.Request.HttpMethod != "GET")
                {
                    response.StatusCode = 405;
                }
                else if (path.Equals("/Upgrade/AvailablePackages", StringComparison.OrdinalIgnoreCase))
                {
                    Version current = ParseVersion(context.Request.QueryString["curVersion"]);
                    if (current == null)
                    {
                        response.StatusCode = 400;
                    }
                    else
                    {
                        response.ContentType = "application/json; charset=utf-8";
                        new DataContractJsonSerializer(typeof(UpgradePackage)).WriteObject(response.OutputStream, Newest(current));
                    }
                }
                else if (path.StartsWith(PackagesPath, StringComparison.OrdinalIgnoreCase))
                {
                    string name = Uri.UnescapeDataString(path.Substring(PackagesPath.Length));
                    string file = Path.Combine(folder, name);
                    if (name != Path.GetFileName(name) || !name.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) || !File.Exists(file))
                    {
                        response.StatusCode = 404;
                    }
                    else
                    {
                        response.ContentType = "application/zip";
                        response.ContentLength64 = new FileInfo(file).Length;
                        using (var stream = File.OpenRead(file)) stream.CopyTo(response.OutputStream);
                    }
                }
                else
                {
                    response.StatusCode = 404;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try { response.StatusCode = 500; } catch { }
            }
            finally
            {
                try { response.Close(); } catch { }
            }
        }

        /// <summary>The newest package whose version is above current, or null.</summary>
        private UpgradePackage Newest(Version current)
        {
            var newest = Directory.GetFiles(folder, "*.zip")
                .Select(f => new { File = f, Text = Path.GetFileNameWithoutExtension(f).Split('-').Last() })
                .Select(p => new { p.File, p.Text, Version = ParseVersion(p.Text) })
                .Where(p => p.Version != null && p.Version > current)
                .OrderByDescending(p => p.Version)
                .FirstOrDefault();
            if (newest == null) return null;

            var info = new FileInfo(newest.File);
            string md5;
            using (var hash = System.Security.Cryptography.MD5.Create())
            using (var stream = info.OpenRead())
            {
                md5 = string.Concat(hash.ComputeHash(stream).Select(b => b.ToString("x2")));
            }
            return new UpgradePackage
            {
                Name = info.Name,
                CreateDate = info.LastWriteTime,
                Version = newest.Text,
                Size = info.Length,
                MD5 = md5
            };
        }

        /// <summary>
        /// The leading digits and dots of text, as a four-part version (1.2 is 1.2.0.0), so that
        /// "1.0.0+abc" (or "1.0.0 abc", as an unescaped '+' arrives) reads as 1.0.0.0. Null if none.
        /// </summary>
        private static Version ParseVersion(string text)
        {
            Match m = Regex.Match(text ?? "", @"^\s*(\d+)(?:\.(\d+))?(?:\.(\d+))?(?:\.(\d+))?");
            if (!m.Success) return null;
            int[] parts = Enumerable.Range(1, 4).Select(i => m.Groups[i].Success ? int.Parse(m.Groups[i].Value) : 0).ToArray();
            return new Version(parts[0], parts[1], parts[2], parts[3]);
        }
    }
}
