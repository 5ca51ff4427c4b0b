using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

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
            // Under Mono a new Bitmap(image) copy ignores RotateFlip; a clone is flipped.
            var result = (Image)image.Clone();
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

        /// <summary>
        /// Applies matrix to each pixel, clamping each channel to 0..255 (Mono's libgdiplus
        /// wraps a channel that falls below 0, so the matrix isn't left to DrawImage).
        /// </summary>
        private static Image Draw(Image image, ColorMatrix matrix)
        {
            var result = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height),
                    0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
            }
            BitmapData data = result.LockBits(new Rectangle(0, 0, result.Width, result.Height),
                ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            var bytes = new byte[data.Stride * data.Height];
            Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            var m = new float[5, 4];
            for (int row = 0; row < 5; row++)
            {
                for (int column = 0; column < 4; column++)
                {
                    m[row, column] = matrix[row, column];
                }
            }
            // in memory a pixel is B, G, R, A; the matrix's rows and columns are R, G, B, A
            for (int i = 0; i < bytes.Length; i += 4)
            {
                float r = bytes[i + 2] / 255f, g = bytes[i + 1] / 255f, b = bytes[i] / 255f, a = bytes[i + 3] / 255f;
                bytes[i + 2] = Clamp(r * m[0, 0] + g * m[1, 0] + b * m[2, 0] + a * m[3, 0] + m[4, 0]);
                bytes[i + 1] = Clamp(r * m[0, 1] + g * m[1, 1] + b * m[2, 1] + a * m[3, 1] + m[4, 1]);
                bytes[i] = Clamp(r * m[0, 2] + g * m[1, 2] + b * m[2, 2] + a * m[3, 2] + m[4, 2]);
                bytes[i + 3] = Clamp(r * m[0, 3] + g * m[1, 3] + b * m[2, 3] + a * m[3, 3] + m[4, 3]);
            }
            Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
            result.UnlockBits(data);
            return result;
        }

        private static byte Clamp(float value)
        {
            int level = (int)(value * 255 + 0.5f);
            return (byte)(level < 0 ? 0 : level > 255 ? 255 : level);
        }
    }
}
