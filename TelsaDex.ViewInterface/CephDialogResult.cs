/*
 * Lists the outcomes a dialog can report from ShowDialog; None is the zero value, so an unset
 * result reads as None.
 */
namespace TelsaDex.ViewInterface
{
    public enum CephDialogResult
    {
        None,
        OK,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No
    }
}
