using System;
using System.Drawing;
using System.Windows.Forms;
using TelsaDex.Model;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// Base of every window: the IView members on top of a form. CephDialogResult has the values of
    /// DialogResult.
    /// </summary>
    public class ViewForm : Form, IView
    {
        public ViewForm()
        {
            StartPosition = FormStartPosition.CenterParent;
            AutoScaleMode = AutoScaleMode.None;
        }

        public Rectangle ScreenRectangle
        {
            get { return Bounds; }
        }

        CephDialogResult IView.ShowDialog()
        {
            return (CephDialogResult)ShowDialog();
        }

        CephDialogResult IView.ShowDialog(IView owner)
        {
            return (CephDialogResult)ShowDialog(owner as IWin32Window);
        }

        void IView.Show(IView owner)
        {
            Show(owner as IWin32Window);
        }

        /// <summary>
        /// The message enums have the values of the message box's.
        /// </summary>
        public MessageResult ShowMessage(string msg, string caption, MessageButtons btn, MessageIcon icon, MessageDefaultButton def)
        {
            return (MessageResult)MessageBox.Show(this, msg, caption, (MessageBoxButtons)btn, (MessageBoxIcon)icon, (MessageBoxDefaultButton)def);
        }

        /// <summary>
        /// A dialog with an OK and a Cancel button at its bottom right. OK closes it once accept,
        /// where there is one, takes the values; the OK button sets the dialog's result itself,
        /// because Mono closes a modal form as soon as its result is set.
        /// </summary>
        protected Button AddDialogButtons(string okText = "确定", Func<bool> accept = null)
        {
            var ok = new Button { Text = okText, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            ok.Click += (s, e) =>
            {
                if (accept == null || accept())
                {
                    DialogResult = DialogResult.OK;
                }
            };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            cancel.Location = new Point(ClientSize.Width - cancel.Width - 12, ClientSize.Height - cancel.Height - 12);
            ok.Location = new Point(cancel.Left - ok.Width - 8, cancel.Top);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            return ok;
        }

        /// <summary>
        /// Asks the presenter about each change of the box's text: a refused text is undone, an
        /// accepted one takes the form the presenter gives it.
        /// </summary>
        protected void CheckTyping(TextBox box, Func<EventHandler<CheckEventArgs<string>>> check)
        {
            string accepted = box.Text;
            box.TextChanged += (s, e) =>
            {
                if (box.Text == accepted)
                {
                    return;
                }
                var args = new CheckEventArgs<string> { Obj = box.Text };
                check()?.Invoke(this, args);
                accepted = args.IsError ? accepted : args.Obj;
                if (box.Text != accepted)
                {
                    box.Text = accepted;
                    box.SelectionStart = box.TextLength;
                }
            };
        }

        /// <summary>
        /// Asks the presenter about a value; a refused one shows the presenter's message.
        /// </summary>
        protected bool Check<T>(EventHandler<CheckEventArgs<T>> check, T value)
        {
            var args = new CheckEventArgs<T> { Obj = value };
            check?.Invoke(this, args);
            if (args.IsError && !string.IsNullOrEmpty(args.ErrorMsg))
            {
                MessageBox.Show(this, args.ErrorMsg, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return !args.IsError;
        }

        /// <summary>
        /// Raises the dialog's OK event: the presenter takes the values.
        /// </summary>
        protected bool Accepted(EventHandler ok)
        {
            ok?.Invoke(this, EventArgs.Empty);
            return true;
        }

        protected Label AddLabel(string text, int x, int y)
        {
            var label = new Label { Text = text, Location = new Point(x, y + 3), AutoSize = true };
            Controls.Add(label);
            return label;
        }
    }
}
