/*
 * A placed landmark: the point meta it marks, its physical location and its profiles.
 */
using System.Collections.Generic;

namespace TelsaDex.Model
{
    public interface ICephPoint
    {
        string Id { get; set; }

        // 标记信息
        IPointMeta PointMeta { get; set; }

        // 定点的坐标
        IPhysical2DPoint Location { get; set; }

        // 定点的轮廓线
        IList<IProfile> Profiles { get; set; }
    }
}
