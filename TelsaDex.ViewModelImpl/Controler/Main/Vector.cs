/*
 * A two-dimensional vector defined by begin and end points. Its components, length, dot product
 * and cross product are computed from the coordinate differences on each access.
 */
using System;
using System.Drawing;
using TelsaDex.ViewModel;

namespace TelsaDex.ViewModelImpl.Controler.Main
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

        public double X { get { return EndPoint.X - BeginPoint.X; } }
        public double Y { get { return EndPoint.Y - BeginPoint.Y; } }

        public double Norm
        {
            get { return Math.Sqrt(X * X + Y * Y); }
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

        public static double CrossProduct(Vector v1, Vector v2)
        {
            // Returns the scalar z of the 3D cross product: (1,0)×(0,1) gives 1, and swapping the
            // order flips the sign. Zero means the vectors are parallel.
            return v1.X * v2.Y - v1.Y * v2.X;
        }
    }
}
