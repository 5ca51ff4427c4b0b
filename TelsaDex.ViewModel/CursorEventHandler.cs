/*
 * The handler signature for cursor-change requests that carry a CursorEventArgs.
 */
namespace TelsaDex.ViewModel
{
    public delegate void CursorEventHandler(object sender, CursorEventArgs e);
}
