/*
 * Represents the displacement between two PointF values and gives its length, dot product and
 * cross product, which WarpAffineTransform uses to get the sine and cosine of an angle.
 */
using System;
using System.Drawing;

namespace TelsaDex.BLL.RelationshipAlgorithm
{
    internal class Vector
    {
        public Vector(PointF beginPoint, PointF endPoint)
        {
            BeginPoint = beginPoint;
            EndPoint = endPoint;
        }

        public PointF BeginPoint { get; protected set; }

        public PointF EndPoint { get; protected set; }

        public double X
        {
            get
            {
                // Components are end minus begin; the subtraction is done in float and the result
                // widened to double.
                return EndPoint.X - BeginPoint.X;
            }
        }

        public double Y
        {
            get
            {
                return EndPoint.Y - BeginPoint.Y;
            }
        }

        public double Norm
        {
            get
            {
                return Math.Sqrt(X * X + Y * Y);
            }
        }

        public double DotProduct(Vector v)
        {
            return DotProduct(this, v);
        }
        public double CrossProduct(Vector v)
        {
            return CrossProduct(this, v);
        }
        public static double DotProduct(Vector v1, Vector v2)
        {
            return v1.X * v2.X + v1.Y * v2.Y;
        }
        /// <summary>
        /// Returns the z component of the 3D cross product, so (1,0)×(0,1) = 1; swapping the
        /// operands flips the sign, which gives SinAngle its direction.
        /// </summary>
        public static double CrossProduct(Vector v1, Vector v2)
        {
            return v1.X * v2.Y - v1.Y * v2.X;
        }


    }
}
