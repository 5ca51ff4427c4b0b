using TelsaDex.Common.PhysicalQuantity;

namespace TelsaDex.Model
{
    // 结果对比中的条目
    public interface ICephResultCompareItem
    {
        //标记信息
        IRelationshipMetaSummary ItemMeta { get; set; }

        // 对比项目1的值
        IQuantity FirstValue { get; set; }

        // 对比项目2的值
        IQuantity SecondValue { get; set; }

        // 对比项目1和对比项目2的差值
        IQuantity Delta { get; set; }

        // 增大 / 减小
        bool? IsPositive { get; set; }
    }
}
