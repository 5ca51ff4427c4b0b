/*
 * Keeps one display state per project and turns the project's source image into the canvas bitmap
 * CurImage. Contrast and brightness are applied, the visible part is cropped and scaled to the fit
 * scale times the user zoom, optionally mirrored, then overlaid by CephDataPainter. A pan offset
 * in source pixels is clamped so the image never leaves a gap on an edge it overhangs, and
 * edge-hover scrolling moves that offset. RealToCanvas and CanvasToReal use the same scale, origin
 * and flip as rendering, so they match only the current display attribute values.
 */
using TelsaDex.Model;
using TelsaDex.Util.ImageProcess;
using TelsaDex.ViewModel;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TelsaDex.ViewModelImpl.Controler.Main {
    /// <summary>
    /// 主要是对读取的头影测量图进行处理得到想要的图像。
    /// 放大处理
    /// 缩小处理
    /// </summary>
    class CephImageFactory : IDisposable {
        /// <summary>
        /// Shared cache holding at most one factory per project instance, matched by reference in
        /// GetFactoryInstance; Clear disposes and empties it.
        /// </summary>
        private static List<CephImageFactory> factories = new List<CephImageFactory>();
        protected CephImageFactory(ICephImageDisplayAttribute displayAttribute, ICephProject cephProject) {
            if (displayAttribute == null) {
                throw new ArgumentNullException(nameof(displayAttribute));
            }
            if (cephProject == null) {
                throw new ArgumentNullException(nameof(cephProject));
            }
            this.displayAttribute = displayAttribute;
            this.cephProject = cephProject;
        }
        /// <summary>
        /// Replaced on every redraw, and the previous bitmap is disposed then. A reference taken
        /// before RedrawImage, Restore or a successful scroll must not be used afterwards.
        /// </summary>
        public Image CurImage { get; protected set; }
        /// <summary>
        /// Returns true only when the pan offset moved, in which case CurImage has already been
        /// regenerated.
        /// </summary>
        public bool ScrollImage(Point location, bool paintCephPoint) {
            return OnScrollImage(location, paintCephPoint);
        }
        /// <summary>
        /// Recentres the image by clearing the pan, then regenerates with the point flag from the
        /// display attribute.
        /// </summary>
        public void Restore() {
            offset = new PointF(0, 0);
            OnResetCurImg(displayAttribute.IsDisplayCephPoint);
        }
        public void RedrawImage() {
            OnResetCurImg(displayAttribute.IsDisplayCephPoint);
        }
        /// <summary>
        /// Mirrors X first when flipped, multiplies by the combined scale, rounds any fractional
        /// part up, then adds the image origin on the canvas. With scale 0.25 and origin (0,0),
        /// real (10,10) becomes 2.5, and then canvas (3,3).
        /// </summary>
        public Point RealToCanvas(Point realValue) {
            double scale = BaseScale * displayAttribute.CurScale;
            if (displayAttribute.IsHorizontalFlip) {
                realValue.X = cephProject.Image.Image.Width - 1 - realValue.X;
            }
            double doubleX;double doubleY;
            doubleX = realValue.X * scale;
            doubleY = realValue.Y * scale;
            if (doubleX - (int)doubleX > 0) {
                doubleX = doubleX + 1;
            }
            if (doubleY - (int)doubleY > 0) {
                doubleY = doubleY + 1;
            }
            Point point = new Point((int)doubleX, (int)doubleY);
            return new Point(point.X + CurImageOriginOffset.X, point.Y + CurImageOriginOffset.Y);
        }
        /// <summary>
        /// Inverse of RealToCanvas but truncating, so round trips can shift: canvas (3,3) at scale
        /// 0.25 gives real (12,12), not (10,10). The flip is undone after unscaling.
        /// </summary>
        public Point CanvasToReal(Point canvasValue) {
            Point oriLocation = new Point(0, 0);
            double scale = BaseScale * displayAttribute.CurScale;
            Point newPoint = new Point(canvasValue.X - CurImageOriginOffset.X, canvasValue.Y - CurImageOriginOffset.Y);
            oriLocation = new Point((int)(newPoint.X / scale), (int)(newPoint.Y / scale));
            if (displayAttribute.IsHorizontalFlip) {
                oriLocation.X = cephProject.Image.Image.Width - 1 - oriLocation.X;
            }
            return oriLocation;
        }
        /// <summary>
        /// Disposes every cached factory and empties the list, so the next GetFactoryInstance
        /// builds a fresh one.
        /// </summary>
        public static void Clear() {
            //显示编辑图清空
            foreach (var tmpFactory in factories) {
                tmpFactory?.Dispose(true);
            }
            factories.Clear();
        }

        /// <summary>
        /// Returns the existing factory for this project, which keeps the display attribute it was
        /// created with. Otherwise it creates, registers and renders a new one.
        /// </summary>
        public static CephImageFactory GetFactoryInstance(ICephImageDisplayAttribute displayAttribute, ICephProject cephProject) {
            CephImageFactory factory = factories.Find(r => r.cephProject == cephProject);
            if (factory == null) {
                factory = new CephImageFactory(displayAttribute, cephProject);
                factories.Add(factory);
                factory.Initialize();
            }
            return factory;
        }
        void Initialize() {
            this.Restore();
        }
        /// <summary>
        /// Fraction of the canvas width or height forming the edge band where hovering scrolls.
        /// </summary>
        private const double detectionAreaRatio = 0.1;
        /// <summary>
        /// Each scroll step is at most this fraction of the canvas dimension.
        /// </summary>
        private const double offsetRatioPerMouseMove = 0.2;
        private DateTime preScrollTime;
        /// <summary>
        /// Minimum time between scroll steps, shared by all four directions through preScrollTime.
        /// </summary>
        private const int scrollTimeInternal = 120;      //Milliseconds
        private ICephImageDisplayAttribute displayAttribute;
        private ICephProject cephProject;
        /// <summary>
        /// Fit-to-canvas scale that keeps the aspect ratio: a 800x600 canvas with a 2000x1000 image
        /// gives min(0.4, 0.6) = 0.4. CurScale multiplies this to zoom.
        /// </summary>
        private double BaseScale {
            get {
                double xNeedScale = (double)displayAttribute.CanvasSize.Width / cephProject.Image.Image.Width;
                double yNeedScale = (double)displayAttribute.CanvasSize.Height / cephProject.Image.Image.Height;
                return Math.Min(xNeedScale, yNeedScale);
            }
        }
        /// <summary>
        /// Pan in source pixels; positive X moves the image right on the canvas and positive Y
        /// moves it down. CalcCopyPasteArea may clamp it.
        /// </summary>
        private PointF offset;
        /// <summary>
        /// Sides on which part of the scaled image lies beyond the canvas; values combine.
        /// </summary>
        [Flags]
        private enum CrossBorderCategory {
            Noting = 0,
            Left = 1,
            Right = 2,
            Top = 4,
            Bottom = 8
        }
        /// <summary>
        /// Canvas position of the source image's top-left: the centring margin plus the pan scaled
        /// to canvas pixels. Pan X is negated when flipped because the composed bitmap is mirrored.
        /// For canvas width 800, image 1000, scale 0.5 and pan X 40, this gives (800-500)/2 + 20 =
        /// 170.
        /// </summary>
        private Point CurImageOriginOffset {
            get {
                PointF tmpOffset = offset;

                if (displayAttribute.IsHorizontalFlip) {
                    tmpOffset.X = -tmpOffset.X;
                }

                return new Point(
                    (int)((displayAttribute.CanvasSize.Width - cephProject.Image.Image.Width * BaseScale * displayAttribute.CurScale) / 2 + tmpOffset.X * BaseScale * displayAttribute.CurScale),
                    (int)((displayAttribute.CanvasSize.Height - cephProject.Image.Image.Height * BaseScale * displayAttribute.CurScale) / 2 + tmpOffset.Y * BaseScale * displayAttribute.CurScale)
                    );
            }
        }
        /// <summary>
        /// Returns the source rectangle within the scaled image (Item1) and the destination
        /// rectangle on the canvas (Item2). It also writes back to offset: the pan is zeroed on an
        /// axis where the scaled image fits, and reduced when it would open a gap on one side while
        /// the other side still overhangs.
        /// </summary>
        private Tuple<Rectangle, Rectangle> CalcCopyPasteArea() {
            double scale = displayAttribute.CurScale * BaseScale;
            Rectangle canvasRectangle = new Rectangle(0, 0, displayAttribute.CanvasSize.Width, displayAttribute.CanvasSize.Height);
            //缩放后的原图绘制区域
            int tmpWidth = (int)(cephProject.Image.Image.Width * scale);
            int tmpHeight = (int)(cephProject.Image.Image.Height * scale);
            Rectangle tmpRectangle = new Rectangle((displayAttribute.CanvasSize.Width - tmpWidth) / 2, (displayAttribute.CanvasSize.Height - tmpHeight) / 2, tmpWidth, tmpHeight);

            #region 约束可以偏移的数据
            // An image that fits on an axis stays centred and cannot be panned on it.
            if (tmpRectangle.Width <= displayAttribute.CanvasSize.Width) {
                offset.X = 0;
            }
            if (tmpRectangle.Height <= displayAttribute.CanvasSize.Height) {
                offset.Y = 0;
            }
            #endregion

            System.Drawing.Point moveOffset = new Point((int)(this.offset.X * scale), (int)(this.offset.Y * scale));
            tmpRectangle.Offset(moveOffset);


            //同步修改x和y的偏移量
            if (tmpRectangle.Left > 0) {
                if (tmpRectangle.Right > displayAttribute.CanvasSize.Width && this.offset.X > 0) {
                    this.offset.X -= (float)(tmpRectangle.Left / scale);
                    tmpRectangle.Offset(-tmpRectangle.Left, 0);
                }
            }
            // Mirror case: a gap on the right, with the left overhanging and a negative pan,
            // shifts the rectangle right and raises the pan by the gap.
            if (tmpRectangle.Right < displayAttribute.CanvasSize.Width && tmpRectangle.Left < 0 && this.offset.X < 0) {
                this.offset.X += (float)((displayAttribute.CanvasSize.Width - tmpRectangle.Right) / scale);
                tmpRectangle.Offset(displayAttribute.CanvasSize.Width - tmpRectangle.Right, 0);
            }
            if (tmpRectangle.Top > 0) {
                if (tmpRectangle.Bottom > displayAttribute.CanvasSize.Height && this.offset.Y > 0) {
                    this.offset.Y -= (float)(tmpRectangle.Top / scale);
                    tmpRectangle.Offset(0, -tmpRectangle.Top);
                }
            }
            if (tmpRectangle.Bottom < displayAttribute.CanvasSize.Height && tmpRectangle.Top < 0 && this.offset.Y < 0) {
                this.offset.Y += (float)((displayAttribute.CanvasSize.Height - tmpRectangle.Bottom) / scale);
                tmpRectangle.Offset(0, displayAttribute.CanvasSize.Height - tmpRectangle.Bottom);
            }

            Rectangle copyTarget = tmpRectangle;
            copyTarget.Intersect(canvasRectangle);
            // The source origin is how far the scaled image extends past the canvas's left or top
            // edge; the copy size is the visible intersection.
            int copyOriginX = tmpRectangle.Left >= 0 ? 0 : -tmpRectangle.Left;
            int copyOriginY = tmpRectangle.Top >= 0 ? 0 : -tmpRectangle.Top;
            return new Tuple<Rectangle, Rectangle>(new Rectangle(copyOriginX, copyOriginY, copyTarget.Width, copyTarget.Height), copyTarget);
        }

        /// <summary>
        /// Parameters of the last cacheImage build. When none has changed, the cached bitmap is
        /// reused and only the overlays are redrawn.
        /// </summary>
        private PointF preOffset = new Point(0, 0);
        private Size preCanvasSize = Size.Empty;
        private double preScale = 1.0;
        private int preContrast;
        private int preBrightness;
        private bool preIsHorizontalFlip;
        /// <summary>
        /// 重新生成图片
        /// </summary>
        private void OnResetCurImg(bool paintCephPoint) {
            // A zero-sized canvas has nothing to show and would make BaseScale zero, which later
            // divides.
            if (displayAttribute.CanvasSize.Width == 0 || displayAttribute.CanvasSize.Height == 0) {
                return;
            }
            // On the first call preCanvasSize is still Size.Empty and there is no pan to carry over.
            if (preCanvasSize != displayAttribute.CanvasSize && !preCanvasSize.IsEmpty) {
                var widthRate = (double)displayAttribute.CanvasSize.Width / preCanvasSize.Width;
                var heightRate = (double)displayAttribute.CanvasSize.Height / preCanvasSize.Height;
                // The pan is rescaled in proportion to the canvas change on each axis: going from
                // width 800 to 1000, a pan X of 40 becomes 50.
                offset.X = (float)(offset.X * widthRate);
                offset.Y = (float)(offset.Y * heightRate);
            }
            // Kept so the previous cache can be disposed once a new one replaces it.
            var oldCurImage = cacheImage;
            // The offset compared here is the value before clamping; preOffset then stores the
            // clamped value left by CalcCopyPasteArea.
            if (preBrightness != displayAttribute.CurBrightness ||
                preContrast != displayAttribute.CurConstrast ||
                preScale != displayAttribute.CurScale ||
                preCanvasSize != displayAttribute.CanvasSize ||
                preOffset != offset ||
                preIsHorizontalFlip != displayAttribute.IsHorizontalFlip) {
                Tuple<Rectangle, Rectangle> area = CalcCopyPasteArea();
                preBrightness = displayAttribute.CurBrightness;
                preContrast = displayAttribute.CurConstrast;
                preScale = displayAttribute.CurScale;
                preCanvasSize = displayAttribute.CanvasSize;
                preOffset = offset;
                preIsHorizontalFlip = displayAttribute.IsHorizontalFlip;
                // Contrast, then brightness, are applied to the whole source image on each
                // rebuild, before cropping.
                using (Image contrastImage = cephProject.Image.Image.AdjustContrast(displayAttribute.CurConstrast)) {
                    using (Image brightImage = contrastImage.AdjustBrightness(displayAttribute.CurBrightness)) {
                        var scale = BaseScale * displayAttribute.CurScale;
                        // Converts the visible source rectangle from scaled to original pixel
                        // units and crops that region. The crop is then scaled back by the same
                        // factor and placed at the canvas destination of a canvas-sized bitmap.
                        Rectangle resizedCopyTo = new Rectangle((int)(area.Item1.Left / scale), (int)(area.Item1.Top / scale),
                            (int)(area.Item1.Width / scale), (int)(area.Item1.Height / scale));
                        using (Image cropImage = new Bitmap(resizedCopyTo.Width, resizedCopyTo.Height)) {
                            brightImage.CopyRegionTo(resizedCopyTo, cropImage, new Rectangle(0, 0, resizedCopyTo.Width, resizedCopyTo.Height));
                            //按照既定倍数缩放
                            cacheImage = new Bitmap(displayAttribute.CanvasSize.Width, displayAttribute.CanvasSize.Height);
                            using (var scaledCropImage = cropImage.Scale(scale)) {
                                scaledCropImage.CopyRegionTo(new Rectangle(0, 0, scaledCropImage.Width, scaledCropImage.Height), cacheImage, area.Item2);
                                // Mirroring is done on the composed canvas bitmap, so it reflects
                                // about the canvas's vertical centre line.
                                if (displayAttribute.IsHorizontalFlip) {
                                    var tmp = cacheImage;
                                    cacheImage = cacheImage.HorizontalFlip();
                                    tmp.Dispose();
                                }
                            }
                        }
                    }
                }
            }
            if (oldCurImage != null && oldCurImage != cacheImage) {
                oldCurImage.Dispose();
            }
            // CurImage is a copy of the cache, so overlays drawn on it leave cacheImage untouched
            // for reuse.
            oldCurImage = CurImage;
            CurImage = new Bitmap(cacheImage);

            // Selection falls back from the ceph point to the profile point, then to an empty
            // string.
            string curSelectedPointId = displayAttribute.CurSelectedPoint == null ? displayAttribute.CurSelectedProfilePoint == null ? string.Empty : displayAttribute.CurSelectedProfilePoint.Id : displayAttribute.CurSelectedPoint.Id;
            // fact is -1 when IsProfileFlip says the outline should be mirrored, and 1 otherwise.
            var direction = IsProfileFlip(displayAttribute.IsHorizontalFlip) ? -1 : 1;
            // isOnlyShowOutline keeps its default of false, so the painter draws on CurImage and
            // returns that same object.
            var paintedImage = CephDataPainter.PaintToImage(
                cephProject,
                CurImage,
                RealToCanvas,
                paintCephPoint: paintCephPoint,
                selectedPointId: curSelectedPointId,
                paintRuler: true,
                paintOutline: displayAttribute.IsDisplayOutline,
                paintOutlinePoint: displayAttribute.IsDisplayOutlinePoint,
                fact: direction);

            //isDisplayCephPoint 这个参数隐含着编辑和显示
            this.CurImage = paintedImage;
            // Releases the bitmap that was CurImage before this call.
            oldCurImage?.Dispose();
        }

        /// <summary>
        /// Compares the ruler's begin X with the first point in enumeration order; the ruler counts
        /// as on the right unless its X is smaller. The result is true when the flip flag equals
        /// that side, for example unflipped with the ruler on the left. With no mapper or no points
        /// it is false.
        /// </summary>
        private bool IsProfileFlip(bool isFlip) {
            if (cephProject.Mapper == null) {
                return false;
            }
            ICephPoint firstPoint = null;
            foreach (var cephPoint in cephProject.Points) {
                firstPoint = cephPoint;
                break;
            }
            if (firstPoint == null) {
                return false;
            }

            //默认解左 的方向
            var rulerOnRight = true;
            if (cephProject.Mapper.BeginPoint.X < firstPoint.Location.X.Value.X) {
                rulerOnRight = false;
            }
            if (isFlip) {
                if (rulerOnRight) {
                    return true;
                } else {
                    return false;
                }
            } else {
                if (rulerOnRight) {
                    return false;
                } else {
                    return true;
                }
            }
        }

        /// <summary>
        /// Pans toward the edge band under the mouse when the image extends beyond that side; with
        /// horizontal flip the left and right bands swap. Each step covers the hidden distance or
        /// 20% of the canvas, whichever is smaller, converted to source pixels. Because
        /// preScrollTime is shared and reset after each step, a corner position normally moves
        /// along only one axis per call, horizontal first.
        /// </summary>
        private bool OnScrollImage(Point mouseLocation, bool paintCephPoint) {
            bool scroll = false;

            double curScale = BaseScale * displayAttribute.CurScale;
            Size curImageSize = new Size((int)(cephProject.Image.Image.Width * curScale), (int)(cephProject.Image.Image.Height * curScale));

            #region 计算滚动偏移值
            int xScrollDistance = (int)(offsetRatioPerMouseMove * displayAttribute.CanvasSize.Width);
            int yScrollDistance = (int)(offsetRatioPerMouseMove * displayAttribute.CanvasSize.Height);
            #endregion


            int topOffset, bottomOffset, leftOffset, rightOffset;
            topOffset = bottomOffset = leftOffset = rightOffset = 0;
            // Calling this also clamps offset through CalcCopyPasteArea.
            var crossBorderCategory = this.GetCrossBorderCategory(ref leftOffset, ref topOffset, ref rightOffset, ref bottomOffset);


            #region 检测鼠标的位置是否处于滚动检测区域
            bool left = mouseLocation.X < displayAttribute.CanvasSize.Width * detectionAreaRatio;
            bool right = mouseLocation.X > displayAttribute.CanvasSize.Width * (1 - detectionAreaRatio);
            bool top = mouseLocation.Y < displayAttribute.CanvasSize.Height * detectionAreaRatio;
            bool bottom = mouseLocation.Y > displayAttribute.CanvasSize.Height * (1 - detectionAreaRatio);
            #endregion


            if ((left && crossBorderCategory.HasFlag(CrossBorderCategory.Left) && !displayAttribute.IsHorizontalFlip) || (right && crossBorderCategory.HasFlag(CrossBorderCategory.Left) && displayAttribute.IsHorizontalFlip)) {
                if ((DateTime.Now - preScrollTime).TotalMilliseconds > scrollTimeInternal) {
                    // With 30 canvas pixels hidden on the left, a 160 pixel step limit and scale
                    // 0.5, the step is 60 source pixels. A result between 0 and 1 is raised to 1,
                    // so a small hidden sliver still moves the pan.
                    var dis = xScrollDistance >= leftOffset ? leftOffset / curScale : xScrollDistance / curScale;
                    float step = (float)((0 < dis && dis < 1) ? 1 : dis);
                    offset.X += step;
                    scroll = true;
                    preScrollTime = DateTime.Now;
                }
            }
            if ((right && crossBorderCategory.HasFlag(CrossBorderCategory.Right) && !displayAttribute.IsHorizontalFlip) || (left && crossBorderCategory.HasFlag(CrossBorderCategory.Right) && displayAttribute.IsHorizontalFlip)) {
                if ((DateTime.Now - preScrollTime).TotalMilliseconds > scrollTimeInternal) {
                    var dis = xScrollDistance >= rightOffset ? rightOffset / curScale : xScrollDistance / curScale;
                    float step = (float)((0 < dis && dis < 1) ? 1 : dis);
                    offset.X -= step;
                    scroll = true;
                    preScrollTime = DateTime.Now;
                }
            }
            if (top && crossBorderCategory.HasFlag(CrossBorderCategory.Top)) {
                if ((DateTime.Now - preScrollTime).TotalMilliseconds > scrollTimeInternal) {
                    var dis = yScrollDistance >= topOffset ? topOffset / curScale : yScrollDistance / curScale;
                    float step = (float)((0 < dis && dis < 1) ? 1 : dis);
                    offset.Y += step;
                    scroll = true;
                    preScrollTime = DateTime.Now;
                }
            }
            if (bottom && crossBorderCategory.HasFlag(CrossBorderCategory.Bottom)) {
                if ((DateTime.Now - preScrollTime).TotalMilliseconds > scrollTimeInternal) {
                    var dis = yScrollDistance >= bottomOffset ? bottomOffset / curScale : yScrollDistance / curScale;
                    float step = (float)((0 < dis && dis < 1) ? 1 : dis);
                    offset.Y -= step;
                    scroll = true;
                    preScrollTime = DateTime.Now;
                }
            }

            // Only a real pan triggers regeneration.
            if (scroll) {
                OnResetCurImg(paintCephPoint);
            }

            return scroll;
        }

        /// <summary>
        /// Measures, in canvas pixels, how much of the scaled image lies beyond each canvas edge,
        /// sets the matching flag and writes the amount to that side's ref argument. Sides with
        /// nothing hidden leave their argument unchanged, so callers initialise them. The right and
        /// bottom amounts are the scaled image size minus the source rectangle's far edge.
        /// </summary>
        private CrossBorderCategory GetCrossBorderCategory(ref int leftOffset, ref int topOffset, ref int rightOffset, ref int bottomOffset) {
            double curScale = BaseScale * displayAttribute.CurScale;
            var category = CrossBorderCategory.Noting;
            var copyArea = CalcCopyPasteArea();


            int leftSum = copyArea.Item1.Left;
            leftSum = leftSum > 0 ? leftSum : 0;
            int topSum = copyArea.Item1.Top;
            topSum = topSum > 0 ? topSum : 0;
            int rightSum = (int)(curScale * cephProject.Image.Image.Width) - copyArea.Item1.Right;
            rightSum = rightSum > 0 ? rightSum : 0;
            int bottomSum = (int)(curScale * cephProject.Image.Image.Height) - copyArea.Item1.Bottom;
            bottomSum = bottomSum > 0 ? bottomSum : 0;

            if (leftSum > 0) {
                category |= CrossBorderCategory.Left;
                leftOffset = leftSum;
            }
            if (topSum > 0) {
                category |= CrossBorderCategory.Top;
                topOffset = topSum;
            }
            if (rightSum > 0) {
                category |= CrossBorderCategory.Right;
                rightOffset = rightSum;
            }
            if (bottomSum > 0) {
                category |= CrossBorderCategory.Bottom;
                bottomOffset = bottomSum;
            }
            return category;
        }

        private Image cacheImage;
        #region IDisposable Support
        private bool disposedValue = false; // 要检测冗余调用


        /// <summary>
        /// Releases only cacheImage; the flag makes repeated calls do nothing, and the disposing
        /// argument is not consulted.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!disposedValue) {
                cacheImage?.Dispose();
                disposedValue = true;
            }
        }

        public void Dispose() {
            Dispose(true);
        }

        #endregion
    }
}
