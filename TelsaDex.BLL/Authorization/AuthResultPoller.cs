/*
 * Polls the authorization service on a thread-pool timer until a payment shows up, a tick limit is
 * passed or a cancel is requested, then raises PollingCompleted once. PollingAuthResult arms the
 * timer, and each tick disarms it before doing any work. Only a successful query that does not yet
 * show a payment re-arms it, so at most one tick runs at a time. The event carries the newly
 * queried result on success and the original oldAuth on timeout or cancel.
 */
using TelsaDex.AOP.Logging;
using System;
using System.Threading;

namespace TelsaDex.BLL.Authorization
{
    internal class AuthResultPoller : IDisposable
    {
        private int period = -1;
        private int maxCount = int.MaxValue;

        private object lockObject = new object();

        private Timer timer;

        private int count;

        private CyreTro.AuthorizationResult oldAuth;

        private bool cancellationPending;

        public event EventHandler<CyreTro.AuthorizationResult> PollingCompleted;

        public AuthResultPoller()
        {
        }

        /// <summary>
        /// Can run only once per instance, because a second call finds timer set and throws
        /// InvalidOperationException. A maxCount of 0 or less means there is no tick limit.
        /// </summary>
        public void PollingAuthResult(int dueTime, int period, int maxCount,
            CyreTro.AuthorizationResult oldAuth)
        {
            if (timer != null)
            {
                throw new InvalidOperationException("该实例已经运行中，不要重复调用");
            }

            this.period = period;
            this.maxCount = maxCount;
            this.oldAuth = oldAuth;

            // Started once the field holds it: with a due time of 0 the first tick can come
            // before the constructor returns, and the tick uses the field.
            timer = new Timer(TimerCallback, null, Timeout.Infinite, period);
            timer.Change(dueTime, period);
        }

        /// <summary>
        /// Sets a flag without taking the lock, so the cancel takes effect at the next tick, which
        /// raises PollingCompleted with oldAuth.
        /// </summary>
        public void Cancel()
        {
            this.cancellationPending = true;
        }

        void TimerCallback(object state)
        {
            lock (lockObject)
            {
                count = count + 1;

                // Disarms the timer first, so a slow service call cannot overlap the next tick.
                timer.Change(-1, -1);

                // With maxCount 3, ticks 1 to 3 query the service and tick 4 (count 4 > 3)
                // completes with oldAuth.
                if ((maxCount > 0 && count > maxCount) || cancellationPending)
                {
                    if (PollingCompleted != null)
                    {
                        PollingCompleted(this, oldAuth);
                    }

                    return;
                }

                try
                {
                    CyreTro.AuthorizationResult result = Validator.Instance.QueryAuthorizationInfo(oldAuth.MachineId);

                    if (result != null)
                    {
                        if (Context.PaySuccess(oldAuth, result))
                        {
                            if (PollingCompleted != null)
                            {
                                PollingCompleted(this, result);
                            }
                        }
                        else
                        {
                            // Only this branch re-arms the timer, for a non-null result that
                            // Context.PaySuccess does not yet count as paid.
                            timer.Change(period, period);
                        }
                    }
                }
                catch (Exception ex)
                {
                    TelsaDexLogger.GetCurrentClassLogger().Warn(ex, "TimerCallback函数异常");
                }
            }
        }

        public void Dispose()
        {
            if (this.timer != null)
            {
                this.timer.Dispose();
            }
        }
    }
}
