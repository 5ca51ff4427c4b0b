using System.Drawing;
using TelsaDex.Common.PhysicalQuantity;

namespace TelsaDex.Model
{
    // 映射类，像素坐标与实际坐标的映射
    public interface IImageToSIMapper
    {
        // 影像的ID
        int ImageId { get; set; }

        // 映射值
        IQuantity Scale { get; }

        // 标尺所截止的长度(毫米)
        int LengthByMillimetre { get; set; }

        // 标尺起点
        Point BeginPoint { get; set; }

        // 标尺终点
        Point EndPoint { get; set; }
    }
}
