using System;
using System.Threading.Tasks;

namespace TelsaDex.ClientUpgrade.Contract
{
    /// <summary>
    /// Upgrade task.
    /// </summary>
    public interface IUpgradeTask : IUpgradeTaskInfo,IDisposable
    {
        /// <summary>
        /// Task progress changed event.
        /// </summary>
        event EventHandler<TaskProgressChangedEventArgs> TaskProgressChanged;


        /// <summary>
        /// Task completed event.
        /// </summary>
        event EventHandler<TaskCompletedEventArgs> TaskCompleted;


        /// <summary>
        /// Whether we could cancel async.
        /// </summary>
        bool CanCancelAsync { get; }

        /// <summary>
        /// Cancel async.
        /// </summary>
        void CancelAsync();


        /// <summary>
        /// Start async.
        /// </summary>
        void StartAsync();
    }
}
