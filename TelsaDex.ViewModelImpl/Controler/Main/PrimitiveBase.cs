using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TelsaDex.Util;
using TelsaDex.Util.Extension;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    /// <summary>
    /// 所有图元的基类 
    /// </summary>
    internal abstract class PrimitiveBase : ICephDataGraphicsPrimitive
    {
        #region  常量定义
        /// <summary>
        /// 点的直径
        /// </summary>
        protected static readonly int POINT_DIAMETER = 7;
        /// <summary>
        /// 文本字体大小
        /// </summary>
        protected static readonly float TEXT_FONT_SIZE = 12f;
        /// <summary>
        /// 文本选中字体大小
        /// </summary>
        protected static readonly float TEXT_FONT_SELECTED_SIZE = 14.25f;
        /// <summary>
        /// 文本字体名称
        /// </summary>
        protected static readonly string TEXT_FONT_NAME = "SimSun";
        /// <summary>
        /// 文本选中时的背景色
        /// </summary>
        protected static readonly Color TEXT_SELECTED_BACK_COLOR = Color.LightBlue;
        /// <summary>
        /// 文本选中时的前景色
        /// </summary>
        protected static readonly Color TEXT_SELECTED_FORCE_COLOR = Color.White;
        /// <summary>
        /// 文本前景色
        /// </summary>
        protected static readonly Color TEXT_FORE_COLOR = Color.LightSkyBlue;
        /// <summary>
        /// 文本偏移量
        /// </summary>
        protected static readonly Size TEXT_OFFSET = new Size(10, 10);
        /// <summary>
        /// 直线宽度
        /// </summary>
        protected static readonly int LINE_WIDTH = 2;
        /// <summary>
        /// 曲线颜色
        /// </summary>
        protected static readonly Color LINE_PROFILE_COLOR = Color.Red;
        /// <summary>
        /// 点颜色
        /// </summary>
        protected static readonly Color POINT_PROFILE_COLOR = Color.Red;
        /// <summary>
        /// 点的直径
        /// </summary>
        protected static readonly int PROFILEPOINT_DIAMETER = 7;
        /// <summary>
        /// 曲线的粗度
        /// </summary>
        protected static readonly int PROFILELINE_WIDTH = 2;
        #endregion
       
        /// <summary>
        /// 绘图
        /// </summary>
        /// <param name="graphic"></param>
        protected abstract void OnDraw(Graphics graphic);

        /// <summary>
        /// 文本
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// 比率 比如缩放画布的倍数
        /// </summary>
        public double Ratio { get; set; }

        #region 接口实现
        /// <summary>
        /// 绘图
        /// </summary>
        /// <param name="graphic"></param>
        public void Draw(Graphics graphic)
        {
            // Draw is the public entry point and only forwards to OnDraw, so every subclass is
            // painted through this one call.
            this.OnDraw(graphic);
        }
#endregion
        #region 成员函数

        /// <summary>
        /// 绘制文本
        /// </summary>
        /// <param name="graphic">The graphic.</param>
        /// <param name="location">The location.</param>
        /// <param name="text">The text.</param>
        /// <param name="isSelect">if set to <c>true</c> [is select].</param>
        protected static void DrawText(Graphics graphic, Point location, string text, bool isSelect = false)
        {
            // 计算字体大小
            float fontSize = isSelect ? TEXT_FONT_SELECTED_SIZE : TEXT_FONT_SIZE;
            // 计算字体样式
            FontStyle fs = isSelect ? FontStyle.Bold : FontStyle.Regular;
            // A new Font is created and disposed on every call because the size and style depend
            // on whether the item is selected.
            using (Font font = new Font(TEXT_FONT_NAME, fontSize,fs))
            {
                // 计算文本内容大小
                SizeF textSize = graphic.MeasureString(text, font);
                // 计算文本外接矩形
                Size textRctSize = new Size((int)textSize.Width + 1, (int)textSize.Height + 1);
                // The label box starts 10 pixels right of the anchor, and its bottom edge sits 10
                // pixels above it. For an anchor at (100, 100) and a measured size of 40.6 x 16.2,
                // the box is 41 x 17 at (110, 73).
                Rectangle textRct = new Rectangle(location.X + TEXT_OFFSET.Width, location.Y - TEXT_OFFSET.Height - textRctSize.Height, textRctSize.Width, textRctSize.Height);

                Color foreClr = TEXT_FORE_COLOR;

                // Only a selected label gets a filled background. It is painted before the text so
                // the text stays readable on top of it.
                if (isSelect)
                {
                    using (Brush brushBack = new SolidBrush(TEXT_SELECTED_BACK_COLOR))
                    {
                        // The fill uses the same rectangle as the text origin, so a larger bold
                        // selected font also gets a larger background.
                        graphic.FillRectangle(brushBack, textRct);
                    }
                    foreClr = TEXT_SELECTED_FORCE_COLOR;
                }
                // 绘制文本内容
                using (Brush brush = new SolidBrush(foreClr))
                {
                    graphic.DrawString(text, font, brush, textRct.Location);
                }
            }
        }

        /// <summary>
        /// 绘制直线
        /// </summary>
        /// <param name="graphic">The graphic.</param>
        /// <param name="pt1">The pt1.</param>
        /// <param name="pt2">The pt2.</param>
        protected static void DrawLine(Graphics graphic, Point pt1, Point pt2)
        {
            // Measured lines use the label colour rather than the red outline colour, so they read
            // as one item with their text.
            using (Pen pen = new Pen(TEXT_FORE_COLOR, LINE_WIDTH))
            {
                graphic.DrawLine(pen, pt1, pt2);
            }
        }

        /// <summary>
        /// 绘制 点
        /// </summary>
        /// <param name="graphic">The graphic.</param>
        /// <param name="location">The location.</param>
        /// <param name="clr">The color.</param>
        /// <param name="pointDiameter">The point diameter.</param>
        protected static void DrawPoint(Graphics graphic, Point location, Color clr, int pointDiameter)
        {
            // Integer halving centres odd diameters exactly: diameter 7 gives offset 3, so the
            // ellipse covers location-3 to location+3. An even diameter pulls the dot half a pixel
            // up and left.
            Rectangle rct = new Rectangle(new Point(location.X - pointDiameter / 2, location.Y - pointDiameter / 2), new Size(pointDiameter, pointDiameter));
            using (Brush brush = new SolidBrush(clr))
            {
                graphic.FillEllipse(brush, rct);
            }
        }

        /// <summary>
        /// 绘制曲线
        /// </summary>
        protected static void DrawCurve(Graphics graphic, List<PointF> pts)
        {
            // A null list or a list with fewer than two points draws nothing, because a curve
            // needs at least two points.
            if (pts != null && pts.Count > 1)
            {
                using (Pen pen = new Pen(LINE_PROFILE_COLOR, PROFILELINE_WIDTH))
                {
                    // DrawCurve fits a cardinal spline through the points in list order, so
                    // reordering the points changes the outline shape.
                    graphic.DrawCurve(pen, pts.ToArray());
                }
            }
        }
        #endregion
    }
}
