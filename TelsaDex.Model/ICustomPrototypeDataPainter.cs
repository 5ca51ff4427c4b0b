/*
 * Renders landmark points onto a base image and returns an Image.
 */
using System.Collections.Generic;
using System.Drawing;

namespace TelsaDex.Model
{
    public interface ICustomPrototypeDataPainter
    {
        Image PaintSampleData(Image baseImage, IEnumerable<ICephPoint> cephPoints);
    }
}
