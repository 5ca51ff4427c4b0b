/*
 * Renders a project's overlays onto an image: optional outline primitives first, then ceph points
 * and segments, then a ruler, so later layers sit on top. Callers pass a mapper from image
 * coordinates to the target surface. The same image is drawn on and returned, unless
 * isOnlyShowOutline asks for a fresh blank bitmap of equal size.
 */
using TelsaDex.Model;
using System;
using System.Drawing;

namespace TelsaDex.ViewModelImpl.Controler.Main {
    class CephDataPainter {
        protected static readonly float TEXT_FONT_SIZE = 12f;
        protected static readonly string TEXT_FONT_NAME = "SimSun";

        /// <summary>
        /// fact is passed unchanged to the outline transformer, and selectedPointId marks the
        /// matching ceph point or outline point.
        /// </summary>
        public static Image PaintToImage(ICephProject project, Image image, Func<Point, Point> mapper, bool paintCephPoint = true, string selectedPointId = null, bool paintRuler = true, bool paintOutline = false, bool paintOutlinePoint = false,bool isOnlyShowOutline=false, int fact = 1) {
            if (isOnlyShowOutline) {
                image = new Bitmap(image.Size.Width, image.Size.Height);
            }

            using (Graphics graphic = Graphics.FromImage(image)) {

                if (paintOutline) {//描绘图谱
                    double ratio = 1;
                    if (project.Mapper != null) {
                        // Without a mapper ratio stays 1. With one, a scale of 5.9 gives ratio 2.0.
                        ratio = project.Mapper.Scale.Value.X / 2.95;// 除去的是当前标尺的最小长度。该长度和比例相关，当前的镜像长度决定当前比例。最小长度：2.95
                    }
                    var primitives = ProfilesGraphicsPrimitiveTransformer.ToGraphicsPrimitive(project.Profiles, mapper, ratio, selectedPointId, fact);
                    foreach (var primitive in primitives) {
                        // Assist points of the outline are drawn only when paintOutlinePoint is
                        // set; every other outline primitive is drawn whenever the outline is.
                        if (primitive is PrimitiveAssistPoint) {
                            if (paintOutlinePoint) {
                                primitive.Draw(graphic);
                            }
                        } else {
                            primitive.Draw(graphic);
                        }
                    }
                }
                if (paintCephPoint) {//描绘X光片关键点
                    var primitives = CephDataGraphicsPrimitiveTransformer.ToGraphicsPrimitive(project.Points, mapper, selectedPointId);
                    foreach (var primitive in primitives) {
                        primitive.Draw(graphic);
                    }
                }
                // The ruler takes its ends and length from the project's mapper, so nothing is
                // drawn without one.
                if (paintRuler && project.Mapper != null) {
                    DrawRuler(graphic, project.Mapper.LengthByMillimetre, project.Mapper.BeginPoint, project.Mapper.EndPoint, mapper);
                }
            }
            return image;
        }

        private static readonly int RULER_WIDTH = 4;

        /// <summary>
        /// Draws a vertical bar at the mapped end point's X between the two mapped Y values. Ticks
        /// fall every 5 canvas pixels whatever the zoom, and every fifth tick is 6 px long while
        /// the rest are 3. For a span from y 100 to 130, ticks fall at 100 through 125, with long
        /// ones at 100 and 125. The label shows lengthByMillimetre beside the bar's midpoint.
        /// </summary>
        private static void DrawRuler(Graphics graphic, int lengthByMillimetre, Point beginPoint, Point endPoint, Func<Point, Point> mapper) {
            using (Pen rulerPen = new Pen(Color.LightBlue, RULER_WIDTH)) {
                using (Pen tickPen = new Pen(Color.LightBlue, 1)) {
                    Point pTop = mapper(beginPoint);
                    Point pBottom = mapper(endPoint);

                    int rulerX = pBottom.X;
                    int rul_start = System.Math.Min(pTop.Y, pBottom.Y);
                    int rul_end = System.Math.Max(pTop.Y, pBottom.Y);

                    //Ruler
                    graphic.DrawLine(rulerPen, new Point(rulerX, rul_start), new Point(rulerX, rul_end));

                    //Khedu
                    var del_y = 5;
                    for (int y = rul_start, i = 0; y < rul_end; y += del_y, i++) {
                        // Ticks start just right of rulerX, offset by the bar's pen width.
                        int x = rulerX + RULER_WIDTH - 1;
                        var off = 3;
                        if (i % 5 == 0) {
                            off = 6;
                        }
                        graphic.DrawLine(tickPen, new Point(x, y), new Point(x + off, y));
                    }

                    string text = (lengthByMillimetre).ToString() + " mm";

                    using (var sb = new SolidBrush(Color.LightBlue)) {
                        using (var font = new Font(TEXT_FONT_NAME, TEXT_FONT_SIZE)) {
                            graphic.DrawString(text, font, sb, new Point(rulerX + RULER_WIDTH + 3, (rul_end - rul_start) / 2 + rul_start));
                        }
                    }
                }
            }
        }
    }
}
