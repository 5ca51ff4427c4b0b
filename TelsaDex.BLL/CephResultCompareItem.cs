/*
 * Settable data holder for one compared measurement: its metadata summary, the value from each
 * project, their delta and a sign flag.
 */
using TelsaDex.Common.PhysicalQuantity;
using TelsaDex.Model;

namespace TelsaDex.BLL
{
    internal class CephResultCompareItem : ICephResultCompareItem
    {
        #region ICephResultCompareItem 成员

        public IQuantity Delta
        {
            get;
            set;
        }

        public IQuantity FirstValue
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so the flag can also stay unset besides true or false.
        /// </summary>
        public bool? IsPositive
        {
            get;
            set;
        }

        public IRelationshipMetaSummary ItemMeta
        {
            get;
            set;
        }

        public IQuantity SecondValue
        {
            get;
            set;
        }

        #endregion
    }
}
