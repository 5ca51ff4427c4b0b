/*
 * A window that can also confine the mouse cursor and later release it.
 */
namespace TelsaDex.ViewModel
{
    public interface ICanvas : IWindow
    {
        void ClipCursor();
        void ReleaseClipCursor();
    }
}
