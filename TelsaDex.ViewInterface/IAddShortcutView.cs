/*
 * Defines a view that exposes a single read-only ShowInNext flag to its caller.
 */
namespace TelsaDex.ViewInterface
{
    public interface IAddShortcutView : IView
    {
        bool ShowInNext { get; }
    }
}
