/*
 * Resizable preview dialog. The presenter sets the page image and the outline box's checked state,
 * enablement and visibility, and it handles PrintResult from the Print button and
 * ShowOutlineStateChanged on each change of the box. The Close button sets a Cancel result and
 * also answers the Escape key.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// The page's preview, the outline switch and printing.
    /// </summary>
    public class PrintForm : ViewForm, IPrintView
    {
        private readonly PictureBox preview = new PictureBox
        {
            Location = new Point(12, 12),
            Size = new Size(760, 540),
            SizeMode = PictureBoxSizeMode.Zoom,
            BorderStyle = BorderStyle.FixedSingle,
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
        };
        private readonly CheckBox outline = new CheckBox { Text = "显示轮廓", AutoSize = true, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };

        public PrintForm()
        {
            Text = "打印预览";
            ClientSize = new Size(784, 600);
            Controls.Add(preview);
            outline.Location = new Point(12, 566);
            Controls.Add(outline);
            var print = new DisableColorCustButton { Text = "打印", Size = new Size(75, 26), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            var close = new DisableColorCustButton { Text = "关闭", Size = new Size(75, 26), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, DialogResult = DialogResult.Cancel };
            // The buttons are placed from the right edge: Close sits 12 pixels in and Print 8
            // pixels to its left. The bottom-right anchor keeps them there when the form is
            // resized.
            close.Location = new Point(ClientSize.Width - close.Width - 12, 562);
            print.Location = new Point(close.Left - print.Width - 8, 562);
            Controls.Add(print);
            Controls.Add(close);
            CancelButton = close;
            print.Click += (s, e) => PrintResult?.Invoke(this, EventArgs.Empty);
            // CheckedChanged also fires when IsShowOutline is set from code, so that assignment
            // raises the event too.
            outline.CheckedChanged += (s, e) => ShowOutlineStateChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler PrintResult;
        public event EventHandler ShowOutlineStateChanged;

        public Image PreviewImage
        {
            set
            {
                // The old image is disposed before the new one is shown, so the form owns every
                // image it is given; a caller must not use an image after handing in a newer one.
                preview.Image?.Dispose();
                preview.Image = value;
            }
        }

        public bool IsShowOutline { get { return outline.Checked; } set { outline.Checked = value; } }

        public bool ShowOutlineEnable { set { outline.Enabled = value; } }

        public bool ShowOutlineVisible { set { outline.Visible = value; } }
    }
}
