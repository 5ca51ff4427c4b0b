using System;
using System.Collections.Generic;

namespace TelsaDex.Model
{
    /// <summary>
    /// 方案
    /// </summary>
    public interface ICephSolution: ICephSolutionSummary
    {
        // 创建时间
        DateTime CreateDate { get; set; }

        // 最后修改时间
        DateTime? ModifyDate { get; set; }

        // 工程
        IList<ICephProject> Projects { get; }
    }
}
