using CyreTro;
using System;
using System.Collections.Generic;

namespace TelsaDex.ViewInterface
{
    /// <summary>
    /// Lists earlier feedback and submits a new entry built from FeedbackContent and Contact.
    /// </summary>
    public interface IFeedbackView : IView
    {
        event System.EventHandler SubmitFeedback;

        string FeedbackContent { get; }

        string Contact { get; }

        List<Feedback> AllFeedback { set; }

        /// <summary>
        /// Called after a successful submit so the same text is not sent twice.
        /// </summary>
        void ClearQuestion();
    }
}
