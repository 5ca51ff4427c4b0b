using System.Drawing;

using TelsaDex.Util;
using TelsaDex.Util.Extension;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    /// <summary>
    /// 绘制 图中的 关键点
    /// </summary>
    internal class PrimitivePoint : PrimitiveBase
    {
        /// <summary>
        /// 位置
        /// </summary>
        public Point Location { get; set; }

        /// <summary>
        /// 绘图
        /// </summary>
        /// <param name="graphic"></param>
        protected override void OnDraw(Graphics graphic)
        {
            // The dot is drawn before the label, so the label's selected background can overlap
            // it. The label is offset up and right and normally clears a 7-pixel dot.
            PrimitiveBase.DrawPoint(graphic, this.Location, TEXT_FORE_COLOR, POINT_DIAMETER);
            PrimitiveBase.DrawText(graphic, this.Location, this.Text, this.Selected);
        }
    }
}
