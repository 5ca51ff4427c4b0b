/*
 * Holds the id, name and description that every task here sets in its constructor.
 */
using TelsaDex.ClientUpgrade.Contract;

namespace TelsaDex.ClientUpgrade.Common
{
    public class UpgradeTaskInfo : IUpgradeTaskInfo
    {
        public int Id
        {
            get; set;
        }

        public string Name
        {
            get; set;
        }

        public string Description
        {
            get; set;
        }
    }
}
