using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using CyreTro;

namespace TelsaDexServer
{
    /// <summary>
    /// CyreTro.IMKCephService as the program calls it. The licence is always refused, trades are
    /// created and never paid, everything else is recorded in and answered from the data file.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal class MKCephService : IMKCephService
    {
        private readonly DataFile data;

        public MKCephService(DataFile data)
        {
            this.data = data;
        }

        public bool? IsRegistered(string machineId)
        {
            return data.Read(d => Find(d, machineId)?.Registered != null);
        }

        public DateTime? Register(string machineId)
        {
            if (string.IsNullOrEmpty(machineId)) return null;
            return data.Change(d =>
            {
                Machine m = GetOrAdd(d, machineId);
                m.Registered = m.Registered ?? DateTime.Now;
                return m.Registered;
            });
        }

        public void Login(string machineId, string version)
        {
            Record(machineId, m => { m.Version = version; m.Logins++; m.LastLogin = DateTime.Now; });
        }

        public void Logout(string machineId)
        {
            Record(machineId, m => m.LastLogout = DateTime.Now);
        }

        public DateTime KeepAlive()
        {
            return DateTime.Now;
        }

        /// <summary>Refused whatever the machine: the stand-in grants no licence.</summary>
        public AuthorizationResult QueryAuthorizationInfo(string machineId)
        {
            return Refusal(machineId, data.Read(d => Find(d, machineId)?.UsageCount ?? 0));
        }

        /// <summary>Counts the use, then refuses like QueryAuthorizationInfo.</summary>
        public AuthorizationResult AddUsageCount(string machineId, int count)
        {
            int used = 0;
            Record(machineId, m => used = m.UsageCount += Math.Max(count, 0));
            return Refusal(machineId, used);
        }

        private static AuthorizationResult Refusal(string machineId, int used)
        {
            return new AuthorizationResult
            {
                MachineId = machineId,
                Status = AuthorizationStatus.Unregistered,
                PromptMessage = "本机未获授权：连接的是厂商服务器的替身（TelsaDexServer），它不授予任何授权。",
                UsageMessage = string.Format("已使用 {0} 次，可用 0 次：替身服务器不授予使用次数。", used),
                TotalCount = 0,
                UsageCount = used
            };
        }

        public List<TradeType> GetAllTradeType()
        {
            return data.Read(d => d.TradeTypes);
        }

        /// <summary>
        /// Records a trade with its own number and QR text. The QR text names the trade and is no
        /// payment link: nothing here takes a payment or marks a trade paid.
        /// </summary>
        public PrecreateResult PreCreateTrade(string machineId, PayPlatform platform, string tradeTypeId)
        {
            return data.Change(d =>
            {
                TradeType type = d.TradeTypes.FirstOrDefault(t => t.Id == tradeTypeId);
                if (type == null || string.IsNullOrEmpty(machineId))
                {
                    return new PrecreateResult { Status = PrecreateResutStatus.Falied, Msg = "没有这种交易类型：" + tradeTypeId };
                }
                DateTime now = DateTime.Now;
                var trade = new Trade
                {
                    OutTradeNumber = "TD" + now.ToString("yyyyMMddHHmmss") + (d.Trades.Count + 1).ToString("D4"),
                    MachineId = machineId,
                    Platform = platform,
                    TradeTypeId = type.Id,
                    Amount = type.Amount,
                    Created = now
                };
                trade.QrCode = string.Format("telsadexserver:trade/{0}?platform={1}&amount={2}", trade.OutTradeNumber, platform, type.Amount);
                d.Trades.Add(trade);
                return new PrecreateResult
                {
                    OutTradeNumber = trade.OutTradeNumber,
                    QrCode = trade.QrCode,
                    Status = PrecreateResutStatus.Success,
                    Msg = "订单已创建。替身服务器不收款，订单不会被支付。"
                };
            });
        }

        public List<PushNotify> GetNotifications()
        {
            return data.Read(d => d.Notifications);
        }

        public string GetImportantNotify()
        {
            return data.Read(d => d.ImportantNotify ?? "");
        }

        public void Feedback(string machineId, string content, string contact)
        {
            if (string.IsNullOrEmpty(machineId) || string.IsNullOrWhiteSpace(content)) return;
            data.Change(d =>
            {
                d.Feedback.Add(new FeedbackEntry { MachineId = machineId, FeedbackTime = DateTime.Now, FeedbackContent = content, Contact = contact });
                return 0;
            });
        }

        public int CountOfUnreadReply(string machineId)
        {
            return data.Read(d => d.Feedback.Count(f => f.MachineId == machineId && f.ReplyUnread));
        }

        /// <summary>
        /// Lists the machine's feedback, oldest first, with Unread true for a reply not handed over
        /// before (null without a reply); the replies handed over are then marked read.
        /// </summary>
        public List<Feedback> GetAllFeedback(string machineId)
        {
            return data.Change(d =>
            {
                var list = new List<Feedback>();
                foreach (FeedbackEntry f in d.Feedback.Where(f => f.MachineId == machineId).OrderBy(f => f.FeedbackTime))
                {
                    list.Add(new Feedback
                    {
                        FeedbackTime = f.FeedbackTime,
                        FeedbackContent = f.FeedbackContent,
                        Contact = f.Contact,
                        ReplyTime = f.ReplyTime,
                        ReplyContent = f.ReplyContent,
                        Unread = f.HasReply ? f.ReplyUnread : (bool?)null
                    });
                    if (f.HasReply) f.Unread = false;
                }
                return list;
            });
        }

        public void SubmitErrorLog(ErrorLog error)
        {
            if (error == null) return;
            data.Change(d =>
            {
                d.ErrorLogs.Add(new ErrorReport { Received = DateTime.Now, MachineId = error.MachineId, OSInfo = error.OSInfo, ErrorInfo = error.ErrorInfo });
                return 0;
            });
        }

        public void Dispose()
        {
        }

        private void Record(string machineId, Action<Machine> change)
        {
            if (string.IsNullOrEmpty(machineId)) return;
            data.Change(d => { change(GetOrAdd(d, machineId)); return 0; });
        }

        private static Machine Find(ServerData d, string machineId)
        {
            return d.Machines.FirstOrDefault(m => m.Id == machineId);
        }

        private static Machine GetOrAdd(ServerData d, string machineId)
        {
            Machine m = Find(d, machineId);
            if (m == null)
            {
                m = new Machine { Id = machineId };
                d.Machines.Add(m);
            }
            return m;
        }
    }
}
