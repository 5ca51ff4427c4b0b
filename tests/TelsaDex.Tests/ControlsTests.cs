using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CyreTro;
using TelsaDex.View.WinForm;
using TelsaDex.View.WinForm.Controls;
using Xunit;

namespace TelsaDex.Tests
{
    /// <summary>
    /// The dialogs' own buttons and the feedback list, as they paint and lay out.
    /// </summary>
    public class ControlsTests
    {
        /// <summary>
        /// Paints the right half of a 100 by 30 control again, as when a window uncovers it.
        /// </summary>
        private static Color PaintRightHalfAndRead(Control control, Point pixel)
        {
            using (var image = new Bitmap(100, 30))
            {
                using (var g = Graphics.FromImage(image))
                {
                    typeof(Control).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(control, new object[] { new PaintEventArgs(g, new Rectangle(50, 0, 50, 30)) });
                }
                return image.GetPixel(pixel.X, pixel.Y);
            }
        }

        /// <summary>
        /// A part painted again keeps the white border at the control's edge, not at the part's;
        /// a checked choice shows its highlight at its first paint.
        /// </summary>
        [Fact]
        public void APartlyRepaintedButtonKeepsItsBorderAndACheckedChoiceItsHighlight()
        {
            Ui.Run(() =>
            {
                var button = new DisableColorCustButton { Size = new Size(100, 30) };
                var choice = new DisableColorCustRadioButton { Size = new Size(100, 30), Checked = true };

                Assert.Equal(Color.FromArgb(205, 234, 252).ToArgb(), PaintRightHalfAndRead(button, new Point(50, 15)).ToArgb());
                Assert.Equal(Color.White.ToArgb(), PaintRightHalfAndRead(button, new Point(99, 15)).ToArgb());
                Assert.Equal(Color.FromArgb(139, 188, 220).ToArgb(), PaintRightHalfAndRead(choice, new Point(50, 15)).ToArgb());
            });
        }

        /// <summary>
        /// A single question taller than the list outgrows it with its last entry: the list
        /// scrolls.
        /// </summary>
        [Fact]
        public void FeedbackTallerThanTheListWithItsLastEntryScrolls()
        {
            Ui.Run(() =>
            {
                var list = new FeedbackPanel { Size = new Size(300, 100) };
                list.SetData(new List<Feedback>
                {
                    new Feedback { FeedbackTime = DateTime.Now, FeedbackContent = string.Join("\n", Enumerable.Repeat("标尺能否设为 5 mm？", 10)) }
                });
                Assert.Single(list.Controls.OfType<VScrollBar>());
            });
        }
    }
}
