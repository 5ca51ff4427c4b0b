using System;

namespace TelsaDex.ClientUpgrade.Contract
{
    /// <summary>
    /// Rewrited ProgressChangedEventArgs
    /// </summary>
    [Serializable]
    public class CephProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// ctor.
        /// </summary>
        /// <param name="total"></param>
        /// <param name="processed"></param>
        /// <param name="currentItem"></param>
        /// <param name="userState"></param>
        /// <param name="cancelled"></param>
        public CephProgressChangedEventArgs(long total, long processed, string currentItem,
            bool cancelled, object userState)
        {
            // Values are stored as given with no range check, so processed may exceed total or be
            // negative. ProgressPercentage divides as double, so a total of 0 yields NaN or
            // infinity before the int cast rather than throwing; 250 of 1000 gives 25, with
            // fractions truncated.
            Total = total;
            Processed = processed;
            CurrentItem = currentItem;
            Cancelled = cancelled;
            UserState = userState;
        }

        /// <summary>
        /// cancelled.
        /// </summary>
        public bool Cancelled { get; }

        /// <summary>
        /// Get total.
        /// </summary>
        public long Total { get; }


        /// <summary>
        /// Get processed.
        /// </summary>
        public long Processed { get; }

        /// <summary>
        /// Get current item.
        /// </summary>
        public string CurrentItem { get; }

        /// <summary>
        /// Get user state.
        /// </summary>
        public object UserState { get; }

        /// <summary>
        /// Get progress percentage.
        /// </summary>
        public int ProgressPercentage => (int)(Processed / (double)Total * 100);
    }
}
