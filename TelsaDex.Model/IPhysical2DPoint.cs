/*
 * Physical 2D point with quantity-typed X and Y plus a read-only PointF.
 */
using TelsaDex.Common.PhysicalQuantity;

namespace TelsaDex.Model
{
    // 物理二维坐标
    public interface IPhysical2DPoint
    {
        string Id { get; set;}

        // X坐标
        IQuantity X { get; set; }

        // Y坐标
        IQuantity Y { get; set; }

        // X和Y的值
        System.Drawing.PointF Value { get; }
    }
}
