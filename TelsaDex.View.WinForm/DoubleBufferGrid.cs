/*
 * A DataGridView whose constructor turns on double buffering and user painting, so the grid draws
 * through an off-screen buffer.
 */
using System.Windows.Forms;

namespace TelsaDex.View.WinForm
{
    public class DoubleBufferGrid : DataGridView
    {
        public DoubleBufferGrid()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer,
                true);
        }
    }
}
