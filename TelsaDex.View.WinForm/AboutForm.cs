/*
 * A fixed dialog showing three texts the caller supplies through SetInfo: the machine id in a
 * read-only text box, so it can be selected and copied, and the licence state and its usage in
 * labels. The single OK button is both the accept and the cancel button, so Enter and Esc both
 * close the dialog, and it has the focus when the dialog opens.
 */
using System.Drawing;
using System.Windows.Forms;
using TelsaDex.App;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// This machine's id (selectable, to be given to the vendor), the licence state and its usage.
    /// </summary>
    public class AboutForm : ViewForm, IAboutView
    {
        private readonly TextBox machineId = new TextBox { ReadOnly = true, Location = new Point(100, 20), Width = 300 };
        private readonly Label authState = new Label { Location = new Point(100, 55), Size = new Size(300, 20) };
        private readonly Label usageInfo = new Label { Location = new Point(100, 85), Size = new Size(300, 40) };

        public AboutForm()
        {
            Text = "关于 " + TelsaDexApp.ApplicationName;
            // Context shows it without an owner.
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(420, 170);
            AddLabel("机器码", 20, 20);
            AddLabel("授权状态", 20, 52);
            AddLabel("使用情况", 20, 82);
            Controls.Add(machineId);
            Controls.Add(authState);
            Controls.Add(usageInfo);
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(333, 132) };
            Controls.Add(ok);
            AcceptButton = CancelButton = ok;
            ActiveControl = ok;
        }

        /// <summary>
        /// Only copies the three texts into the controls; the parameters share the fields' names,
        /// so the fields are reached through this.
        /// </summary>
        public void SetInfo(string machineId, string authState, string usageInfo)
        {
            this.machineId.Text = machineId;
            this.authState.Text = authState;
            this.usageInfo.Text = usageInfo;
        }
    }
}
