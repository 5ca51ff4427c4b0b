using System.Drawing;
using System.Windows.Forms;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// A splash over the main window while the program asks the server.
    /// </summary>
    public class ConnectNetworkForm : ViewForm, IConnectNetworkView
    {
        public ConnectNetworkForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(320, 80);
            BackColor = Color.FromArgb(205, 234, 252);
            Controls.Add(new Label { Text = "正在连接服务器，请稍候……", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }

        public void ShowSplashForm(Rectangle ownerScreenArea)
        {
            Location = new Point(ownerScreenArea.X + (ownerScreenArea.Width - Width) / 2,
                ownerScreenArea.Y + (ownerScreenArea.Height - Height) / 2);
            Show();
            // The server is asked on this thread right after, so the splash is painted now.
            Refresh();
        }

        public void CloseSplashForm()
        {
            Close();
        }
    }
}
