/*
 * Turns ceph points into drawable primitives. It makes one labelled point primitive per input
 * point, in input order, then one line segment for each table entry whose two endpoint meta ids
 * are both present. Every coordinate goes through the caller's mapper, so the same output can
 * target image pixels or a zoomed canvas.
 */
using TelsaDex.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace TelsaDex.ViewModelImpl.Controler.Main {
    class CephDataGraphicsPrimitiveTransformer {
        /// <summary>
        /// Each entry holds two point-meta ids for the segment's ends and the text drawn with the
        /// segment; the static constructor fills it once.
        /// </summary>
        static readonly List<Tuple<string, string, string>> lines = new List<Tuple<string, string, string>>();


        static CephDataGraphicsPrimitiveTransformer() {
            lines.Add(new Tuple<string, string, string>("2938D04F64704C38B7FC94659CDD5D07", "68CB33DAD61D43A2B077559249531151", "SN"));
            lines.Add(new Tuple<string, string, string>("048D5FBEEF2040E382EAB4D6B43C5BCB", "B5A2DADD2BED47F989F7C1F2423238EE", "FH"));
            lines.Add(new Tuple<string, string, string>("AF9532B9C4674B8EB120FA445F8BD836", "2C222A3B7EC64DE3B37046A5A952C4FB", "MP"));
            lines.Add(new Tuple<string, string, string>("C3DD80BF06094D62A88C46F708F314FF", "4A27CECFE1104B35A03AB244FD98D6CC", "RP"));
            lines.Add(new Tuple<string, string, string>("CA5CE55A4EB14F41BD7587A0DB456101", "6E70AC7576A843DDA67F050802C0C911", "PP"));
        }


        public static IEnumerable<ICephDataGraphicsPrimitive> ToGraphicsPrimitive(IEnumerable<ICephPoint> cephPoints, System.Func<Point, Point> mapper, string selectedCephPointId = null) {
            List<ICephDataGraphicsPrimitive> ret = new List<ICephDataGraphicsPrimitive>();

            foreach (var cephPoint in cephPoints) {
                var tmpPrimitive = new PrimitivePoint();
                tmpPrimitive.Text = cephPoint.PointMeta.Text;
                // Coordinates are truncated to int before mapping; the Y coordinate is read from
                // the X member of Location.Y.Value, as for the segment ends below.
                Point oriLocation = new Point((int)cephPoint.Location.X.Value.X, (int)cephPoint.Location.Y.Value.X);
                tmpPrimitive.Location = mapper(oriLocation);

                // Selection compares the point's own Id, while the segment lookup below matches on
                // PointMeta.Id.
                if (selectedCephPointId == cephPoint.Id) {
                    tmpPrimitive.Selected = true;
                }


                ret.Add(tmpPrimitive);
            }

            foreach (var line in lines) {
                // SingleOrDefault throws if two points share a meta id; a missing end only skips
                // this segment.
                var endPoint1 = cephPoints.SingleOrDefault(r => r.PointMeta.Id == line.Item1);
                var endPoint2 = cephPoints.SingleOrDefault(r => r.PointMeta.Id == line.Item2);
                if (endPoint1 == null || endPoint2 == null) {
                    continue;
                }

                Point oriPoint1 = new Point((int)endPoint1.Location.X.Value.X, (int)endPoint1.Location.Y.Value.X);
                Point oriPoint2 = new Point((int)endPoint2.Location.X.Value.X, (int)endPoint2.Location.Y.Value.X);

                var tmpPrimitive = new PrimitiveLineSegment();
                tmpPrimitive.Point1 = mapper(oriPoint1);
                tmpPrimitive.Point2 = mapper(oriPoint2);
                tmpPrimitive.Text = line.Item3;
                ret.Add(tmpPrimitive);
            }
            return ret;
        }
    }
}
