/*
 * Fixed-size notice dialog showing two lines of text that the presenter fills through Tip1 and
 * Tip2. Its OK button has no accept check, so it closes the dialog with an OK result; Cancel
 * closes it with Cancel, and the caller reads which one from the dialog's result.
 */
using System.Drawing;
using System.Windows.Forms;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// Tells that the licence is not valid; OK goes on to the purchase.
    /// </summary>
    public class OverdueNotifyForm : ViewForm, IOverdueNotifyView
    {
        private readonly Label tip1 = new Label { Location = new Point(20, 20), Size = new Size(380, 40) };
        private readonly Label tip2 = new Label { Location = new Point(20, 65), Size = new Size(380, 40) };

        public OverdueNotifyForm()
        {
            Text = "授权提示";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(420, 160);
            Controls.Add(tip1);
            Controls.Add(tip2);
            AddDialogButtons("购买");
        }

        public string Tip1 { get { return tip1.Text; } set { tip1.Text = value; } }

        public string Tip2 { get { return tip2.Text; } set { tip2.Text = value; } }
    }
}
