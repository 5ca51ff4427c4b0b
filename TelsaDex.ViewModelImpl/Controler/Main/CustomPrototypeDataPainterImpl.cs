/*
 * Draws ceph points and their segments onto a copy of the base image using an identity mapper, so
 * point coordinates are taken as pixels of that image. The base image is left unchanged, and the
 * caller owns the returned bitmap.
 */
using TelsaDex.Model;
using System.Collections.Generic;
using System.Drawing;

namespace TelsaDex.ViewModelImpl.Controler.Main {
    class CustomPrototypeDataPainterImpl : ICustomPrototypeDataPainter {
        public Image PaintSampleData(Image baseImage, IEnumerable<ICephPoint> cephPoints) {
            Image image = new Bitmap(baseImage);
            using (Graphics graphics = Graphics.FromImage(image)) {
                var primitives = CephDataGraphicsPrimitiveTransformer.ToGraphicsPrimitive(cephPoints, r => r);
                foreach (var primitive in primitives) {
                    primitive.Draw(graphics);
                }
            }
            return image;
        }
    }
}
