/*
 * Shows a before image, an after image and their fusion side by side, with display toggles,
 * restore and print. Every click is forwarded as an event with no local logic. The presenter
 * pushes images, selection marks and the memo back through setter properties. Mouse wheel input is
 * routed by cursor position to one of three wheel events. ViewShown fires once the form is on
 * screen, so the presenter can load images after layout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// The images of the two projects and their overlay, aligned on S and N. The wheel over the
    /// first two changes their contrast, over the overlay its opacity.
    /// </summary>
    public class ImageFusionForm : ViewForm, IImageFusionView
    {
        /// <summary>
        /// The two small pictures differ only in x, 250 pixels apart; NewPicture supplies the rest.
        /// </summary>
        private readonly PictureBox before = NewPicture(12);
        private readonly PictureBox after = NewPicture(262);
        private readonly PictureBox fusion = new PictureBox { Location = new Point(512, 40), Size = new Size(476, 476), SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };
        private readonly CheckBox points = new CheckBox { Text = "显示标定点", Location = new Point(12, 530), AutoSize = true };
        private readonly CheckBox xRay = new CheckBox { Text = "显示X线片", Location = new Point(130, 530), AutoSize = true };
        private readonly CheckBox lines = new CheckBox { Text = "显示轮廓", Location = new Point(248, 530), AutoSize = true };
        private readonly TextBox memo = new TextBox { Location = new Point(12, 560), Size = new Size(740, 40), Multiline = true, ReadOnly = true };

        public ImageFusionForm()
        {
            Text = "图像融合";
            ClientSize = new Size(1000, 612);
            AddLabel("治疗前", 12, 16);
            AddLabel("治疗后", 262, 16);
            AddLabel("融合", 512, 16);
            Controls.AddRange(new Control[] { before, after, fusion, points, xRay, lines, memo });
            var restore = new DisableColorCustButton { Text = "还原", Location = new Point(780, 566), Size = new Size(96, 28) };
            var print = new DisableColorCustButton { Text = "打印", Location = new Point(892, 566), Size = new Size(96, 28) };
            Controls.Add(restore);
            Controls.Add(print);

            before.Click += (s, e) => SelectBeforeImage?.Invoke(this, EventArgs.Empty);
            after.Click += (s, e) => SelectAfterImage?.Invoke(this, EventArgs.Empty);
            fusion.Click += (s, e) => SelectFusionImage?.Invoke(this, EventArgs.Empty);
            // A CheckBox toggles Checked before Click runs, so the handler reads the new value
            // through ShowPoints.
            points.Click += (s, e) => ShowPointsEvent?.Invoke(this, EventArgs.Empty);
            xRay.Click += (s, e) => ShowXRayEvent?.Invoke(this, EventArgs.Empty);
            lines.Click += (s, e) => ShowLinesEvent?.Invoke(this, EventArgs.Empty);
            restore.Click += (s, e) => ImageRestoreEvent?.Invoke(this, EventArgs.Empty);
            print.Click += (s, e) => PrintResult?.Invoke(this, EventArgs.Empty);
        }

        private static PictureBox NewPicture(int x)
        {
            return new PictureBox { Location = new Point(x, 40), Size = new Size(236, 236), SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };
        }

        /// <summary>
        /// Mono gives the wheel to the control with the focus, which a picture never has, and
        /// from it to the form, with a place that isn't the form's: the form passes it on to the
        /// picture under the cursor.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // base runs first so ordinary MouseWheel subscribers still see the event.
            base.OnMouseWheel(e);
            // MousePosition is in screen coordinates. Converting it to client coordinates makes it
            // comparable with each picture's Bounds, since all three are direct children of the
            // form.
            Point cursor = PointToClient(MousePosition);
            // The pictures are tested in order and the first hit wins. A wheel over no picture
            // raises nothing.
            if (before.Bounds.Contains(cursor))
            {
                // e is passed as plain EventArgs; a handler needs to cast it to MouseEventArgs to
                // read Delta.
                BeforeImageWheelEvent?.Invoke(this, e);
            }
            else if (after.Bounds.Contains(cursor))
            {
                AfterImageWheelEvent?.Invoke(this, e);
            }
            else if (fusion.Bounds.Contains(cursor))
            {
                FusionImageWheelEvent?.Invoke(this, e);
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            ViewShown?.Invoke(this, EventArgs.Empty);
        }

        private static void Mark(PictureBox picture, bool selected)
        {
            // A 3-pixel padding lets the light blue back color show as a frame round the zoomed
            // image; deselecting removes both.
            picture.BackColor = selected ? Color.LightSkyBlue : SystemColors.Control;
            picture.Padding = selected ? new Padding(3) : Padding.Empty;
        }

        public string Memo { set { memo.Text = value; } }
        public Image BeforeImage { set { before.Image = value; } }
        public Image AfterImage { set { after.Image = value; } }
        public Image FusionImage { set { fusion.Image = value; } }
        public bool BeforeImageSelected { set { Mark(before, value); } }
        public bool AfterImageSelected { set { Mark(after, value); } }
        public bool FusionImageSelected { set { Mark(fusion, value); } }
        /// <summary>
        /// Setting Checked from code raises no Click, so the presenter's writes do not echo back as
        /// Show*Event.
        /// </summary>
        public bool ShowPoints { get { return points.Checked; } set { points.Checked = value; } }
        public bool ShowXRay { get { return xRay.Checked; } set { xRay.Checked = value; } }
        public bool ShowLines { get { return lines.Checked; } set { lines.Checked = value; } }

        public event EventHandler PrintResult;
        public event EventHandler SelectBeforeImage;
        public event EventHandler SelectAfterImage;
        public event EventHandler SelectFusionImage;
        public event EventHandler ShowPointsEvent;
        public event EventHandler ShowXRayEvent;
        public event EventHandler ShowLinesEvent;
        public event EventHandler BeforeImageWheelEvent;
        public event EventHandler AfterImageWheelEvent;
        public event EventHandler FusionImageWheelEvent;
        public event EventHandler ImageRestoreEvent;
        public event EventHandler ViewShown;
    }
}
