/*
 * Read-only contact details, an unread count and a feedback submission command.
 */
namespace TelsaDex.Model
{
    public interface IContactUsContext
    {
        string TelNumber { get; }

        string Url { get; }

        string Address { get; }

        int UnreadInfo { get; }

        void SubmitFeedback();
    }
}
