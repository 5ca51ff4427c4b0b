/*
 * Declares one operation: drawing itself onto a supplied GDI+ Graphics surface.
 */
using System.Drawing;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal interface ICephDataGraphicsPrimitive
    {
        void Draw(Graphics graphic);
    }
}
