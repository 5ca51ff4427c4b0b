using System;

namespace TelsaDex.ClientUpgrade.Contract
{
    /// <summary>
    /// Task progress changed event args.
    /// </summary>
    [Serializable]
    public class TaskProgressChangedEventArgs : CephProgressChangedEventArgs
    {
        /// <summary>
        /// ctor.
        /// </summary>
        /// <param name="total"></param>
        /// <param name="processed"></param>
        /// <param name="currentItem"></param>
        /// <param name="cancelled"></param>
        /// <param name="task"></param>
        /// <param name="userState"></param>
        public TaskProgressChangedEventArgs(long total, long processed, string currentItem, bool cancelled,
            IUpgradeTask task, object userState = null) : base(total, processed, currentItem, cancelled, userState)
        {
            // Task is stored alongside the base progress values; userState defaults to null, and a
            // null task is accepted without any check.
            Task = task;
        }

        /// <summary>
        /// Get task.
        /// </summary>
        public IUpgradeTask Task { get; }
    }
}
