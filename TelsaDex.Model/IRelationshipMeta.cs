using System.Collections.Generic;
using TelsaDex.Common.PhysicalQuantity;

namespace TelsaDex.Model
{
    /// <summary>
    /// 标记类
    /// </summary>
    public interface IRelationshipMeta : IRelationshipMetaSummary
    {
        // 指定的运算
        CephArithmetic Operation { get; set; }

        // 组内项目
        IList<IPointMeta> Points { get; }

        // 排序
        int Sequence { get; set; }

        // 使用此标记的布局
        IList<ICephPrototype> Prototypes { get; }
    }
}
