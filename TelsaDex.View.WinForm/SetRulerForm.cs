/*
 * Dialog that asks for the ruler's length in millimetres. Each edit goes to CheckNumber through
 * CheckTyping, which undoes refused text; on OK the whole value goes to CheckRuler, and only if it
 * passes is OK raised and the dialog closed.
 */
using System;
using System.Windows.Forms;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// The ruler's length in millimetres; the two ends are then dragged on the image.
    /// </summary>
    public class SetRulerForm : ViewForm, ISetRulerView
    {
        private readonly TextBox length = new TextBox { Location = new System.Drawing.Point(110, 20), Width = 60 };

        public SetRulerForm()
        {
            Text = "标尺设定";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(300, 110);
            AddLabel("标尺长度", 20, 20);
            AddLabel("mm", 175, 20);
            Controls.Add(length);
            // The handler is passed as a lambda and read at each edit, so subscribers added after
            // construction are still asked.
            CheckTyping(length, () => CheckNumber);
            AddDialogButtons(accept: () => Check(CheckRuler, length.Text) && Accepted(OK));
        }

        public string RulerValue { get { return length.Text; } set { length.Text = value; } }

        public int RulerValueMaxLength { set { length.MaxLength = value; } }

        public event EventHandler<CheckEventArgs<string>> CheckNumber;
        public event EventHandler<CheckEventArgs<string>> CheckRuler;
        public event EventHandler OK;
    }
}
