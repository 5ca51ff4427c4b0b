/*
 * Shows past feedback with its replies and collects a new question with a contact. The form itself
 * keeps no state. Submit only raises SubmitFeedback, after which the presenter reads
 * FeedbackContent and Contact, may push a new list into AllFeedback, and calls ClearQuestion.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CyreTro;
using TelsaDex.View.WinForm.Controls;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// The earlier questions with their replies, and a new question with a contact to submit.
    /// </summary>
    public class FeedbackForm : ViewForm, IFeedbackView
    {
        private readonly FeedbackPanel history = new FeedbackPanel { Location = new Point(12, 12), Size = new Size(536, 300), BorderStyle = BorderStyle.FixedSingle };
        private readonly TextBox question = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Location = new Point(12, 340), Size = new Size(536, 80) };
        private readonly TextBox contact = new TextBox { Location = new Point(100, 430), Width = 220 };

        public FeedbackForm()
        {
            Text = "意见反馈";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(560, 475);
            AddLabel("您的问题或建议", 12, 317);
            AddLabel("联系方式", 12, 430);
            Controls.Add(history);
            Controls.Add(question);
            Controls.Add(contact);
            var submit = new Button { Text = "提交", Location = new Point(380, 437) };
            // Raises the event only; the text is read afterwards through the properties.
            submit.Click += (s, e) => SubmitFeedback?.Invoke(this, EventArgs.Empty);
            var close = new Button { Text = "关闭", DialogResult = DialogResult.Cancel, Location = new Point(473, 437) };
            Controls.Add(submit);
            Controls.Add(close);
            // Esc presses the close button, whose DialogResult ends the dialog.
            CancelButton = close;
        }

        public event EventHandler SubmitFeedback;

        public string FeedbackContent { get { return question.Text; } }

        public string Contact { get { return contact.Text; } }

        /// <summary>
        /// The list is handed straight to the panel; the form keeps no copy.
        /// </summary>
        public List<Feedback> AllFeedback { set { history.SetData(value); } }

        public void ClearQuestion()
        {
            // Only the question is cleared; the contact stays for the next submission.
            question.Clear();
        }
    }
}
