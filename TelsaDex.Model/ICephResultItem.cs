using TelsaDex.Common.PhysicalQuantity;

namespace TelsaDex.Model
{
    /// <summary>
    /// 解析结果详细中的条目
    /// </summary>
    public interface ICephResultItem
    {
        // 标记信息
        IRelationshipMetaSummary ItemMeta { get; set; }

        // 实际的测量值
        IQuantity ActualValue { get; set; }

        // 实际值与标准值的差，单位mm或°
        IQuantity Delta { get; set; }

        // 数据所在范围
        ResultRange ResultRange { get; set; }
    }
}
