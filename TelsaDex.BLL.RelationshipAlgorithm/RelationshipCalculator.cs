/*
 * Computes a table of named geometric measurements from a project's identified 2D points: angles
 * at a point, angles between two intersecting lines, perpendicular point-to-line distances, and
 * sums built from these. The constructor registers each measurement method under a relationship
 * id. CalcAllRelationship runs every registered method on the project's points, keeps the results
 * that succeed, and then reports one entry for each relationship listed in the project's
 * prototype. Each measurement finds its points by id and returns false, leaving double.MinValue,
 * when a point is missing or two lines are parallel; otherwise it writes degrees or an image-space
 * distance.
 */
using TelsaDex.Common;
using TelsaDex.Common.PhysicalQuantity;
using TelsaDex.Model;
using TelsaDex.Util.Widget;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelsaDex.BLL.RelationshipAlgorithm {
    class RelationshipCalculator : IRelationshipCalculator {

        /// <summary>
        /// Shared signature for every measurement: it returns true with the result in value, or
        /// false when the result cannot be computed. Because of this, the constructor can store all
        /// methods the same way, and composite measurements can chain them with a short-circuiting
        /// ||.
        /// </summary>
        delegate bool Calculator(IEnumerable<ICephPoint> points, out double value);

        /// <summary>
        /// Maps a relationship id to its measurement method. It is filled once in the constructor,
        /// and CalcAllRelationship only reads it afterwards.
        /// </summary>
        Dictionary<string, Calculator> calculators;

        #region sum

        /// <summary>
        /// The first angle has already been turned into 180 minus the measured angle by R_AB_MP.
        /// The second is a signed cross-product angle, so a negative PP_FH lowers the total.
        /// </summary>
        protected bool R_ODI(IEnumerable<ICephPoint> points, out double value) {
            // The failure sentinel is written first because an out parameter must be assigned on
            // every path, including the early false return.
            value = double.MinValue;

            double abMp, ppFh;

            // If R_AB_MP fails, || skips R_PP_FH. A single missing point in either part makes the
            // whole sum unavailable.
            if (!R_AB_MP(points, out abMp) || !R_PP_FH(points, out ppFh)) {
                return false;
            }

            value = abMp + ppFh;
            return true;
        }

        protected bool R_APDI(IEnumerable<ICephPoint> points, out double value) {
            value = double.MinValue;

            double abNp, ppFh, npFh;

            // This sums two signed cross-product angles (AB_NP and PP_FH) and one unsigned
            // dot-product angle (NP_FH). For example, 2 + (-1) + 88 gives 89.
            if (!R_AB_NP(points, out abNp) || !R_PP_FH(points, out ppFh) ||
                !R_NP_FH(points, out npFh)) {
                return false;
            }

            value = abNp + ppFh + npFh;
            return true;
        }

        /// <summary>
        /// 个体化指数
        /// </summary>
        protected bool R_EI(IEnumerable<ICephPoint> points, out double value) {
            // This builds on five other measurements. Each one repeats its own point lookups, and
            // any failure makes this measurement unavailable.
            value = double.MinValue;

            double r_ODI, r_APDI, _1_1, shangChunTuDu, xiaChunTuDu;

            if (!R_ODI(points, out r_ODI)
                || !R_APDI(points, out r_APDI)
                || !R_1_1(points, out _1_1)
                || !R_ShangChunTuDu(points, out shangChunTuDu)
                || !R_XiaChunTuDu(points, out xiaChunTuDu)) {
                return false;
            }

            // Worked example: ODI 70, APDI 80, 1_1 125 and lip values 3 and 2 give 70 + 80 - (130
            // - 125) / 5 - (3 + 2) = 144. The division is floating-point, so a 1_1 of 127
            // subtracts 0.6, not 0.
            value = r_ODI + r_APDI - (130 - _1_1) / 5 - (shangChunTuDu + xiaChunTuDu);
            return true;
        }

        #endregion

        #region length

        /// <summary>
        /// Distance from P_UI to the line through P_N and P_A. It is never negative because
        /// PoinLienDistance takes the absolute value. It stays in image units until
        /// CalcAllRelationship scales Distance relationships.
        /// </summary>
        protected bool R_1_NALength(IEnumerable<ICephPoint> points, out double value) {
            return PoinLienDistance(points, CephMetaConstant.P_UI, CephMetaConstant.P_N, CephMetaConstant.P_A, out value);
        }

        /// <summary>
        /// Same construction as R_1_NALength, but it uses P_LI and the line through P_N and P_B.
        /// </summary>
        protected bool R_1_NBLength(IEnumerable<ICephPoint> points, out double value) {
            return PoinLienDistance(points, CephMetaConstant.P_LI, CephMetaConstant.P_N, CephMetaConstant.P_B, out value);
        }

        /// <summary>
        /// Po 距 NB距离 (Po-NB距离)
        /// </summary>
        protected bool R_Po_NB(IEnumerable<ICephPoint> points, out double value) {
            return PoinLienDistance(points, CephMetaConstant.P_Po, CephMetaConstant.P_N, CephMetaConstant.P_B, out value);
        }

        /// <summary>
        /// 上唇突度
        /// </summary>
        protected bool R_ShangChunTuDu(IEnumerable<ICephPoint> points, out double value) {
            // The reference line runs through P_Sn and P_Pg. The absolute value discards which
            // side of that line P_Ls lies on.
            return PoinLienDistance(points, CephMetaConstant.P_Ls, CephMetaConstant.P_Sn, CephMetaConstant.P_Pg, out value);
        }

        /// <summary>
        /// 下唇突度
        /// </summary>
        protected bool R_XiaChunTuDu(IEnumerable<ICephPoint> points, out double value) {
            // Uses the same P_Sn–P_Pg reference line as R_ShangChunTuDu, so the two lip values
            // that R_EI adds are measured against one common line.
            return PoinLienDistance(points, CephMetaConstant.P_Li, CephMetaConstant.P_Sn, CephMetaConstant.P_Pg, out value);
        }

        /// <summary>
        /// 计算某点到两点确定的直线的距离
        /// 返回值是一个绝对值
        /// </summary>
        private bool PoinLienDistance(IEnumerable<ICephPoint> points, string pointId, string linePoint1Id, string linePoint2Id, out double value) {
            // A missing id makes SingleOrDefault return null, which leads to a false return. Two
            // points sharing one id make SingleOrDefault throw InvalidOperationException instead
            // of returning false.
            value = double.MinValue;

            ICephPoint point = points.SingleOrDefault(r => r.PointMeta.Id == pointId);
            ICephPoint linePoint1 = points.SingleOrDefault(r => r.PointMeta.Id == linePoint1Id);
            ICephPoint linePoint2 = points.SingleOrDefault(r => r.PointMeta.Id == linePoint2Id);

            if (point == null || linePoint1 == null || linePoint2 == null) return false;

            value = PointToLineDistance(point.Location.ToPointF(), linePoint1.Location.ToPointF(), linePoint2.Location.ToPointF());
            // PointToLineDistance is signed by which side of the line the point lies on. Math.Abs
            // removes that sign, so points mirrored across the line give equal results.
            value = Math.Abs(value);

            return true;
        }

        #endregion

        #region angle

        /// <summary>
        /// The angle at N between the rays to S and to A comes from the dot product, so it is
        /// unsigned, from 0 to 180. For example, S at (-1,0), N at (0,0) and A at (0,1) give 90.
        /// </summary>
        protected bool R_SNA(IEnumerable<ICephPoint> points, out double value) {

            value = double.MinValue;

            ICephPoint S = points.SingleOrDefault(r => r.PointMeta.Id == CephMetaConstant.P_S);
            ICephPoint N = points.SingleOrDefault(r => r.PointMeta.Id == CephMetaConstant.P_N);
            ICephPoint A = points.SingleOrDefault(r => r.PointMeta.Id == CephMetaConstant.P_A);

            if (S == null || N == null || A == null) return false;

            value = AngleFromThreePointByDotProduct(
                                S.Location.ToPointF(),
                                N.Location.ToPointF(),
                                A.Location.ToPointF());

            return true;
        }

        protected bool R_SNB(IEnumerable<ICephPoint> points, out double value) {
            value = double.MinValue;

            ICephPoint S = points.SingleOrDefault(r => r.PointMeta.Id == CephMetaConstant.P_S);
            ICephPoint N = points.SingleOrDefault(r => r.PointMeta.Id == CephMetaConstant.P_N);
            ICephPoint B = points.SingleOrDefault(r => r.PointMeta.Id == CephMetaConstant.P_B);

            if (S == null || N == null || B == null) return false;

            value = AngleFromThreePointByDotProduct(
                                S.Location.ToPointF(),
                                N.Location.ToPointF(),
                                B.Location.ToPointF());

            return true;
        }

        protected bool R_ANB(IEnumerable<ICephPoint> points, out double value) {
            value = double.MinValue;

            ICephPoint A = points.SingleOrDefault(r => r.PointMeta.Id == CephMetaConstant.P_A);
            ICephPoint N = points.SingleOrDefault(r => r.PointMeta.Id == CephMetaConstant.P_N);
            ICephPoint B = points.SingleOrDefault(r => r.PointMeta.Id == CephMetaConstant.P_B);

            // A, N and B are checked here. R_SNA and R_SNB then look up S and N again, so S is
            // also required for a result.
            if (A == null || N == null || B == null) return false;

            double sna, snb;
            if (!R_SNA(points, out sna) || !R_SNB(points, out snb)) return false;

            value = AngleFromThreePointByDotProduct(
                                A.Location.ToPointF(),
                                N.Location.ToPointF(),
                                B.Location.ToPointF());

            // The dot-product angle ANB has no sign, so the sign comes from comparing the two
            // angles at N. SNA 82 with SNB 79 gives +|ANB|, and SNA 78 with SNB 80 gives -|ANB|.
            // Equal angles take the negative branch.
            value = sna > snb ? Math.Abs(value) : -Math.Abs(value);

            return true;
        }
        
        protected bool R_NP_FH(IEnumerable<ICephPoint> points, out double value) {
            // Lines N–Po and P–Or meet at a vertex, and the angle is measured there between the
            // rays toward P and toward Po. Choosing these endpoints decides which of the two
            // supplementary angles is reported.
            return TwoLineAngleByDotProduct(points, CephMetaConstant.P_N, CephMetaConstant.P_Po, CephMetaConstant.P_P, CephMetaConstant.P_Or, CephMetaConstant.P_P, CephMetaConstant.P_Po, out value);
        }

        protected bool R_NA_PA(IEnumerable<ICephPoint> points, out double value) {
            // Both lines share A, so the helper's lookup dictionary holds only three points.
            // Because the helper uses the cross product, the result is signed and lies between -90
            // and 90.
            return TwoLineAngleByCrossProduct(points, CephMetaConstant.P_Po, CephMetaConstant.P_A, CephMetaConstant.P_N, CephMetaConstant.P_A, CephMetaConstant.P_Po, CephMetaConstant.P_N, out value);
        }

        /// <summary>
        /// Each two-line measurement below names four line points and then two of them as the ends
        /// of the angle. The angle ends must be among the four line ids, or the helper's dictionary
        /// throws KeyNotFoundException.
        /// </summary>
        protected bool R_1_NAAngle(IEnumerable<ICephPoint> points, out double value) {
            return TwoLineAngleByDotProduct(points, CephMetaConstant.P_UI, CephMetaConstant.P_UIA, CephMetaConstant.P_N, CephMetaConstant.P_A, CephMetaConstant.P_UIA, CephMetaConstant.P_N, out value);
        }

        protected bool R_1_NBAngle(IEnumerable<ICephPoint> points, out double value) {
            return TwoLineAngleByDotProduct(points, CephMetaConstant.P_LI, CephMetaConstant.P_LIA, CephMetaConstant.P_N, CephMetaConstant.P_B, CephMetaConstant.P_LIA, CephMetaConstant.P_B, out value);
        }

        protected bool R_1_1(IEnumerable<ICephPoint> points, out double value) {
            return TwoLineAngleByDotProduct(points, CephMetaConstant.P_UI, CephMetaConstant.P_UIA, CephMetaConstant.P_LI, CephMetaConstant.P_LIA, CephMetaConstant.P_UIA, CephMetaConstant.P_LIA, out value);
        }

        protected bool R_1_SN(IEnumerable<ICephPoint> points, out double value) {
            // The vertex is where UI–UIA meets S–N. The rays run to S and to UI, and UI is also
            // one of the points that defines the first line.
            return TwoLineAngleByDotProduct(points, CephMetaConstant.P_UI, CephMetaConstant.P_UIA, CephMetaConstant.P_S, CephMetaConstant.P_N, CephMetaConstant.P_S, CephMetaConstant.P_UI, out value);
        }

        protected bool R_MP_SN(IEnumerable<ICephPoint> points, out double value) {
            return TwoLineAngleByDotProduct(points, CephMetaConstant.P_T2, CephMetaConstant.P_Me, CephMetaConstant.P_S, CephMetaConstant.P_N, CephMetaConstant.P_N, CephMetaConstant.P_Me, out value);
        }     

        protected bool R_MP_FH(IEnumerable<ICephPoint> points, out double value) {
            return TwoLineAngleByDotProduct(points, CephMetaConstant.P_T2, CephMetaConstant.P_Me, CephMetaConstant.P_P, CephMetaConstant.P_Or, CephMetaConstant.P_Or, CephMetaConstant.P_Me, out value);
        }

        protected bool R_1_MP(IEnumerable<ICephPoint> points, out double value) {
            // When the helper fails, value keeps the helper's double.MinValue sentinel.
            if(TwoLineAngleByDotProduct(points, CephMetaConstant.P_LI, CephMetaConstant.P_LIA, CephMetaConstant.P_T2, CephMetaConstant.P_Me, CephMetaConstant.P_LIA, CephMetaConstant.P_Me, out value)) {
                return true;
            }
            return false;
        }
        
        protected bool R_Yaxis(IEnumerable<ICephPoint> points, out double value) {
            return TwoLineAngleByDotProduct(points, CephMetaConstant.P_S, CephMetaConstant.P_Gn, CephMetaConstant.P_P, CephMetaConstant.P_Or, CephMetaConstant.P_Or, CephMetaConstant.P_Gn, out value);
        }
               
        protected bool R_XiaHeJiao(IEnumerable<ICephPoint> points, out double value) {
            // The vertex is where Ar–Go meets T2–Me. Taking the rays to Ar and Me measures the
            // angle that opens between those two endpoints.
            return TwoLineAngleByDotProduct(points, CephMetaConstant.P_Ar, CephMetaConstant.P_Go, CephMetaConstant.P_T2, CephMetaConstant.P_Me, CephMetaConstant.P_Ar, CephMetaConstant.P_Me, out value);
        }

        protected bool R_AB_NP(IEnumerable<ICephPoint> points, out double value) {
            // This is a cross-product angle, so it is signed and limited to -90..90. R_APDI adds
            // it directly.
            return TwoLineAngleByCrossProduct(points, CephMetaConstant.P_A, CephMetaConstant.P_B, CephMetaConstant.P_N, CephMetaConstant.P_Po, CephMetaConstant.P_B, CephMetaConstant.P_N, out value);
        }

        protected bool R_AB_MP(IEnumerable<ICephPoint> points, out double value) {
            if(TwoLineAngleByDotProduct(points, CephMetaConstant.P_A, CephMetaConstant.P_B, CephMetaConstant.P_T2, CephMetaConstant.P_Me, CephMetaConstant.P_B, CephMetaConstant.P_Me, out value)) {
                // The helper measures the angle between the rays to B and Me. Subtracting it from
                // 180 reports the supplement, so a measured 110 becomes 70.
                value = 180 - value;
                return true;
            }
            return false;
        }

        protected bool R_PP_FH(IEnumerable<ICephPoint> points, out double value) {
            // This is signed by the turning direction from the ray toward P to the ray toward PNS
            // at the vertex. Both R_ODI and R_APDI add it.
            return TwoLineAngleByCrossProduct(points, CephMetaConstant.P_ANS, CephMetaConstant.P_PNS, CephMetaConstant.P_P, CephMetaConstant.P_Or, CephMetaConstant.P_P, CephMetaConstant.P_PNS, out value);
        }

        #endregion
        
        private bool LineIntersection(Vector line1, Vector line2, out System.Drawing.PointF intersectionPoint) {
            intersectionPoint = new System.Drawing.PointF(float.MinValue, float.MinValue);

            // Forwards the vectors' begin and end points. The parallel-line result and the
            // placeholder point come from the overload below.
            return LineIntersection(line1.BeginPoint, line1.EndPoint, line2.BeginPoint, line2.EndPoint, out intersectionPoint);
        }

        /// <summary>
        /// Each line is rewritten as A·x + B·y = C using its two points, and the 2×2 system is then
        /// solved by Cramer's rule.
        /// </summary>
        private bool LineIntersection(System.Drawing.PointF line1Point1, System.Drawing.PointF line1Point2, System.Drawing.PointF line2Point1, System.Drawing.PointF line2Point2, out System.Drawing.PointF intersectionPoint) {

            intersectionPoint = new System.Drawing.PointF(float.MinValue, float.MinValue);

            double A1, B1, C1, A2, B2, C2;
            A1 = line1Point2.Y - line1Point1.Y;
            B1 = line1Point1.X - line1Point2.X;
            C1 = A1 * line1Point1.X + B1 * line1Point1.Y;

            A2 = line2Point2.Y - line2Point1.Y;
            B2 = line2Point1.X - line2Point2.X;
            C2 = A2 * line2Point1.X + B2 * line2Point1.Y;

            var denominator = A1 * B2 - A2 * B1;
            // A zero determinant means the lines are parallel or identical, or one line's two
            // points coincide. The method then returns false with the (float.MinValue,
            // float.MinValue) placeholder.
            if (denominator == 0) //平行线
            {
                return false;
            }

            // Worked example: the line (0,0)-(2,2) gives A1=2, B1=-2, C1=0. The line (0,2)-(2,0)
            // gives A2=-2, B2=-2, C2=-4. The denominator is -8, so x = -8/-8 = 1 and y = -8/-8 =
            // 1, which is the point (1,1).
            var intersectionX = (B2 * C1 - B1 * C2) / denominator;
            var intersectionY = (A1 * C2 - A2 * C1) / denominator;

            // The double results are narrowed to float to fit PointF.
            intersectionPoint = new System.Drawing.PointF((float)intersectionX, (float)intersectionY);

            return true;
        }

        /// <summary>
        /// Measures the unsigned angle (0..180 degrees) at the point where two lines meet, between
        /// the rays from that vertex to two named points. The caller's choice of angle points
        /// selects between an angle and its supplement.
        /// </summary>
        private bool TwoLineAngleByDotProduct(IEnumerable<ICephPoint> points, string line1Point1Id, string line1Point2Id, string line2Point1Id, string line2Point2Id, string anglePoint1Id, string anglePoint2Id, out double value) {
            value = double.MinValue;

            // Points are keyed by id so the angle points can be fetched again later. Repeated ids
            // collapse to a single entry, and an angle-point id that is not a line id throws
            // KeyNotFoundException.
            Dictionary<string, ICephPoint> requiredResources = new Dictionary<string, ICephPoint>();
            requiredResources[line1Point1Id] = points.SingleOrDefault(r => r.PointMeta.Id == line1Point1Id);
            requiredResources[line1Point2Id] = points.SingleOrDefault(r => r.PointMeta.Id == line1Point2Id);
            requiredResources[line2Point1Id] = points.SingleOrDefault(r => r.PointMeta.Id == line2Point1Id);
            requiredResources[line2Point2Id] = points.SingleOrDefault(r => r.PointMeta.Id == line2Point2Id);

            // Any id that is not found makes the whole measurement unavailable instead of raising
            // an error.
            foreach (var p in requiredResources) {
                if (p.Value == null) return false;
            }

            System.Drawing.PointF vertex;
            if (!LineIntersection(requiredResources[line1Point1Id].Location.ToPointF(), requiredResources[line1Point2Id].Location.ToPointF(),
                                  requiredResources[line2Point1Id].Location.ToPointF(), requiredResources[line2Point2Id].Location.ToPointF(),
                                    out vertex)) {
                return false;
            }

            // If an angle point lies exactly on the vertex, one ray has zero length. The division
            // then yields NaN and still returns true.
            value = AngleFromThreePointByDotProduct(requiredResources[anglePoint1Id].Location.ToPointF(),
                                                    vertex,
                                                    requiredResources[anglePoint2Id].Location.ToPointF());
            return true;
        }

        /// <summary>
        /// Same flow as TwoLineAngleByDotProduct, but it uses the arcsine of the cross product. The
        /// result is signed and lies between -90 and 90, so an obtuse angle folds to its
        /// supplement: a true 120 reports as ±60.
        /// </summary>
        private bool TwoLineAngleByCrossProduct(IEnumerable<ICephPoint> points, string line1Point1Id, string line1Point2Id, string line2Point1Id, string line2Point2Id, string anglePoint1Id, string anglePoint2Id, out double value) {
            value = double.MinValue;

            Dictionary<string, ICephPoint> requiredResources = new Dictionary<string, ICephPoint>();
            requiredResources[line1Point1Id] = points.SingleOrDefault(r => r.PointMeta.Id == line1Point1Id);
            requiredResources[line1Point2Id] = points.SingleOrDefault(r => r.PointMeta.Id == line1Point2Id);
            requiredResources[line2Point1Id] = points.SingleOrDefault(r => r.PointMeta.Id == line2Point1Id);
            requiredResources[line2Point2Id] = points.SingleOrDefault(r => r.PointMeta.Id == line2Point2Id);

            foreach (var p in requiredResources) {
                if (p.Value == null) return false;
            }

            System.Drawing.PointF vertex;
            if (!LineIntersection(requiredResources[line1Point1Id].Location.ToPointF(), requiredResources[line1Point2Id].Location.ToPointF(),
                                  requiredResources[line2Point1Id].Location.ToPointF(), requiredResources[line2Point2Id].Location.ToPointF(),
                                    out vertex)) {
                return false;
            }

            value = AngleFromThreePointByCrossProduct(requiredResources[anglePoint1Id].Location.ToPointF(),
                                                    vertex,
                                                    requiredResources[anglePoint2Id].Location.ToPointF());
            return true;
        }

        public RelationshipCalculator() {
            // Add throws ArgumentException if two relationship constants share a value, so every
            // registered id must be distinct.
            calculators = new Dictionary<string, Calculator>();
            calculators.Add(CephMetaConstant.R_SNA, new Calculator(R_SNA));
            calculators.Add(CephMetaConstant.R_SNB, new Calculator(R_SNB));
            calculators.Add(CephMetaConstant.R_ANB, new Calculator(R_ANB));
            calculators.Add(CephMetaConstant.R_NP_FH, new Calculator(R_NP_FH));
            calculators.Add(CephMetaConstant.R_NA_PA, new Calculator(R_NA_PA));

            calculators.Add(CephMetaConstant.R_1_NALength, new Calculator(R_1_NALength));
            calculators.Add(CephMetaConstant.R_1_NAAngle, new Calculator(R_1_NAAngle));
            calculators.Add(CephMetaConstant.R_1_NBLength, new Calculator(R_1_NBLength));
            calculators.Add(CephMetaConstant.R_1_NBAngle, new Calculator(R_1_NBAngle));

            calculators.Add(CephMetaConstant.R_1_1, new Calculator(R_1_1));
            calculators.Add(CephMetaConstant.R_1_SN, new Calculator(R_1_SN));
            calculators.Add(CephMetaConstant.R_MP_SN, new Calculator(R_MP_SN));

            calculators.Add(CephMetaConstant.R_MP_FH, new Calculator(R_MP_FH));
            calculators.Add(CephMetaConstant.R_1_MP, new Calculator(R_1_MP));
            calculators.Add(CephMetaConstant.R_Yaxis, new Calculator(R_Yaxis));

            calculators.Add(CephMetaConstant.R_Po_NB, new Calculator(R_Po_NB));
            calculators.Add(CephMetaConstant.R_XiaHeJiao, new Calculator(R_XiaHeJiao));            
            calculators.Add(CephMetaConstant.R_AB_NP, new Calculator(R_AB_NP));
            calculators.Add(CephMetaConstant.R_AB_MP, new Calculator(R_AB_MP));
            calculators.Add(CephMetaConstant.R_PP_FH, new Calculator(R_PP_FH));
            calculators.Add(CephMetaConstant.R_ShangChunTuDu, new Calculator(R_ShangChunTuDu));
            calculators.Add(CephMetaConstant.R_XiaChunTuDu, new Calculator(R_XiaChunTuDu));

            calculators.Add(CephMetaConstant.R_ODI, new Calculator(R_ODI));
            calculators.Add(CephMetaConstant.R_APDI, new Calculator(R_APDI));
            calculators.Add(CephMetaConstant.R_EI, new Calculator(R_EI));
        }

        /// <summary>
        /// Returns one entry for each relationship in the project's prototype, holding either a
        /// quantity or null.
        /// </summary>
        public Dictionary<string, IQuantity> CalcAllRelationship(ICephProject project) {
            Dictionary<string, IQuantity> rtn = new Dictionary<string, IQuantity>();

            // A null project gives an empty dictionary, not a set of null entries for each
            // relationship.
            if (project == null) return rtn;
            Dictionary<string, double> values = new Dictionary<string, double>();
            // Every registered calculator runs, including ones the prototype does not list. A
            // calculator that fails simply leaves no entry in values.
            foreach (var calculator in calculators) {
                double value;
                if (calculator.Value(project.Points, out value)) {
                    values.Add(calculator.Key, value);
                }
            }

            // Output keys come from the prototype, so computed ids that the prototype lacks are
            // dropped. A prototype that lists the same id twice makes rtn.Add throw.
            foreach (var r in project.Prototype.Relationships) {
                if (values.Keys.Contains(r.Id)) {
                    // Math.Round defaults to round-half-to-even, so a raw 2.25 becomes 2.2.
                    double v = Math.Round(values[r.Id], 1);

                    IQuantity qv;
                    // Distance relationships are treated as lengths and divided by the image scale. All
                    // other operations are reported as angles in degrees without conversion.
                    if (r.Operation == CephArithmetic.Distance) {
                        if (project.Mapper != null) {
                            // Each reported quantity is created under a fresh id derived from a
                            // new Guid.
                            var uv = QuantityFactory.NewQuantityWithUnitPoint(Guid.NewGuid().To32DigitsString());
                            uv.Value.X = v;
                            qv = uv.DivideBy(project.Mapper.Scale);
                            // A distance is rounded twice: once in image units above, and again
                            // here after scaling.
                            qv.Value.X = Math.Round(qv.Value.X, 1);
                        } else {
                            // Without a mapper, a distance cannot be scaled and is reported as
                            // null, the same as a measurement that failed.
                            qv = null;
                        }
                    } else {
                        qv = QuantityFactory.NewQuantityWithUnitAngle(Guid.NewGuid().To32DigitsString());
                        qv.Value.X = v;
                    }

                    rtn.Add(r.Id, qv);
                } else {
                    // A relationship that the prototype lists but that no calculator produced is
                    // reported as null.
                    rtn.Add(r.Id, null);
                }
            }

            return rtn;
        }


        private double AngleOfTwoVectorByDotProduct(Vector v1, Vector v2) {
            // The angle comes from the arccosine of the normalized dot product, converted to
            // degrees, so it lies between 0 and 180. For example, (1,0) and (0,1) have dot product
            // 0, which gives 90.
            return Math.Acos(v1.DotProduct(v2) / (v1.Norm * v2.Norm)) * 180 / Math.PI;
        }

        private double AngleOfTwoVectorByCrossProduct(Vector v1, Vector v2) {
            // The arcsine keeps the sign of the cross product, so the result lies between -90 and
            // 90 and shows which way v1 turns toward v2.
            return Math.Asin(v1.CrossProduct(v2) / (v1.Norm * v2.Norm)) * 180 / Math.PI;
        }

        private double PointToLineDistance(System.Drawing.PointF pointC, System.Drawing.PointF linePointA, System.Drawing.PointF linePointB) {
            // Coincident line points would make the norm zero, so 0 is returned instead of
            // dividing by zero.
            if (linePointA == linePointB) {
                return 0;
            }
            Vector vectorA = new Vector(linePointA, linePointB);
            Vector vectorC = new Vector(linePointA, pointC);

            // The cross product of AB and AC is the area of the parallelogram they span. Dividing
            // it by the base length |AB| gives the perpendicular height of C above the line, with
            // a sign that shows the side.
            return vectorA.CrossProduct(vectorC) / vectorA.Norm;
        }

        /// <summary>
        /// Both vectors start at pointO, which is the vertex of the angle.
        /// </summary>
        private double AngleFromThreePointByDotProduct(System.Drawing.PointF pointA, System.Drawing.PointF pointO, System.Drawing.PointF pointB) {
            var OA = new Vector(pointO, pointA);
            var OB = new Vector(pointO, pointB);

            return AngleOfTwoVectorByDotProduct(OA, OB);
        }

        private double AngleFromThreePointByCrossProduct(System.Drawing.PointF pointA, System.Drawing.PointF pointO, System.Drawing.PointF pointB) {
            // As in the dot-product version, pointO is the vertex, and the order of OA and OB
            // fixes the sign.
            var OA = new Vector(pointO, pointA);
            var OB = new Vector(pointO, pointB);

            return AngleOfTwoVectorByCrossProduct(OA, OB);
        }
    }
}
