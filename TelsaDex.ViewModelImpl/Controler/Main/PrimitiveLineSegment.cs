using System.Drawing;

using TelsaDex.Util;
using TelsaDex.Util.Extension;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    /// <summary>
    /// 图元: - 线段
    /// </summary>
    internal class PrimitiveLineSegment : PrimitiveBase
    {
        /// <summary>
        /// 线段的起点
        /// </summary>
        public Point Point1 { get; set; }

        /// <summary>
        ///  线段的终点
        /// </summary>
        public Point Point2 { get; set; }

        /// <summary>
        /// 绘图 线段及其标签
        /// </summary>
        /// <param name="graphic"></param>
        protected override void OnDraw(Graphics graphic)
        {
            // 绘制 线段
            PrimitiveBase.DrawLine(graphic, this.Point1, this.Point2);

            // 中点坐标
            Point center = CalcCenterPointOfLineSegment(this.Point1, this.Point2);

            // 绘制 线段上的标签
            PrimitiveBase.DrawText(graphic, center, this.Text, this.Selected);
        }


        /// <summary>
        /// 计算线段的中点
        /// </summary>
        /// <param name="pt1">The pt1.</param>
        /// <param name="pt2">The pt2.</param>
        /// <returns></returns>
        protected static Point CalcCenterPointOfLineSegment(Point pt1, Point pt2)
        {
            // Integer division rounds the midpoint toward zero: (3,5) and (6,8) give (4,6). The
            // sum could overflow only for coordinates near the int range.
            return new Point((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);
        }
    }
}
