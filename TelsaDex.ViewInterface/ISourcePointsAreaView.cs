/*
 * Both members are write-only, so implementers only display the point list and selected name
 * pushed into them.
 */
using TelsaDex.Model;
using System.Collections.Generic;

namespace TelsaDex.ViewInterface
{
    /// <summary>
    /// 代表任何一个知道定标点的信息的View的顶级接口
    /// </summary>
    public interface ISourcePointsAreaView : IView
    {
        IList<IPointMeta> Points { set; }
        string SelectedPointName { set; }

    }
}
