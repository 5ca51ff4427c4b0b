/*
 * Shows one notice text in a resizable dialog with a single OK button.
 */
using System.Drawing;
using System.Windows.Forms;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// The server's important notice.
    /// </summary>
    public class ImportantNotifyForm : ViewForm, IImportantNotifyView
    {
        /// <summary>
        /// Anchored on all sides, so it grows with the form while OK stays at the bottom right.
        /// </summary>
        private readonly TextBox notice = new TextBox
        {
            Multiline = true,
            ReadOnly = true,
            ScrollBars = ScrollBars.Vertical,
            Location = new Point(12, 12),
            Size = new Size(396, 150),
            Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom
        };

        public ImportantNotifyForm()
        {
            Text = "重要通知";
            ClientSize = new Size(420, 210);
            Controls.Add(notice);
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(333, 172), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            Controls.Add(ok);
            // Enter closes the dialog with OK, because the multiline box does not accept Return.
            AcceptButton = ok;
        }

        /// <summary>
        /// The getter returns whatever text is shown.
        /// </summary>
        public string ImportantNotify { get { return notice.Text; } set { notice.Text = value; } }
    }
}
