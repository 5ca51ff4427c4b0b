/*
 * Aligns an image or a point onto another frame using two matching point pairs. GetAffineMatrix
 * finds the rotation plus translation that carries the first matched point onto the first base
 * point and turns the matched segment's direction onto the base segment's direction. Affine
 * applies that matrix to a whole image through GDI+, and AffinePnts applies it to one point; each
 * rebuilds the matrix on every call. Nothing is scaled, so the second matched point lands on the
 * base line at its own distance from the first base point.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TelsaDex.BLL.RelationshipAlgorithm
{
    public static class ImageAffineTransform
    {
        public static Image Affine(Size imageSize, Image beMatchedImg, List<PointF> basePnts, List<PointF> beMatchedPnts)
        {
            Matrix<float> affineMatrix = GetAffineMatrix(basePnts, beMatchedPnts);
            // GDI+ multiplies row vectors, so the column-vector matrix is passed transposed: m11,
            // m12, m21 and m22 take [0,0], [1,0], [0,1] and [1,1], giving x' = cos·x − sin·y + dx.
            Matrix affine = new Matrix(affineMatrix[0, 0], affineMatrix[1, 0], affineMatrix[0, 1],
                affineMatrix[1, 1], affineMatrix[0, 2], affineMatrix[1, 2]);

            Bitmap resultImg = new Bitmap(imageSize.Width, imageSize.Height);
            using (Graphics g = Graphics.FromImage(resultImg))
            {
                g.Transform = affine;
                // The setter copies the matrix.
                affine.Dispose();
                // The source is drawn at its own size, and anything transformed outside imageSize
                // is clipped; the caller owns the returned bitmap and must dispose it.
                g.DrawImage(beMatchedImg, 0, 0, beMatchedImg.Width, beMatchedImg.Height);
            }

            return resultImg;
        }

        public static PointF AffinePnts(List<PointF> basePnts, List<PointF> beMatchedPnts, PointF inputPnt)
        {
            // Only column 0, holding (x, y, 1), matters, because only column 0 of the product is
            // read.
            Matrix<float> pointMatrix = Matrix<float>.Build.Dense(3, 3);
            pointMatrix[0, 0] = inputPnt.X;
            pointMatrix[1, 0] = inputPnt.Y;
            pointMatrix[2, 0] = 1;
            pointMatrix[0, 1] = 0;
            pointMatrix[1, 1] = 0;
            pointMatrix[2, 1] = 1;
            pointMatrix[0, 2] = 0;
            pointMatrix[1, 2] = 0;
            pointMatrix[2, 2] = 1;

            Matrix<float> affineMatrix = GetAffineMatrix(basePnts, beMatchedPnts);
            Matrix<float> resMatrix = affineMatrix * pointMatrix;
            return new PointF(resMatrix[0, 0], resMatrix[1, 0]);
        }

        /// <summary>
        /// Both lists need at least two points, and the two points of each pair must differ, since
        /// coincident points give zero norms and NaN angles. Example: base (0,0),(0,10) and matched
        /// (10,0),(20,0) give sin 1, cos 0 and offset (0,−10), which maps (10,0) to (0,0) and
        /// (20,0) to (0,10).
        /// </summary>
        private static Matrix<float> GetAffineMatrix(List<PointF> basePnts, List<PointF> beMatchedPnts)
        {
            PointF basePnt1 = basePnts[0];
            PointF basePnt2 = basePnts[1];
            PointF matchedPnt1 = beMatchedPnts[0];
            PointF matchedPnt2 = beMatchedPnts[1];
            PointF srcBgn = new PointF(matchedPnt1.X, matchedPnt1.Y);
            PointF srcEnd = new PointF(matchedPnt2.X, matchedPnt2.Y);
            PointF dstBgn = basePnt1;
            // Keeps the unshifted first matched point; rotating it later sets the final
            // translation.
            PointF dstEnd = srcBgn;
            Tuple<float, float> offset = WarpAffineTransform.Offset(dstBgn, dstEnd);
            srcBgn = new PointF(srcBgn.X + offset.Item1, srcBgn.Y + offset.Item2);
            srcEnd = new PointF(srcEnd.X + offset.Item1, srcEnd.Y + offset.Item2);
            // Negated so that the rotation turns the shifted matched direction onto the base
            // direction, not the reverse.
            float sinAngle = -(float)WarpAffineTransform.SinAngle(basePnt2, dstBgn, srcEnd);
            float cosAngle = (float)WarpAffineTransform.CosAngle(basePnt2, dstBgn, srcEnd);
            PointF resSrcEnd = new PointF(cosAngle * dstEnd.X - sinAngle * dstEnd.Y, sinAngle * dstEnd.X + cosAngle * dstEnd.Y);
            offset = WarpAffineTransform.Offset(dstBgn, resSrcEnd);

            Matrix<float> affineMatrix = Matrix<float>.Build.Dense(3, 3);
            affineMatrix[0, 0] = cosAngle;
            affineMatrix[1, 0] = sinAngle;
            affineMatrix[2, 0] = 1;
            affineMatrix[0, 1] = -sinAngle;
            affineMatrix[1, 1] = cosAngle;
            affineMatrix[2, 1] = 1;
            affineMatrix[0, 2] = offset.Item1;
            affineMatrix[1, 2] = offset.Item2;
            affineMatrix[2, 2] = 1;

            return affineMatrix;
        }
    }
}
