/*
 * Defines a contact view whose company, phone, web, address and unread count are write-only, with
 * one event to submit feedback.
 */
using System;

namespace TelsaDex.ViewInterface
{
    public interface IContactUsView : IView
    {
        string CompanyName { set; }
        string Tel { set; }
        string Web { set; }
        string Address { set; }
        int UnreadInfo { set; }

        event EventHandler SubmitFeedback;
    }
}
