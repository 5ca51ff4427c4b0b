using System;

namespace TelsaDex.ClientUpgrade.Contract
{
    /// <summary>
    /// Task complted event args.
    /// </summary>
    [Serializable]
    public class TaskCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// ctor.
        /// </summary>
        /// <param name="error"></param>
        /// <param name="cancelled"></param>
        /// <param name="task"></param>
        /// <param name="conclusions"></param>
        public TaskCompletedEventArgs(Exception error, bool cancelled, IUpgradeTask task, string conclusions)
        {
            // Error, cancelled and task are kept independently, so handlers must check Error and
            // Cancelled themselves; no combination is rejected here, and conclusions may be null.
            Error = error;
            Cancelled = cancelled;
            Task = task;
            Conclusions = conclusions;
        }

        /// <summary>
        /// Get task.
        /// </summary>
        public IUpgradeTask Task { get; }


        /// <summary>
        /// Get Conclusions.
        /// </summary>
        public string Conclusions { get; }


        /// <summary>
        /// Get cancelled flag.
        /// </summary>
        public bool Cancelled { get; }


        /// <summary>
        /// Get Exception.
        /// </summary>
        public Exception Error { get; }
    }
}
