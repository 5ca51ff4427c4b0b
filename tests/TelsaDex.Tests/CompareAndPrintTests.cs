/*
 * Drives the running WinForms main window through the MainWindow and Ui helpers to test the report
 * print preview, the out-of-norms marks in the results grid, the comparison of two projects of one
 * patient, and the overlay of their images. Each test first builds its data by placing points and
 * saving projects to patients. It then opens a dialog from a menu or button, with a Ui.Answer
 * callback set up in that call to inspect and work the modal form. The values the callback
 * captures are asserted only after the dialog has closed. Printing is checked by taking
 * MainWindow.Printed() before and passing it to WaitForPrinted afterwards.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Practices.Unity;
using TelsaDex.Model;
using TelsaDex.View.WinForm;
using Xunit;

namespace TelsaDex.Tests
{
    /// <summary>
    /// Printing the report, comparing two projects of a patient, overlaying their images and
    /// printing those, behind the licence check.
    /// </summary>
    [Collection("Database")]
    public class CompareAndPrintTests
    {
        /// <summary>
        /// One shared main window is used by every test, so each test starts from whatever state
        /// the previous one left and opens its own new project or search.
        /// </summary>
        private readonly MainWindow window = MainWindow.Get();

        public CompareAndPrintTests()
        {
            // Runs before every test, because xUnit builds a new instance of the class for each
            // Fact.
            window.AcceptLicence();
        }

        private static Bitmap Picture(Form form, int index)
        {
            // The Bitmap(Image) constructor makes a copy, so a later redraw of the PictureBox
            // leaves the captured picture unchanged and two captures can be compared.
            return new Bitmap(MainWindow.FindAll<PictureBox>(form).ElementAt(index).Image);
        }

        private static bool Differ(Bitmap a, Bitmap b)
        {
            // Samples every seventh pixel in each direction, sized by a, so b must be at least as
            // large or GetPixel throws. A 100×100 image gives x and y of 0, 7, …, 98, which is
            // 15×15 = 225 samples. A change that falls wholly between sampled pixels goes unseen.
            for (int y = 0; y < a.Height; y += 7)
            {
                for (int x = 0; x < a.Width; x += 7)
                {
                    if (a.GetPixel(x, y) != b.GetPixel(x, y))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static void Toggle(Form form, string text)
        {
            // Single throws unless exactly one check box on the form has this text.
            var box = MainWindow.FindAll<CheckBox>(form).Single(r => r.Text == text);
            // The MethodInfo is taken from Control, but Invoke dispatches virtually, so
            // CheckBox.OnClick runs. That is what flips Checked and raises the box's events, as a
            // real click would.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { System.EventArgs.Empty });
        }

        /// <summary>
        /// Turns the wheel with the cursor over a picture. Mono gives the wheel to the form (by
        /// way of the control with the focus), never to a picture, with a place of its own.
        /// </summary>
        private static void Wheel(Form form, int picture, int delta)
        {
            var box = MainWindow.FindAll<PictureBox>(form).ElementAt(picture);
            // The event arguments below carry a fixed location of (10, 10), so only the cursor
            // position tells the form which picture the wheel is over. Delta 120 is one notch of
            // the wheel by the WinForms convention.
            Cursor.Position = box.PointToScreen(new Point(box.Width / 2, box.Height / 2));
            typeof(Control).GetMethod("OnMouseWheel", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form, new object[] { new MouseEventArgs(MouseButtons.None, 0, 10, 10, delta) });
        }

        /// <summary>
        /// Prints what the print dialog previews and closes it.
        /// </summary>
        private static void AnswerPrint()
        {
            // The answer is set up before the caller pushes the print button, so it is ready when
            // the modal print dialog opens.
            Ui.Answer<PrintForm>(form =>
            {
                MainWindow.Push(form, "打印");
                form.Close();
            });
        }

        private static List<string[]> Rows(Form form)
        {
            // Cells whose value is not a string come out as null in the row arrays.
            return MainWindow.Find<DoubleBufferGrid>(form).Rows.Cast<DataGridViewRow>()
                .Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => c.Value as string).ToArray()).ToList();
        }

        [Fact]
        public void TheReportIsPreviewedWithAndWithoutOutlinesAndPrinted()
        {
            window.NewProject();
            window.PlaceAll();
            window.SaveToNewPatient("报告");
            window.Menu("轮廓");
            window.Hover();
            var before = MainWindow.Printed();
            Bitmap plain = null, outlined = null;
            // The first capture is taken before the outline box is checked and the second after
            // it, so the Differ assert below shows that the outline option changes the preview.
            window.Menu("打印", () => Ui.Answer<PrintForm>(form =>
            {
                plain = Picture(form, 0);
                var outline = MainWindow.Find<CheckBox>(form);
                Assert.True(outline.Enabled);
                outline.Checked = true;
                outlined = Picture(form, 0);
                MainWindow.Push(form, "打印");
                form.Close();
            }));

            Assert.True(Differ(plain, outlined));
            // A non-null result means a print was recorded after the count taken before the dialog
            // opened.
            Assert.NotNull(MainWindow.WaitForPrinted(before));
        }

        [Fact]
        public void ResultsOutsideTheNormsBandAreMarked()
        {
            window.NewProject();
            // Column 4 of a result row holds the mark; an empty string means the value lies within
            // the band.
            window.PlaceAll(7);
            window.Press(window.Form.ImageOperArea, "移动点");
            // S, N and A of the face: SNA 87.6, above the band of 82.8±4; then 83.2, then 74.4.
            Assert.Equal("↑", window.ResultRows().Single(r => r[0] == "SNA")[4]);
            // Both drags are given in screen points and mapped with ToCanvas. Each one starts from
            // wherever point A currently lies, so the second drag moves it on from the first
            // drag's end.
            window.Drag(window.ToCanvas(window.LocationOf("A")), window.ToCanvas(new Point(500, 300)));
            Assert.Equal(string.Empty, window.ResultRows().Single(r => r[0] == "SNA")[4]);
            window.Drag(window.ToCanvas(window.LocationOf("A")), window.ToCanvas(new Point(480, 300)));
            Assert.Equal("↓", window.ResultRows().Single(r => r[0] == "SNA")[4]);
        }

        [Fact]
        public void TwoProjectsOfAPatientAreComparedAtTheChosenStageAndTheComparisonIsPrinted()
        {
            // The extra patient saved below means the search has to pick the right patient's
            // project by name rather than whatever is open.
            string patient = window.SavePair("治疗前", "治疗后");
            window.NewProject();
            window.PlaceAll();
            window.SaveToNewPatient("他人");
            window.Menu("搜索", () => MainWindow.AnswerSearch(patient, string.Empty, "治疗前"));
            window.CompareWith("治疗后");
            var before = MainWindow.Printed();
            List<string> offered = null;
            List<string[]> permanent = null, primary = null;
            window.Press(window.Form.PatientArea, "对比", () => Ui.Answer<DataCompareForm>(form =>
            {
                // The first combo box lists the candidates for the second project, and the last
                // chooses the dentition stage.
                var second = MainWindow.FindAll<ComboBox>(form).First();
                offered = second.Items.Cast<object>().Select(second.GetItemText).ToList();
                permanent = Rows(form);
                var stage = MainWindow.FindAll<ComboBox>(form).Last();
                stage.SelectedIndex = (int)DentitionStage.Primary;
                // Setting SelectedIndex from code does not raise SelectionChangeCommitted, which
                // WinForms raises only for a user's change, so the handler is invoked through
                // reflection to make the grid recompute.
                typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(stage, new object[] { System.EventArgs.Empty });
                primary = Rows(form);
                // The print dialog's answer is set up before the compare form's print button is
                // pushed, which opens that dialog.
                AnswerPrint();
                MainWindow.Push(form, "打印");
                form.Close();
            }));

            // Only the later project of the same patient is offered as the second.
            Assert.Equal(new[] { "治疗后" }, offered);
            string[] snb = permanent.Single(r => r[0] == "SNB");
            // Columns 2 and 3 of the SNB row are expected to differ between the two projects, and
            // column 4 is expected to be filled. Switching the stage to primary is expected to
            // change column 1.
            Assert.NotEqual(snb[2], snb[3]);
            Assert.NotEqual(string.Empty, snb[4]);
            Assert.NotEqual(snb[1], primary.Single(r => r[0] == "SNB")[1]);
            Assert.NotNull(MainWindow.WaitForPrinted(before));
        }

        [Fact]
        public void TheOverlayAlignsSAndNAndIsAdjustedAndPrinted()
        {
            // The third argument is the scale in pixels per millimetre, the same for both projects
            // here, so the overlay needs no scaling and only a shift.
            string patient = window.SaveSAndN("定位前", new Point(400, 300), 100, new Point(250, 200), new Point(500, 170));
            // The second image and its S and N lie 30 pixels right and 20 down.
            window.SaveSAndN("定位后", new Point(430, 320), 100, new Point(280, 220), new Point(530, 190), patient);
            window.Menu("搜索", () => MainWindow.AnswerSearch(patient, string.Empty, "定位前"));
            window.CompareWith("定位后");
            var before = MainWindow.Printed();
            Color aligned = Color.Empty, apart = Color.Empty;
            bool contrastChanged = false, opacityChanged = false, pointsShown = false;
            window.Press(window.Form.PatientArea, "对比", () => Ui.Answer<DataCompareForm>(compare =>
            {
                Ui.Answer<ImageFusionForm>(form =>
                {
                    // Picture 2 is the overlay panel and picture 0 is the first project's panel.
                    Bitmap fused = Picture(form, 2);
                    Toggle(form, "显示标定点");
                    pointsShown = Differ(fused, Picture(form, 2));
                    Toggle(form, "显示轮廓");
                    fused = Picture(form, 2);
                    // The pixel at (405, 305) lies 5 pixels right of and below the first image's
                    // point (400, 300). The pixel at (435, 325) is the same offset from where the
                    // second image's point lies before it is shifted, so the asserts below
                    // separate an aligned overlay from an unaligned one.
                    aligned = fused.GetPixel(405, 305);
                    apart = fused.GetPixel(435, 325);

                    Bitmap first = Picture(form, 0);
                    // The wheel over the first panel is expected to change its contrast. Two
                    // notches the other way over the overlay are expected to change its opacity.
                    Wheel(form, 0, 120);
                    contrastChanged = Differ(first, Picture(form, 0));
                    Wheel(form, 2, -240);
                    opacityChanged = Differ(fused, Picture(form, 2));
                    MainWindow.Push(form, "还原");
                    // The reset button is expected to bring the overlay back to the picture
                    // captured before both wheel turns.
                    Assert.False(Differ(fused, Picture(form, 2)));

                    AnswerPrint();
                    MainWindow.Push(form, "打印");
                    form.Close();
                });
                MainWindow.Push(compare, "图像融合");
                compare.Close();
            }));

            Assert.True(pointsShown);
            // The white squares of both images meet where S and N are matched.
            Assert.True(aligned.R > 240, aligned.ToString());
            Assert.True(apart.R < 200, apart.ToString());
            Assert.True(contrastChanged);
            Assert.True(opacityChanged);
            Assert.NotNull(MainWindow.WaitForPrinted(before));

            // Compared (资料对比) while another patient is open, the overlay prints its own patient.
            List<string> ids = Ui.Get(() => window.Context.CurPatient.Solutions.SelectMany(r => r.Projects).Select(r => r.Id).ToList());
            window.NewProject();
            window.SaveToNewPatient("他人");
            // Each ParameterOverride is matched by constructor parameter name and type anywhere in
            // the resolve graph, so these four values reach whichever constructors declare those
            // names.
            var overlay = Ui.Get(() => MainWindow.Container.Resolve<ICephImageCompareContext>(new ParameterOverride("context", window.Context),
                new ParameterOverride("firstProjectId", ids[0]), new ParameterOverride("secondProjectId", ids[1]), new ParameterOverride("mainView", window.Form)));
            Assert.Equal(patient, ((IFusionPrintContext)overlay).PatientInfo.Name);
        }

        /// <summary>
        /// A second project with half the first's pixels per millimetre, facing the other way, is
        /// scaled and mirrored for the overlay; its own panel still shows it as it was placed.
        /// </summary>
        [Fact]
        public void TheSecondPanelShowsItsPointsAsPlacedWhenTheOverlayScalesAndMirrorsIt()
        {
            string patient = window.SaveSAndN("朝右", new Point(400, 300), 100, new Point(250, 200), new Point(500, 170));
            // The second project has 50 instead of 100 pixels per millimetre, and N lies left of
            // S, so the overlay must scale and mirror it.
            window.SaveSAndN("朝左", new Point(400, 300), 50, new Point(350, 200), new Point(100, 170), patient);
            window.Menu("搜索", () => MainWindow.AnswerSearch(patient, string.Empty, "朝右"));
            window.CompareWith("朝左");
            Color s = Color.Empty;
            window.Press(window.Form.PatientArea, "对比", () => Ui.Answer<DataCompareForm>(compare =>
            {
                Ui.Answer<ImageFusionForm>(form =>
                {
                    // Picture 1 is the second project's own panel, and (350, 200) is where its S
                    // point was placed, so a red pixel there shows the point drawn unscaled and
                    // unmirrored.
                    s = Picture(form, 1).GetPixel(350, 200);
                    form.Close();
                });
                MainWindow.Push(compare, "图像融合");
                compare.Close();
            }));

            Assert.Equal(Color.Red.ToArgb(), s.ToArgb());
        }
    }
}
