using System.Drawing;
using System.Drawing.Drawing2D;

namespace TelsaDex.Util.Extension
{
    public static class GraphicsExtension
    {
        /// <summary>
        /// Four corner arcs of width 2 * radius, joined by straight edges when the figure closes.
        /// Radius 8 gives 16-pixel corner circles; a radius over half the shorter side makes the
        /// corners overlap.
        /// </summary>
        public static void FillRoundedRectangle(this Graphics graphics, Brush brush, Rectangle bounds, int radius)
        {
            int diameter = radius * 2;
            using (var path = new GraphicsPath())
            {
                path.AddArc(bounds.Left, bounds.Top, diameter, diameter, 180, 90);
                path.AddArc(bounds.Right - diameter, bounds.Top, diameter, diameter, 270, 90);
                path.AddArc(bounds.Right - diameter, bounds.Bottom - diameter, diameter, diameter, 0, 90);
                path.AddArc(bounds.Left, bounds.Bottom - diameter, diameter, diameter, 90, 90);
                path.CloseFigure();
                graphics.FillPath(brush, path);
            }
        }
    }
}
