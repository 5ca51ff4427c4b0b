/*
 * Defines a view that holds one notice text, both readable and writable.
 */
namespace TelsaDex.ViewInterface
{
    public interface IImportantNotifyView : IView
    {
        string ImportantNotify { get; set; }
    }
}
