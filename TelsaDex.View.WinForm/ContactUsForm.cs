/*
 * A fixed dialog showing the vendor details that the caller writes through the set-only
 * properties, with a feedback button that raises SubmitFeedback. UnreadInfo only rewrites that
 * button's caption. Closing returns DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// The vendor's contact details and the way to the feedback, with the count of its unread
    /// replies.
    /// </summary>
    public class ContactUsForm : ViewForm, IContactUsView
    {
        private readonly Label company = new Label { Location = new Point(20, 15), Size = new Size(380, 20) };
        private readonly Label tel = new Label { Location = new Point(80, 43), Size = new Size(320, 20) };
        private readonly Label web = new Label { Location = new Point(80, 71), Size = new Size(320, 20) };
        private readonly Label address = new Label { Location = new Point(80, 99), Size = new Size(320, 20) };
        private readonly Button feedback = new Button { Location = new Point(20, 135), Size = new Size(200, 26) };

        public ContactUsForm()
        {
            Text = "联系我们";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(420, 210);
            // A bold copy of the form's font sets the company name apart from the other lines.
            company.Font = new Font(Font, FontStyle.Bold);
            AddLabel("电话", 20, 40);
            AddLabel("网址", 20, 68);
            AddLabel("地址", 20, 96);
            Controls.Add(company);
            Controls.Add(tel);
            Controls.Add(web);
            Controls.Add(address);
            Controls.Add(feedback);
            // Gives the feedback button its plain caption before any count is set.
            UnreadInfo = 0;
            // The button has no DialogResult, so a click only raises SubmitFeedback and the dialog
            // stays open.
            feedback.Click += (s, e) => SubmitFeedback?.Invoke(this, EventArgs.Empty);
            var close = new Button { Text = "关闭", DialogResult = DialogResult.Cancel, Location = new Point(333, 172) };
            Controls.Add(close);
            CancelButton = close;
        }

        public string CompanyName { set { company.Text = value; } }

        public string Tel { set { tel.Text = value; } }

        public string Web { set { web.Text = value; } }

        public string Address { set { address.Text = value; } }

        public int UnreadInfo
        {
            // A positive count goes into the caption, e.g. 3 gives 意见反馈（3 条未读回复）; zero or a
            // negative number gives the plain caption.
            set { feedback.Text = value > 0 ? string.Format("意见反馈（{0} 条未读回复）", value) : "意见反馈"; }
        }

        public event EventHandler SubmitFeedback;
    }
}
