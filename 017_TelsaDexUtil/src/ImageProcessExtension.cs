using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace TelsaDex.Util.ImageProcess
{
    /// <summary>
    /// Image adjustments; each returns a new image and leaves the source as it is.
    /// </summary>
    public static class ImageProcessExtension
    {
        public static Image ToGrayscale(this Image image)
        {
            return Draw(image, new ColorMatrix(new[]
            {
                new[] { 0.299f, 0.299f, 0.299f, 0, 0 },
                new[] { 0.587f, 0.587f, 0.587f, 0, 0 },
                new[] { 0.114f, 0.114f, 0.114f, 0, 0 },
                new[] { 0f, 0, 0, 1, 0 },
                new[] { 0f, 0, 0, 0, 1 }
            }));
        }

        /// <summary>
        /// contrast from -100 to 100; 0 leaves the image as it is.
        /// </summary>
        public static Image AdjustContrast(this Image image, int contrast)
        {
            float factor = (float)Math.Pow((100.0 + contrast) / 100.0, 2);
            float shift = 0.5f * (1 - factor);
            return Draw(image, Linear(factor, shift, 1));
        }

        /// <summary>
        /// brightness from -255 to 255 is added to each colour channel.
        /// </summary>
        public static Image AdjustBrightness(this Image image, int brightness)
        {
            return Draw(image, Linear(1, brightness / 255f, 1));
        }

        /// <summary>
        /// opacity from 0 (transparent) to 255 (opaque).
        /// </summary>
        public static Image AdjustOpacity(this Image image, int opacity)
        {
            return Draw(image, Linear(1, 0, opacity / 255f));
        }

        public static Image HorizontalFlip(this Image image)
        {
            var result = new Bitmap(image);
            result.RotateFlip(RotateFlipType.RotateNoneFlipX);
            return result;
        }

        public static Image Scale(this Image image, double scale)
        {
            var result = new Bitmap(Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)));
            using (Graphics g = Graphics.FromImage(result))
            {
                g.DrawImage(image, new Rectangle(0, 0, result.Width, result.Height));
            }
            return result;
        }

        /// <summary>
        /// Draws the srcRect part of image into destRect of destImage.
        /// </summary>
        public static void CopyRegionTo(this Image image, Rectangle srcRect, Image destImage, Rectangle destRect)
        {
            using (Graphics g = Graphics.FromImage(destImage))
            {
                g.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);
            }
        }

        private static ColorMatrix Linear(float factor, float shift, float alpha)
        {
            return new ColorMatrix(new[]
            {
                new[] { factor, 0, 0, 0, 0 },
                new[] { 0, factor, 0, 0, 0 },
                new[] { 0, 0, factor, 0, 0 },
                new[] { 0, 0, 0, alpha, 0 },
                new[] { shift, shift, shift, 0, 1 }
            });
        }

        private static Image Draw(Image image, ColorMatrix matrix)
        {
            var result = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(result))
            using (var attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(matrix);
                g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height),
                    0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
            }
            return result;
        }
    }
}
