/*
 * A mutable result entry that pairs one relationship's metadata with its measured value, its delta
 * and the range it falls in. Each property simply reads or writes its backing field with no
 * checks, so null values are accepted and kept as given.
 */
using TelsaDex.Common.PhysicalQuantity;

namespace TelsaDex.Model
{
    public class CephResultItem : ICephResultItem
    {
        public IQuantity ActualValue
        {
            get
            {
                return actualValue;
            }
            set
            {
                actualValue = value;
            }
        }

        public IQuantity Delta
        {
            get
            {
                return delta;
            }
            set
            {
                delta = value;
            }
        }

        public IRelationshipMetaSummary ItemMeta
        {
            get
            {
                return itemMeta;
            }
            set
            {
                itemMeta = value;
            }
        }

        public ResultRange ResultRange
        {
            get
            {
                return resultRange;
            }
            set
            {
                resultRange = value;
            }
        }

        /// <summary>
        /// Starts as Normal. Without this initialiser the field would start as Less, the enum's
        /// first member.
        /// </summary>
        ResultRange resultRange = ResultRange.Normal;

        IQuantity actualValue, delta;
        IRelationshipMetaSummary itemMeta;
    }
}
