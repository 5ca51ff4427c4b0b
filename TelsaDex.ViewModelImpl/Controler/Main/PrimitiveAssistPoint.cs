/*
 * Draws an assist-curve point as a red filled dot at Location and, when Selected, overlays a
 * smaller white dot on it.
 */
using System.Drawing;

using TelsaDex.Util;
using TelsaDex.Util.Extension;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    /// <summary>
    /// 辅助曲线的点图元
    /// </summary>
    class PrimitiveAssistPoint : PrimitiveBase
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
            // The red dot is drawn first so the white selection dot can paint over its centre.
            PrimitiveBase.DrawPoint(graphic, this.Location, POINT_PROFILE_COLOR, PROFILEPOINT_DIAMETER);
            if (this.Selected)
            {
                // A diameter of 7-2=5 is centred on the same spot, which leaves a red ring about
                // one pixel wide around the white dot.
                PrimitiveBase.DrawPoint(graphic, this.Location, Color.White, POINT_DIAMETER-2); 
            }
        }
    }
}
