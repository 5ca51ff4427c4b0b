using System;

namespace TelsaDex.ClientUpgrade.Contract
{
    /// <summary>
    /// UpgradeCompletedEventArgs.
    /// </summary>
    [Serializable]
    public class UpgradeCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// ctor.
        /// </summary>
        /// <param name="error"></param>
        /// <param name="cancelled"></param>
        /// <param name="userState"></param>
        public UpgradeCompletedEventArgs(Exception error, bool cancelled, object userState)
        {
            // Error and cancelled are stored without cross-checking, so a handler can see both set
            // or neither; the user state is passed through untouched.
            Error = error;
            Cancelled = cancelled;
            UserState = userState;
        }

        /// <summary>
        /// Get cancelled flag.
        /// </summary>
        public bool Cancelled { get; }


        /// <summary>
        /// Get exception.
        /// </summary>
        public Exception Error { get; }


        /// <summary>
        /// Get user state.
        /// </summary>
        public object UserState { get; }
    }
}
