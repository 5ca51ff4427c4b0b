namespace TelsaDex.ClientUpgrade.Contract
{
    /// <summary>
    /// Interface IUpgradeTaskInfo
    /// </summary>
    public interface IUpgradeTaskInfo
    {
        /// <summary>
        /// Get id.
        /// </summary>
        int Id { get; }


        /// <summary>
        /// Get task name.
        /// </summary>
        string Name { get; }


        /// <summary>
        /// Get description.
        /// </summary>
        string Description { get; }
    }
}
