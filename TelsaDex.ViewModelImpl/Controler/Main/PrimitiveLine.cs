using System.Drawing;

using TelsaDex.Util;
using TelsaDex.Util.Extension;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    /// <summary>
    /// 图元: - 直线 在画布中
    /// </summary>
    internal class PrimitiveLine : PrimitiveLineSegment
    {
        /// <summary>
        /// 画布的区域
        /// </summary>
        /// <value></value>
        public Rectangle CanvasArea { get; set; }
    }
}
