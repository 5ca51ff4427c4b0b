/*
 * Supplies small planar helpers built on Vector: distance, midpoint, the translation between two
 * points, a scale ratio, and the sine and cosine of the angle at a vertex.
 */
using System;
using System.Drawing;

namespace TelsaDex.BLL.RelationshipAlgorithm
{
    public static class WarpAffineTransform
    {
        /// <summary>
        /// Returns source length over destination length; a zero-length destination gives infinity,
        /// or NaN when both lengths are zero.
        /// </summary>
        public static double ScaleRate(PointF srcBgn, PointF srcEnd, PointF dstBgn, PointF dstEnd)
        {
            double srcDistance = TwoPointDistance(srcBgn, srcEnd);
            double dstDistance = TwoPointDistance(dstBgn, dstEnd);
            return srcDistance / dstDistance;
        }

        public static PointF CentrlPointByTwoPoint(PointF p1, PointF p2)
        {
            return new PointF((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
        }


        /// <summary>
        /// Returns p1 − p2, the shift that moves p2 onto p1.
        /// </summary>
        public static Tuple<float, float> Offset(PointF p1, PointF p2)
        {
            float xOffset = p1.X - p2.X;
            float yOffset = p1.Y - p2.Y;
            return new Tuple<float, float>(xOffset, yOffset);
        }

        /// <summary>
        /// Sine of the signed angle at pO turning from pO→p1 to pO→p2; if pO equals either point,
        /// both product and norm are zero and the result is NaN.
        /// </summary>
        public static double SinAngle(PointF p1, PointF pO, PointF p2)
        {
            Vector v1 = new Vector(pO, p1);
            Vector v2 = new Vector(pO, p2);
            double crossProduct = v1.CrossProduct(v2);
            return crossProduct / (v1.Norm * v2.Norm);
        }

        /// <summary>
        /// Cosine of the same angle; together with SinAngle it fixes the angle over its full range.
        /// </summary>
        public static double CosAngle(PointF p1, PointF pO, PointF p2)
        {
            Vector v1 = new Vector(pO, p1);
            Vector v2 = new Vector(pO, p2);
            double dotProduct = v1.DotProduct(v2);
            return dotProduct / (v1.Norm * v2.Norm);
        }

        public static double TwoPointDistance(PointF p1, PointF p2)
        {
            var xs = Math.Abs(p1.X - p2.X);
            var ys = Math.Abs(p1.Y - p2.Y);
            return Math.Sqrt(xs * xs + ys * ys);
        }

    }
}
