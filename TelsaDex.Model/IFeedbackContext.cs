/*
 * Feedback view: lists all feedback, submits new entries and raises Refresh with no data.
 */
using System;
using System.Collections.Generic;
using CyreTro;

namespace TelsaDex.Model
{
    public interface IFeedbackContext
    {
        event EventHandler Refresh;

        List<Feedback> AllFeedback { get; }

        void SubmitFeedback(string feedbackContent, string contact);
    }
}
