/*
 * Wraps one WCF channel to the authorization service as a lazily created shared instance, and
 * sends KeepAlive every 30 seconds on a timer. Every service call and the keep-alive ping share
 * lockObject, so only one request is on the channel at a time. Any exception logs the error and
 * rebuilds the factory and channel through CallServiceThrowException, and the method then returns
 * a fallback value instead of throwing. The call that failed is not retried.
 */
using TelsaDex.AOP.Logging;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;

namespace TelsaDex.BLL.Authorization
{
    internal class Validator : CyreTro.IMKCephService, IDisposable
    {
        /// <summary>
        /// Keep-alive period in milliseconds (30000 ms = 30 s).
        /// </summary>
        const int PERIOD_TIMER = 30000;

        private ChannelFactory<CyreTro.IMKCephService> channelFactory;
        private CyreTro.IMKCephService serviceProxy;

        private static Validator signleInstance;

        private Timer timer;

        private object lockObject = new object();

        protected Validator()
        {
            CreateTelsaDexServiceProxy();

            // A due time of 0 sends the first keep-alive right after construction, then one every
            // PERIOD_TIMER.
            this.timer = new Timer(TimerCallback, null, 0, PERIOD_TIMER);
        }

        /// <summary>
        /// Builds the instance on first access. Its constructor creates the channel and starts the
        /// keep-alive timer.
        /// </summary>
        public static Validator Instance
        {
            get
            {
                if (signleInstance == null)
                {
                    signleInstance = new Validator();
                }

                return signleInstance;
            }
        }

        /// <summary>
        /// Closes the old factory and channel and swallows any error from Close, since closing a
        /// faulted channel can throw. If building the new factory fails, the error is logged and
        /// serviceProxy still points at the closed channel. The next call then fails and triggers
        /// another rebuild.
        /// </summary>
        private void CreateTelsaDexServiceProxy()
        {
            try
            {
                if (channelFactory != null) { channelFactory.Close(); }
                if (serviceProxy != null) { ((System.ServiceModel.IClientChannel)serviceProxy).Close(); }
            }
            catch { }

            try
            {
                // The endpoint, binding and address come from the client endpoint named here in
                // the application's configuration file.
                channelFactory = new ChannelFactory<CyreTro.IMKCephService>("WSHttpBinding_IMKCephService");

                System.ServiceModel.Security.UserNamePasswordClientCredential credential = channelFactory.Credentials.UserName;
                credential.UserName = "TelsaDexService";
                credential.Password = "<password>";

                serviceProxy = channelFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                TelsaDexLogger.GetCurrentClassLogger().Error(ex, "CreateTelsaDexServiceProxy函数异常");
            }
        }

        /// <summary>
        /// TryEnter makes the tick skip its ping when a service call already holds the lock, so
        /// timer threads never queue up behind a slow request.
        /// </summary>
        private void TimerCallback(object state)
        {
            if (!Monitor.TryEnter(lockObject))
            {
                return;
            }

            try
            {
                serviceProxy.KeepAlive();
            }
            catch (Exception ex)
            {
                this.CallServiceThrowException(ex, "Validator.TimerCallback");
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// Each caller holds lockObject when it gets here, so replacing serviceProxy never overlaps
        /// a call in progress.
        /// </summary>
        private void CallServiceThrowException(Exception ex, string methodName)
        {
            TelsaDexLogger.GetCurrentClassLogger().Error(ex, "CallServiceThrowException->{0}->函数异常", methodName);
            this.CreateTelsaDexServiceProxy();
        }

        /// <summary>
        /// Returns null on failure, so callers can tell an unknown state apart from false.
        /// </summary>
        public bool? IsRegistered(string machineId)
        {
            lock (lockObject)
            {
                try
                {
                    return serviceProxy.IsRegistered(machineId);
                }
                catch (Exception ex)
                {
                    this.CallServiceThrowException(ex, "Validator.IsRegistered");
                    return null;
                }
            }
        }

        public DateTime? Register(string machineId)
        {
            lock (lockObject)
            {
                try
                {
                    return serviceProxy.Register(machineId);
                }
                catch (Exception ex)
                {
                    this.CallServiceThrowException(ex, "Validator.Register");
                    return null;
                }
            }
        }

        public List<CyreTro.TradeType> GetAllTradeType()
        {
            lock (lockObject)
            {
                try
                {
                    return serviceProxy.GetAllTradeType();
                }
                catch (Exception ex)
                {
                    this.CallServiceThrowException(ex, "Validator.GetAllTradeType");
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns null when the call fails. Callers must check for null before using the result.
        /// </summary>
        public CyreTro.PrecreateResult PreCreateTrade(string machineId, CyreTro.PayPlatform platform, string tradeTypeId)
        {
            lock (lockObject)
            {
                try
                {
                    return serviceProxy.PreCreateTrade(machineId, platform, tradeTypeId);
                }
                catch (Exception ex)
                {
                    this.CallServiceThrowException(ex, "Validator.PreCreateTrade");
                    return null;
                }
            }
        }

        public CyreTro.AuthorizationResult QueryAuthorizationInfo(string machineId)
        {
            lock (lockObject)
            {
                try
                {
                    return serviceProxy.QueryAuthorizationInfo(machineId);
                }
                catch (Exception ex)
                {
                    this.CallServiceThrowException(ex, "Validator.QueryAuthorizationInfo");
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns DateTime.MinValue in place of a server time when the call fails.
        /// </summary>
        public DateTime KeepAlive()
        {
            lock (lockObject)
            {
                try
                {
                    return serviceProxy.KeepAlive();
                }
                catch (Exception ex)
                {
                    this.CallServiceThrowException(ex, "Validator.KeepAlive");
                    return DateTime.MinValue;
                }
            }
        }

        /// <summary>
        /// Closes the factory and channel. Unlike the rebuild path, an error from Close is not
        /// caught here.
        /// </summary>
        public void Dispose()
        {
            if (channelFactory != null) { channelFactory.Close(); }
            if (serviceProxy != null) { ((System.ServiceModel.IClientChannel)serviceProxy).Close(); }
        }

        /// <summary>
        /// A failure is logged and the channel rebuilt, but nothing is reported to the caller.
        /// </summary>
        public void Login(string machineId, string version)
        {
            lock (lockObject)
            {
                try
                {
                    serviceProxy.Login(machineId, version);
                }
                catch (Exception ex)
                {
                    this.CallServiceThrowException(ex, "Validator.Login");
                }
            }
        }

        public void Logout(string machineId)
        {
            lock (lockObject)
            {
                try
                {
                    serviceProxy.Logout(machineId);
                }
                catch (Exception ex)
                {
                    this.CallServiceThrowException(ex, "Validator.Logout");
                }
            }
        }

        public List<CyreTro.PushNotify> GetNotifications()
        {
            lock (lockObject)
            {
                try
                {
                    return serviceProxy.GetNotifications();
                }
                catch (Exception ex)
                {
                    this.CallServiceThrowException(ex, "Validator.GetNotifications");
                    return null;
                }
            }
        }

        public CyreTro.AuthorizationResult AddUsageCount(string machineId, int count = 1)
        {
            lock (lockObject)
            {
                try
                {
                    return serviceProxy.AddUsageCount(machineId, count);
                }
                catch (Exception ex)
                {
                    this.CallServiceThrowException(ex, "Validator.AddUsageCount");
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns string.Empty on failure, so an empty result can also mean the service could not
        /// be reached.
        /// </summary>
        public string GetImportantNotify()
        {
            lock (lockObject)
            {
                try
                {
                    return serviceProxy.GetImportantNotify();
                }
                catch (Exception ex)
                {
                    this.CallServiceThrowException(ex, "Validator.GetImportantNotify");
                    return string.Empty;
                }
            }
        }

        public void Feedback(string machineId, string content, string contact)
        {
            lock (lockObject)
            {
                try
                {
                    serviceProxy.Feedback(machineId, content, contact);
                }
                catch (Exception ex)
                {
                    this.CallServiceThrowException(ex, "Validator.Feedback");
                }
            }
        }

        /// <summary>
        /// Returns 0 on failure, which looks the same as having no unread replies.
        /// </summary>
        public int CountOfUnreadReply(string machineId)
        {
            lock (lockObject)
            {
                try
                {
                    return serviceProxy.CountOfUnreadReply(machineId);
                }
                catch (Exception ex)
                {
                    this.CallServiceThrowException(ex, "Validator.CountOfUnreadReply");
                    return 0;
                }
            }
        }

        /// <summary>
        /// Returns an empty list on failure rather than null, unlike GetAllTradeType and
        /// GetNotifications.
        /// </summary>
        public List<CyreTro.Feedback> GetAllFeedback(string machineId)
        {
            lock (lockObject)
            {
                try
                {
                    return serviceProxy.GetAllFeedback(machineId);
                }
                catch (Exception ex)
                {
                    this.CallServiceThrowException(ex, "Validator.GetAllFeedback");
                    return new List<CyreTro.Feedback>();
                }
            }
        }

        public void SubmitErrorLog(CyreTro.ErrorLog error)
        {
            lock (lockObject)
            {
                try
                {
                    serviceProxy.SubmitErrorLog(error);
                }
                catch (Exception ex)
                {
                    this.CallServiceThrowException(ex, "Validator.SubmitErrorLog");
                }
            }
        }
    }
}
