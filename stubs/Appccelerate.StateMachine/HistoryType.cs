// Stand-in for Appccelerate.StateMachine written for this program: only the members the
// TelsaDex MainController uses are provided.
namespace Appccelerate.StateMachine
{
    /// <summary>How a super state picks its sub-state when it is entered.</summary>
    public enum HistoryType
    {
        /// <summary>Always enter the initial sub-state.</summary>
        None,

        /// <summary>Enter the direct child that was active when the super state was last left.</summary>
        Shallow,

        /// <summary>Enter the leaf that was active when the super state was last left.</summary>
        Deep,
    }
}
