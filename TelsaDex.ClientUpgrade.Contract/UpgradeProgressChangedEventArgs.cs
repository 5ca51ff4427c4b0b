using System;

namespace TelsaDex.ClientUpgrade.Contract
{
    /// <summary>
    /// Upgrade progress changed event args.
    /// </summary>
    [Serializable]
    public class UpgradeProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// ctor.
        /// </summary>
        /// <param name="progressPercentage"></param>
        /// <param name="userState"></param>
        public UpgradeProgressChangedEventArgs(int progressPercentage, object userState)
        {
            // The percentage is stored as given with no clamping, so values below 0 or above 100
            // reach handlers unchanged.
            ProgressPercentage = progressPercentage;
            UserState = userState;
        }

        /// <summary>
        /// Get progress percentage.
        /// </summary>
        public int ProgressPercentage { get; }


        /// <summary>
        /// Get user state.
        /// </summary>
        public object UserState { get; }
    }
}
