using System.Drawing;
using System.Windows.Forms;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// Base of the main window's panes: the IView members of a part of that window.
    /// </summary>
    public class PaneControl : UserControl, IView
    {
        public Rectangle ScreenRectangle
        {
            get { return RectangleToScreen(ClientRectangle); }
        }

        CephDialogResult IView.ShowDialog()
        {
            return (CephDialogResult)FindForm().ShowDialog();
        }

        CephDialogResult IView.ShowDialog(IView owner)
        {
            return (CephDialogResult)FindForm().ShowDialog(owner as IWin32Window);
        }

        void IView.Show(IView owner)
        {
            Show();
        }

        public void Close()
        {
            FindForm()?.Close();
        }
    }
}
