using System;
using System.Threading.Tasks;

namespace TelsaDex.ClientUpgrade.Contract
{

    /// <summary>
    ///  Manage tasks.
    /// </summary>
    public interface IUpgradeManager : IDisposable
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
        /// Upgrade completed event.
        /// </summary>
        event EventHandler<UpgradeCompletedEventArgs> UpgradeCompleted;


        /// <summary>
        /// Upgrade progress changed event.
        /// </summary>
        event EventHandler<UpgradeProgressChangedEventArgs> UpgradeProgressChanged;


        /// <summary>
        /// NextTaskIsAboutToStart event to notify caller, whether we should proceed to the next step.
        /// </summary>
        event EventHandler<IUpgradeTask> NextTaskIsAboutToStart;


        /// <summary>
        /// Get/set task interval in ms.
        /// </summary>
        int TaskInterval { get; set; }


        /// <summary>
        /// Get/set context data.
        /// </summary>
        object TaskContext { get; set; }


        /// <summary>
        /// Add task.
        /// </summary>
        /// <param name="task"></param>
        /// <param name="ratio"></param>
        void AddTask(IUpgradeTask task, double ratio);


        /// <summary>
        /// Cancel.
        /// </summary>
        void CancelAsync();


        /// <summary>
        /// Start async.
        /// </summary>
        /// <param name="dueTime"></param>
        void StartAsync(int dueTime);


        /// <summary>
        /// Initialize.
        /// </summary>
        void Initialize();
    }
}
