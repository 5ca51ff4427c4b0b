/*
 * Defines a view with two tip strings, each readable and writable.
 */
namespace TelsaDex.ViewInterface
{
    public interface IOverdueNotifyView : IView
    {
        string Tip1 { get; set; }

        string Tip2 { get; set; }
    }
}
