using System.Collections.Generic;

namespace TelsaDex.Model
{
    /// <summary>
    /// 解析结果详细
    /// </summary>
    public interface ICephResultDetail
    {
        //结果详细中的条目列表
        IList<ICephResultItem> Items { get; set; }
    }
}
