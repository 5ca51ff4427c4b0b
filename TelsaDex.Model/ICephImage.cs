/*
 * Pairs a string identifier with a System.Drawing.Image object.
 */
using System.Drawing;

namespace TelsaDex.Model
{
    public interface ICephImage
    {
        string Id { get; set; }

        Image Image { get; set; }
    }
}
