/*
 * Turns each model profile into drawable primitives: an outline polyline followed by a marker for
 * each point its builder produced. A dispatcher picks one builder from the landmark labels the
 * profile's ceph points carry. Each builder places its assist points as ratio-scaled offsets from
 * an anchor landmark, labels them with their sequence numbers and splices the anchor landmarks
 * themselves into the vertex order. The caller's mapper then moves every vertex into screen space.
 * Profiles with incisor landmarks (UI/UIA or LI/LIA) instead get a fixed tooth-shaped polygon
 * built from the two mapped endpoints. That polygon uses bearing-and-length geometry, with a side
 * factor that mirrors the shape.
 */
using TelsaDex.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    /// <summary>
    /// Holds no state; every member is static, so nothing is shared between calls or between
    /// profiles.
    /// </summary>
    internal class ProfilesGraphicsPrimitiveTransformer
    {
        /// <summary>
        /// 把 Model 中的 Profile 轉換成前端需要的資料格式
        /// </summary>
        /// <param name="profiles">TelsaDex.Model.IProfile</param> 
        /// <param name="mapper">用來調整座標位置到畫面上特定位置的 function</param>  
        /// <param name="ratio">放大比例</param>  
        /// <param name="selectedCephPointId">被選擇中的點的 id</param>  
        /// <param name="fact">方向, diretion factor, -1:left, 1:right</param> 
        /// <returns type="IEnumerable<ICephDataGraphicsPrimitive>">回傳轉換後的 Profile, 可以再轉 List</returns>
        public static IEnumerable<ICephDataGraphicsPrimitive> ToGraphicsPrimitive(
            IEnumerable<IProfile> profiles,
            Func<Point, Point> mapper,
            double ratio,
            string selectedCephPointId = null,
            int fact = 1)
        {
            // Primitives are appended profile by profile, the outline first and then that
            // profile's markers, so the input order of profiles is kept.
            var resultCephDataGraPrimitives = new List<ICephDataGraphicsPrimitive>();
            foreach (var p in profiles)
            {
                List<ICephDataGraphicsPrimitive> markers = new List<ICephDataGraphicsPrimitive>();
                // Points come back in image coordinates, already scaled by ratio around their
                // anchors. An empty list, when no landmark test matches, gives no markers and an
                // empty outline unless an incisor branch below replaces it.
                List<Tuple<PointF, Boolean, string>> normalPointList = CountProfilePointLoction(p, ratio, selectedCephPointId);

                List<PointF> profilePointList = new List<PointF>();
                foreach (var item in normalPointList)
                {
                    PrimitiveAssistPoint marker = new PrimitiveAssistPoint();
                    marker.Text = item.Item3;
                    // Coordinates are truncated toward zero before mapping, e.g. (12.7, -3.4)
                    // becomes (12, -3), so the marker and the outline vertex share the same
                    // integer mapped position.
                    Point imagePoint = new Point((int)(item.Item1.X), (int)(item.Item1.Y));
                    marker.Location = mapper(imagePoint);
                    // Only assist points can be flagged here; landmark entries labelled "-1"
                    // always arrive with false.
                    if (item.Item2)
                        marker.Selected = true;
                    profilePointList.Add(new PointF(marker.Location.X, marker.Location.Y));
                    markers.Add(marker);
                }

                // For an incisor profile, the tooth shape built from UI/UIA replaces the outline
                // made from helper points. The helper markers are still added.
                if (p.CephPoints.Where(e => e.PointMeta.Text == "UI").Count() != 0 &&
                    p.CephPoints.Where(e => e.PointMeta.Text == "UIA").Count() != 0)
                {
                    // UI/UIA is tested before LI/LIA, so a profile holding both pairs gets the
                    // upper-incisor shape.
                    profilePointList = MakeUIUIAPointList(p, ratio, mapper, fact);
                }
                // 畫 L1 的 Profile
                else if (p.CephPoints.Where(e => e.PointMeta.Text == "LI").Count() != 0 &&
                        p.CephPoints.Where(e => e.PointMeta.Text == "LIA").Count() != 0)
                {
                    profilePointList = MakeLILIAPointList(p, ratio, mapper, fact);
                }

                // The outline is added even when it has no points.
                var outline = new PrimitiveProfile();
                outline.Points = profilePointList;
                resultCephDataGraPrimitives.Add(outline);
                resultCephDataGraPrimitives.AddRange(markers);
            }
            return resultCephDataGraPrimitives;
        }

        /// <summary>
        /// Exactly one builder runs, chosen by the first test that matches in this order, so a
        /// profile containing S is handled as S even if it also holds other labels. Each tuple is
        /// (image position, selected flag, marker text).
        /// </summary>
        public static List<Tuple<PointF, Boolean, string>> CountProfilePointLoction(IProfile pf, double ratio, string selectedCephPointId = null)
        {
            var normalPointList = new List<Tuple<PointF, Boolean, string>>();
            // 畫 S 的 Profile
            if (pf.CephPoints.Where(e => e.PointMeta.Text == "S").Count() != 0)
            {
                return MakeSPointList(pf, ratio, selectedCephPointId);
            }
            // 畫 P 的 Profile
            else if (pf.CephPoints.Where(e => e.PointMeta.Text == "P").Count() != 0)
            {
                return MakePPointList(pf, ratio, selectedCephPointId);
            }
            // 畫 N 的 Profile
            else if (pf.CephPoints.Where(e => e.PointMeta.Text == "N").Count() != 0)
            {
                return MakeNPointList(pf, ratio, selectedCephPointId);
            }
            // 畫 Or 的 Profile
            else if (pf.CephPoints.Where(e => e.PointMeta.Text == "Or").Count() != 0)
            {
                return MakeOrPointList(pf, ratio, selectedCephPointId);
            }
            // 畫 PNS 和 ANS 的 Profile
            else if (pf.CephPoints.Where(e => e.PointMeta.Text == "PNS").Count() != 0 &&
                pf.CephPoints.Where(e => e.PointMeta.Text == "ANS").Count() != 0 &&
                pf.CephPoints.Where(e => e.PointMeta.Text == "A").Count() != 0)
            {
                // All three labels must be present; a profile with PNS and ANS but no A falls
                // through to the later tests.
                return MakePNSANSAPointList(pf, ratio, selectedCephPointId);
            }
            // 畫 B, Po, Gn, Me 的 Profile
            else if (pf.CephPoints.Where(e => e.PointMeta.Text == "B").Count() != 0 &&
                pf.CephPoints.Where(e => e.PointMeta.Text == "Po").Count() != 0 &&
                pf.CephPoints.Where(e => e.PointMeta.Text == "Gn").Count() != 0 &&
                pf.CephPoints.Where(e => e.PointMeta.Text == "Me").Count() != 0)
            {
                return MakeBPoGnMePointList(pf, ratio, selectedCephPointId);
            } 
            // 畫 Ar,Go’,T2,Me 的 Profile
            else if (pf.CephPoints.Where(e => e.PointMeta.Text == "Ar").Count() != 0 &&
                pf.CephPoints.Where(e => e.PointMeta.Text == "Go’").Count() != 0 &&
                pf.CephPoints.Where(e => e.PointMeta.Text == "T2").Count() != 0 &&
                pf.CephPoints.Where(e => e.PointMeta.Text == "Me").Count() != 0)
            {
                return MakeArGoT2MePointList(pf, ratio, selectedCephPointId);
            }

            // No test matched, e.g. a profile whose only landmarks are UI and UIA, so the empty
            // list is returned.
            return normalPointList;
        }

        /// <summary>
        /// Assist points store offsets from their anchor landmark; the offset is scaled by ratio
        /// and added to the anchor. Example: anchor (100, 200), offset (10, -5), ratio 2 gives
        /// (120, 190).
        /// </summary>
        private static PointF CountLocation(double x, double y, double ratio, PointF loc)
        {
            return new PointF((float)(x + loc.X * ratio), (float)(y + loc.Y * ratio));
        }

        /// <summary>
        /// Converts a bearing and length into a point in screen coordinates, where y grows
        /// downward; angle is in degrees clockwise from straight up. Example: from (50, 50), 90°
        /// with length 10 gives about (60, 50), and 0° gives (50, 40).
        /// </summary>
        private static PointF CountPointLoction(double x, double y, double angle, double length)
        {
            return new PointF((float)(x + Math.Sin((angle) * Math.PI / 180) * length), (float)(y - Math.Cos((angle) * Math.PI / 180) * length));
        }

        /// <summary>
        /// Signed angle at O between OA and OB, from the arcsine of the cross product over the
        /// norms, in degrees from -90 to 90, so an obtuse angle and its acute supplement give the
        /// same value.
        /// </summary>
        private static double AngleFromThreePointByCrossProduct(PointF pointA, PointF pointO, PointF pointB)
        {
            Vector v1 = new Vector(pointO, pointA);
            Vector v2 = new Vector(pointO, pointB);
            return AngleOfTwoVectorByCrossProduct(v1, v2);
        }

        private static double AngleOfTwoVectorByCrossProduct(Vector v1, Vector v2)
        {
            // Math.Asin returns radians in [-π/2, π/2], converted here to degrees; a quotient
            // outside [-1, 1] makes it return NaN.
            return Math.Asin(v1.CrossProduct(v2) / (v1.Norm * v2.Norm)) * 180 / Math.PI;
        }

        /// <summary>
        /// Unsigned angle at O between OA and OB, 0 to 180 degrees; the incisor builders use it for
        /// the bearing of the root from the midpoint.
        /// </summary>
        private static double AngleFromThreePointByDotProduct(PointF pointA, PointF pointO, PointF pointB)
        {
            Vector v1 = new Vector(pointO, pointA);
            Vector v2 = new Vector(pointO, pointB);
            return AngleOfTwoVectorByDotProduct(v1, v2);
        }

        private static double AngleOfTwoVectorByDotProduct(Vector v1, Vector v2)
        {
            // Math.Acos gives 0..π radians, so the result never tells left from right and callers
            // decide the side themselves; a quotient outside [-1, 1] gives NaN.
            return Math.Acos(v1.DotProduct(v2) / (v1.Norm * v2.Norm)) * 180 / Math.PI;
        }
        #region   Make
        // 畫 L1 的 Profile
        private static List<PointF> MakeLILIAPointList(IProfile pf, double ratio, Func<Point, Point> mapper, int fact) {
            List<PointF> profilePointList = new List<PointF>();
            // The caller runs this only after checking that both labels exist, so both lookups
            // find a point.
            var LI = pf.CephPoints.Where(e => e.PointMeta.Text == "LI").FirstOrDefault();
            var LIA = pf.CephPoints.Where(e => e.PointMeta.Text == "LIA").FirstOrDefault();

            // Both endpoints are mapped first, so the whole tooth shape is computed in screen
            // coordinates.
            Point root = mapper(new Point((int)LI.Location.Value.X, (int)LI.Location.Value.Y));// 起點
            Point target = mapper(new Point((int)LIA.Location.Value.X, (int)LIA.Location.Value.Y));// 終點
            // root and target are integer Points, so the halving is integer division truncating
            // toward zero: root (100, 50) and target (131, 80) give centre (115, 65).
            PointF centerRoot = new PointF(root.X + (target.X - root.X) / 2, root.Y + (target.Y - root.Y) / 2);  // 中心座標
            var xabssub = Math.Abs((target.X - root.X) / 2);
            var yabssub = Math.Abs((target.Y - root.Y) / 2);
            // hyp is one percent of the half-length times ratio, so hyp * 85 below means 85% of
            // the scaled half-length. In the example the half-differences 15 and 15 give about
            // 21.21, and with ratio 1 hyp is about 0.2121.
            var hyp = (float)(((float)(Math.Sqrt(xabssub * xabssub + yabssub * yabssub)) * ratio) / 100);  // 斜邊長
            double rot = 0;  // 旋轉角度
            // (centerRoot.X, 10) lies straight up from the centre when the centre's y exceeds 10,
            // so the 0..180 dot-product angle is measured from up. With root right of centre it is
            // already the clockwise bearing; otherwise it is turned into 360 minus it. Root
            // directly right gives 90, directly left gives 270.
            if (centerRoot.X < root.X)
            {
                rot = AngleFromThreePointByDotProduct(new PointF(centerRoot.X, 10), centerRoot, root);
            }
            else
            {
                rot = 360 - AngleFromThreePointByDotProduct(new PointF(centerRoot.X, 10), centerRoot, root);
            }

            // Closed polygon from root to target and back: the subtracted-angle side gets vertices
            // at 85%, 50% and 20% of the scaled half-length, the other side two at 50%. With rot
            // 90 and fact 1 the second vertex lies at bearing 85, just off the axis toward up.
            profilePointList.Add(new PointF(root.X, root.Y));
            profilePointList.Add(CountPointLoction(centerRoot.X, centerRoot.Y, rot - (5 * fact), hyp * 85));
            profilePointList.Add(CountPointLoction(centerRoot.X, centerRoot.Y, rot - (10 * fact), hyp * 50));
            profilePointList.Add(CountPointLoction(centerRoot.X, centerRoot.Y, rot - (80 * fact), hyp * 20));
            profilePointList.Add(new PointF(target.X, target.Y));
            profilePointList.Add(CountPointLoction(centerRoot.X, centerRoot.Y, rot + (150 * fact), hyp * 50));
            profilePointList.Add(CountPointLoction(centerRoot.X, centerRoot.Y, rot + (30 * fact), hyp * 50));
            // Repeating root closes the outline.
            profilePointList.Add(new PointF(root.X, root.Y));

            return profilePointList;
         }

        /// <summary>
        /// Anchors by sequence: 0 from Ar, 1–2 from Go’, 3–4 from T2, and everything else,
        /// including negative numbers, from Me. First() throws if a label is absent, which the
        /// dispatcher's test rules out.
        /// </summary>
        private static List<Tuple<PointF, Boolean, string>> MakeArGoT2MePointList(IProfile pf, double ratio, string selectedCephPointId = null)
        {
            var normalPointList = new List<Tuple<PointF, Boolean, string>>();
            var Ar = pf.CephPoints.Where(e => e.PointMeta.Text == "Ar").First();
            var Go = pf.CephPoints.Where(e => e.PointMeta.Text == "Go’").First();
            var T2 = pf.CephPoints.Where(e => e.PointMeta.Text == "T2").First();
            var Me = pf.CephPoints.Where(e => e.PointMeta.Text == "Me").First();
            // OrderBy is stable, so assist points with equal sequence keep their stored order.
            var alist = pf.AssistPoints.OrderBy(e => e.Sequence);
            foreach (var item in alist)
            {
                double x = 0;
                double y = 0;
                if (item.Sequence == 0)
                {
                    x = Ar.Location.Value.X;
                    y = Ar.Location.Value.Y;
                }
                else if (item.Sequence > 0 && item.Sequence <= 2)
                {
                    x = Go.Location.Value.X;
                    y = Go.Location.Value.Y;
                }
                else if (item.Sequence > 2 && item.Sequence <= 4)
                {
                    x = T2.Location.Value.X;
                    y = T2.Location.Value.Y;
                }
                else
                {
                    x = Me.Location.Value.X;
                    y = Me.Location.Value.Y;
                }
                var temploc = CountLocation(x, y, ratio, new PointF((float)item.Location.Value.X, (float)item.Location.Value.Y));

                Boolean selected = false;
                // Selection matches by assist point id; the landmark entries spliced in below are
                // never selected.
                if (selectedCephPointId == item.Id)
                {
                    selected = true;
                }
                // Marker text is the sequence number, while spliced landmarks use "-1".
                var tempStr = item.Sequence.ToString();
                var f = new Tuple<PointF, Boolean, string>(temploc, selected, tempStr);
                normalPointList.Add(f);
                // Landmarks are spliced in after trigger sequences, giving a0, Ar, a1, a2, Go’,
                // T2, a3, a4, a5, Me, then any higher sequences. A duplicated trigger splices its
                // landmarks twice, and a missing one leaves them out.
                if (item.Sequence == 0)
                {
                    normalPointList.Add(new Tuple<PointF, Boolean, string>(new PointF((float)Ar.Location.Value.X, (float)Ar.Location.Value.Y), false, "-1"));
                }
                else if (item.Sequence == 2)
                {
                    normalPointList.Add(new Tuple<PointF, Boolean, string>(new PointF((float)Go.Location.Value.X, (float)Go.Location.Value.Y), false, "-1"));
                    normalPointList.Add(new Tuple<PointF, Boolean, string>(new PointF((float)T2.Location.Value.X, (float)T2.Location.Value.Y), false, "-1"));
                }
                else if (item.Sequence == 5)
                {
                    normalPointList.Add(new Tuple<PointF, Boolean, string>(new PointF((float)Me.Location.Value.X, (float)Me.Location.Value.Y), false, "-1"));
                }
            }
            return normalPointList;
        }

        /// <summary>
        /// Only sequence 0 is positioned from B; every other assist point is an offset from Me.
        /// </summary>
        private static List<Tuple<PointF, Boolean, string>> MakeBPoGnMePointList(IProfile pf, double ratio, string selectedCephPointId = null)
        {
            var normalPointList = new List<Tuple<PointF, Boolean, string>>();
            var B = pf.CephPoints.Where(e => e.PointMeta.Text == "B").First();
            var Po = pf.CephPoints.Where(e => e.PointMeta.Text == "Po").First();
            var Gn = pf.CephPoints.Where(e => e.PointMeta.Text == "Gn").First();
            var Me = pf.CephPoints.Where(e => e.PointMeta.Text == "Me").First();
            var alist = pf.AssistPoints.OrderBy(e => e.Sequence);
            foreach (var item in alist)
            {
                double x = 0;
                double y = 0;
                if (item.Sequence == 0)
                {
                    x = B.Location.Value.X;
                    y = B.Location.Value.Y;
                }
                else
                {
                    x = Me.Location.Value.X;
                    y = Me.Location.Value.Y;
                }
                var temploc = CountLocation(x, y, ratio, new PointF((float)item.Location.Value.X, (float)item.Location.Value.Y));

                Boolean selected = false;
                if (selectedCephPointId == item.Id)
                {
                    selected = true;
                }
                var tempStr = item.Sequence.ToString();
                var f = new Tuple<PointF, Boolean, string>(temploc, selected, tempStr);
                normalPointList.Add(f);
                // The four landmarks are spliced in a row after sequence 0, so the outline runs
                // a0, B, Po, Gn, Me and then the remaining assist points.
                if (item.Sequence == 0)
                {
                    normalPointList.Add(new Tuple<PointF, Boolean, string>(new PointF((float)B.Location.Value.X, (float)B.Location.Value.Y), false, "-1"));
                    normalPointList.Add(new Tuple<PointF, Boolean, string>(new PointF((float)Po.Location.Value.X, (float)Po.Location.Value.Y), false, "-1"));
                    normalPointList.Add(new Tuple<PointF, Boolean, string>(new PointF((float)Gn.Location.Value.X, (float)Gn.Location.Value.Y), false, "-1"));
                    normalPointList.Add(new Tuple<PointF, Boolean, string>(new PointF((float)Me.Location.Value.X, (float)Me.Location.Value.Y), false, "-1"));
                }
            }
            return normalPointList;
        }

        /// <summary>
        /// Anchors: sequences up to 7, and any negative ones, come from PNS, 8–10 from ANS, and
        /// anything above 10 from A.
        /// </summary>
        private static List<Tuple<PointF, Boolean, string>> MakePNSANSAPointList(IProfile pf, double ratio, string selectedCephPointId = null)
        {
            var normalPointList = new List<Tuple<PointF, Boolean, string>>();
            var PNS = pf.CephPoints.Where(e => e.PointMeta.Text == "PNS").First();
            var ANS = pf.CephPoints.Where(e => e.PointMeta.Text == "ANS").First();
            var A = pf.CephPoints.Where(e => e.PointMeta.Text == "A").First();
            var alist = pf.AssistPoints.OrderBy(e => e.Sequence);
            foreach (var item in alist)
            {
                double x = 0;
                double y = 0;
                if (item.Sequence <= 7)
                {
                    x = PNS.Location.Value.X;
                    y = PNS.Location.Value.Y;
                }
                else if ((item.Sequence > 7) && ( item.Sequence <= 10))
                {
                    x = ANS.Location.Value.X;
                    y = ANS.Location.Value.Y;
                }
                else
                {
                    x = A.Location.Value.X;
                    y = A.Location.Value.Y;
                }
                var temploc = CountLocation(x, y, ratio, new PointF((float)item.Location.Value.X, (float)item.Location.Value.Y));
                Boolean selected = false;
                if (selectedCephPointId == item.Id)
                {
                    selected = true;
                }
                var tempStr = item.Sequence.ToString();
                var f = new Tuple<PointF, Boolean, string>(temploc, selected, tempStr);
                normalPointList.Add(f);
                // Vertex order becomes a0…a4, PNS, a5…a9, ANS, a10, A, a11…; with no assist point
                // at 4, 9 or 10, the matching landmark is left out.
                if (item.Sequence == 4)
                {
                    normalPointList.Add(new Tuple<PointF, Boolean, string>(new PointF((float)PNS.Location.Value.X, (float)PNS.Location.Value.Y), false, "-1"));
                }
                else if (item.Sequence == 9)
                {
                    normalPointList.Add(new Tuple<PointF, Boolean, string>(new PointF((float)ANS.Location.Value.X, (float)ANS.Location.Value.Y), false, "-1"));
                }
                else if (item.Sequence == 10)
                {
                    normalPointList.Add(new Tuple<PointF, Boolean, string>(new PointF((float)A.Location.Value.X, (float)A.Location.Value.Y), false, "-1"));
                }
            }
            return normalPointList;
        }
        // 畫 UI 及 UIA 的 Profile
        private static List<PointF> MakeUIUIAPointList(IProfile pf, double ratio, Func<Point, Point> mapper, int fact)
        {
            List<PointF> profilePointList = new List<PointF>();
            var UI = pf.CephPoints.Where(e => e.PointMeta.Text == "UI").FirstOrDefault();
            var UIA = pf.CephPoints.Where(e => e.PointMeta.Text == "UIA").FirstOrDefault();

            Point root = mapper(new Point((int)UI.Location.Value.X, (int)UI.Location.Value.Y));// 起點
            Point target = mapper(new Point((int)UIA.Location.Value.X, (int)UIA.Location.Value.Y));// 終點
            // Integer halving as in MakeLILIAPointList; the centre and hyp feed every bearing
            // vertex below.
            PointF centerRoot = new PointF(root.X + (target.X - root.X) / 2, root.Y + (target.Y - root.Y) / 2);  // 中心座標
            var xabssub = Math.Abs((target.X - root.X) / 2);
            var yabssub = Math.Abs((target.Y - root.Y) / 2);
            var hyp = (float)(((float)(Math.Sqrt(xabssub * xabssub + yabssub * yabssub)) * ratio) / 100);  // 斜邊長
            double rot = 0;  // 旋轉角度
            // Same bearing rule: clockwise degrees from up, so root directly left of the centre
            // gives 270.
            if (centerRoot.X < root.X)
            {
                rot = AngleFromThreePointByDotProduct(new PointF(centerRoot.X, 10), centerRoot, root);
            }
            else
            {
                rot = 360 - AngleFromThreePointByDotProduct(new PointF(centerRoot.X, 10), centerRoot, root);
            }

            profilePointList.Add(new PointF(root.X, root.Y));
            // With fact -1 every angular offset changes sign, mirroring the shape across the
            // root–target axis.
            profilePointList.Add(CountPointLoction(centerRoot.X, centerRoot.Y, rot - (40 * fact), hyp * 45));
            profilePointList.Add(new PointF(target.X, target.Y));
            profilePointList.Add(CountPointLoction(centerRoot.X, centerRoot.Y, rot + (80 * fact), hyp * 25));
            profilePointList.Add(CountPointLoction(centerRoot.X, centerRoot.Y, rot + (10 * fact), hyp * 50));
            profilePointList.Add(CountPointLoction(centerRoot.X, centerRoot.Y, rot + (5 * fact), hyp * 90));
            profilePointList.Add(new PointF(root.X, root.Y));

            return profilePointList;
        }
        // 畫 Or 的 Profile
        private static List<Tuple<PointF, Boolean, string>> MakeOrPointList(IProfile pf, double ratio, string selectedCephPointId = null)
        {
            var normalPointList = new List<Tuple<PointF, Boolean, string>>();
            // The anchor is the profile's first ceph point, taken by position rather than by
            // label.
            var Or = pf.CephPoints.First();
            var alist = pf.AssistPoints.OrderBy(e => e.Sequence);
            foreach (var item in alist)
            { 
                var temploc = CountLocation(Or.Location.Value.X, Or.Location.Value.Y, ratio, new PointF((float)item.Location.Value.X, (float)item.Location.Value.Y));
                Boolean selected = false;
                if (selectedCephPointId == item.Id)
                {
                    selected = true;
                }
                var tempStr = item.Sequence.ToString();
                var f = new Tuple<PointF, Boolean, string>(temploc, selected, tempStr);
                normalPointList.Add(f);
                // Or is spliced in after sequence 2, giving a0, a1, a2, Or, a3 and onward.
                if (item.Sequence == 2)
                {
                    normalPointList.Add(new Tuple<PointF, Boolean, string>(new PointF((float)Or.Location.Value.X, (float)Or.Location.Value.Y), false, "-1"));
                }
            }
            return normalPointList;
        }
        // 畫 N 的 Profile
        private static List<Tuple<PointF, Boolean, string>> MakeNPointList(IProfile pf, double ratio, string selectedCephPointId = null)
        {
            var normalPointList = new List<Tuple<PointF, Boolean, string>>();
            // The anchor is the profile's first ceph point, taken by position rather than by
            // label.
            var N = pf.CephPoints.First();
            var alist = pf.AssistPoints.OrderBy(e => e.Sequence);
            foreach (var item in alist)
            {
                var temploc = CountLocation(N.Location.Value.X, N.Location.Value.Y, ratio, new PointF((float)item.Location.Value.X, (float)item.Location.Value.Y));
                Boolean selected = false;
                if (selectedCephPointId == item.Id)
                {
                    selected = true;
                }
                var tempStr = item.Sequence.ToString();
                var f = new Tuple<PointF, Boolean, string>(temploc, selected, tempStr);
                normalPointList.Add(f);
                // N is spliced in twice, after sequences 1 and 4, so the outline passes through it
                // twice: a0, a1, N, a2, a3, a4, N, a5 and onward.
                if (item.Sequence == 1)
                {
                    normalPointList.Add(new Tuple<PointF, Boolean, string>(new PointF((float)N.Location.Value.X, (float)N.Location.Value.Y), false, "-1"));
                }
                else if (item.Sequence == 4)
                {
                    normalPointList.Add(new Tuple<PointF, Boolean, string>(new PointF((float)N.Location.Value.X, (float)N.Location.Value.Y), false, "-1"));
                }
            }
            return normalPointList;
        }

        // 畫 S 的 Profile
        private static List<Tuple<PointF, bool, string>> MakeSPointList(IProfile pf, double ratio, string selectedCephPointId = null)
        {
            var normalPointList = new List<Tuple<PointF, bool, string>>();
            // S is only the offset origin; no landmark vertex is inserted, so the outline consists
            // of assist points alone.
            var S = pf.CephPoints.First();
            var alist = pf.AssistPoints.OrderBy(e => e.Sequence);
            foreach (var item in alist)
            {
                var temploc = CountLocation(S.Location.Value.X, S.Location.Value.Y, ratio, new PointF((float)item.Location.Value.X, (float)item.Location.Value.Y));
                bool selected = false;
                if (selectedCephPointId == item.Id)
                {
                    selected = true;
                }
                var tempStr = item.Sequence.ToString();
                var f = new Tuple<PointF, Boolean, string>(temploc, selected, tempStr);
                normalPointList.Add(f);
            }
            return normalPointList;
        }
        // 畫 P 的 Profile
        private static List<Tuple<PointF, Boolean, string>> MakePPointList(IProfile pf, double ratio, string selectedCephPointId = null)
        {
            var normalPointList = new List<Tuple<PointF, Boolean, string>>();
            var p = pf.CephPoints.First();
            // P opens the list and is added again after the loop, so the outline starts and ends
            // at P, closing through it.
            normalPointList.Add(new Tuple<PointF, Boolean, string>(new PointF((float)p.Location.Value.X, (float)p.Location.Value.Y), false, "-1"));
            var alist = pf.AssistPoints.OrderBy(e => e.Sequence);
            foreach (var item in alist)
            {
                var temploc = CountLocation(p.Location.Value.X, p.Location.Value.Y, ratio, new PointF((float)item.Location.Value.X, (float)item.Location.Value.Y));
                Boolean selected = false;
                if (selectedCephPointId == item.Id)
                {
                    selected = true;
                }
                var tempStr = item.Sequence.ToString();
                var f = new Tuple<PointF, Boolean, string>(temploc, selected, tempStr);
                normalPointList.Add(f);
            }
            normalPointList.Add(new Tuple<PointF, Boolean, string>(new PointF((float)p.Location.Value.X, (float)p.Location.Value.Y), false, "-1"));
            return normalPointList;
        }
        #endregion
    }
}
