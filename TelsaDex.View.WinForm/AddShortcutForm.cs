/*
 * Asks whether to put a launcher on the desktop: Yes and No close it with DialogResult.Yes or
 * DialogResult.No, Enter picks Yes and Esc picks No, and the check box tells the caller whether to
 * ask again.
 */
using System.Drawing;
using System.Windows.Forms;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// Offers a launcher on the desktop.
    /// </summary>
    public class AddShortcutForm : ViewForm, IAddShortcutView
    {
        private readonly CheckBox notAgain = new CheckBox { Text = "下次不再提示", Location = new Point(20, 55), AutoSize = true };

        public AddShortcutForm()
        {
            Text = "创建快捷方式";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(340, 130);
            AddLabel("是否在桌面创建快捷方式？", 20, 20);
            Controls.Add(notAgain);
            var yes = new Button { Text = "是", DialogResult = DialogResult.Yes, Location = new Point(160, 90) };
            var no = new Button { Text = "否", DialogResult = DialogResult.No, Location = new Point(250, 90) };
            Controls.Add(yes);
            Controls.Add(no);
            AcceptButton = yes;
            CancelButton = no;
        }

        public bool ShowInNext
        {
            // True while the box is unticked, so by default the question comes back next time.
            get { return !notAgain.Checked; }
        }
    }
}
