/*
 * Converts a model 2D point to a PointF by reading Value.X from both its X and its Y and casting
 * each to float.
 */
using System.Drawing;

namespace TelsaDex.BLL.RelationshipAlgorithm
{
    internal static class Physical2DPointExtension
    {
        internal static PointF ToPointF(this Model.IPhysical2DPoint point2D)
        {
            return new PointF((float)point2D.X.Value.X,
                (float)point2D.Y.Value.X);
        }
    }
}
