using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using CyreTro;

namespace TelsaDexServer
{
    /// <summary>
    /// Everything the stand-in knows: what it answers from (trade types, notices) and what it has
    /// been told (machines, trades, feedback, error logs).
    /// </summary>
    [XmlRoot("TelsaDexServerData")]
    public class ServerData
    {
        public List<TradeType> TradeTypes { get; set; } = new List<TradeType>();
        public List<PushNotify> Notifications { get; set; } = new List<PushNotify>();
        /// <summary>Shown by the program in a dialog at each start when not empty.</summary>
        public string ImportantNotify { get; set; } = "";
        public List<Machine> Machines { get; set; } = new List<Machine>();
        public List<Trade> Trades { get; set; } = new List<Trade>();
        public List<FeedbackEntry> Feedback { get; set; } = new List<FeedbackEntry>();
        public List<ErrorReport> ErrorLogs { get; set; } = new List<ErrorReport>();
    }

    public class Machine
    {
        public string Id { get; set; }
        public DateTime? Registered { get; set; }
        public string Version { get; set; }
        public int Logins { get; set; }
        public DateTime? LastLogin { get; set; }
        public DateTime? LastLogout { get; set; }
        public int UsageCount { get; set; }
    }

    /// <summary>A trade as created; there is no field for payment: the stand-in takes none.</summary>
    public class Trade
    {
        public string OutTradeNumber { get; set; }
        public string MachineId { get; set; }
        public PayPlatform Platform { get; set; }
        public string TradeTypeId { get; set; }
        public decimal Amount { get; set; }
        public DateTime Created { get; set; }
        public string QrCode { get; set; }
    }

    /// <summary>
    /// One feedback of a machine. A reply is written into the data file by hand (ReplyTime and
    /// ReplyContent); it counts as unread until GetAllFeedback has handed it over (Unread false).
    /// </summary>
    public class FeedbackEntry
    {
        public string MachineId { get; set; }
        public DateTime FeedbackTime { get; set; }
        public string FeedbackContent { get; set; }
        public string Contact { get; set; }
        public DateTime? ReplyTime { get; set; }
        public string ReplyContent { get; set; }
        public bool? Unread { get; set; }

        public bool HasReply => !string.IsNullOrEmpty(ReplyContent);
        public bool ReplyUnread => HasReply && Unread != false;
    }

    public class ErrorReport
    {
        public DateTime Received { get; set; }
        public string MachineId { get; set; }
        public string OSInfo { get; set; }
        public string ErrorInfo { get; set; }
    }

    /// <summary>
    /// The data file, read on every call and written after every change, so that a reply or a
    /// notice edited into it while the server runs is seen by the next call.
    /// </summary>
    internal class DataFile
    {
        public const string FileName = "TelsaDexServer.data.xml";

        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(ServerData));
        private readonly object gate = new object();
        private readonly string path;

        public DataFile(string path)
        {
            this.path = path;
        }

        public T Read<T>(Func<ServerData, T> read)
        {
            lock (gate)
            {
                return read(Load());
            }
        }

        public T Change<T>(Func<ServerData, T> change)
        {
            lock (gate)
            {
                ServerData data = Load();
                T result = change(data);
                Save(data);
                return result;
            }
        }

        private ServerData Load()
        {
            using (var stream = File.OpenRead(path))
            {
                return (ServerData)serializer.Deserialize(stream);
            }
        }

        private void Save(ServerData data)
        {
            var buffer = new MemoryStream();
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (var writer = XmlWriter.Create(buffer, settings))
            {
                writer.WriteStartDocument();
                writer.WriteComment(" Data of TelsaDexServer, the stand-in for the vendor's licence, notice, feedback," +
                    " payment and upgrade server. Edit it with the server stopped or between calls. ");
                serializer.Serialize(writer, data);
            }
            File.WriteAllBytes(path, buffer.ToArray());
        }
    }
}
