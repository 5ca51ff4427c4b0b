/*
 * Read-only server notice: id, title, body text, and link text with URI.
 */
namespace TelsaDex.Model
{
    public interface IServerNotify
    {
       string Id { get; } 
       
       string NotifyTitle { get; }
       
       string NotifyText { get; }

       string LinkText { get; }

       string LinkUri { get; }
    }
}
