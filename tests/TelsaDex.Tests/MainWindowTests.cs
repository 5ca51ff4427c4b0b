/*
 * Drives the running main window through its menus, buttons, sliders, drags and keys, and checks
 * what it shows and what its controller and context hold. Covered areas are the licence gate,
 * landmark placement and the result table, prototype switching, undo and redo, point and outline
 * display, the ruler, call logging, image adjustment, the dentition stage, export and the close
 * prompt. Control state is read or changed inside Ui.Get or Ui.Run. A modal dialog is answered by
 * a handler queued with Ui.AnswerMessage, Ui.AnswerFile or Ui.Answer<T> before the action that
 * opens it. Most tests begin with NewProject.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CyreTro;
using Microsoft.Practices.Unity;
using TelsaDex.Model;
using TelsaDex.View.WinForm;
using TelsaDex.ViewModel;
using Xunit;

namespace TelsaDex.Tests
{
    /// <summary>
    /// The jobs of the main window, behind the licence check.
    /// </summary>
    [Collection("Database")]
    public class MainWindowTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so this field and the
        /// constructor run once per test.
        /// </summary>
        private readonly MainWindow window = MainWindow.Get();

        public MainWindowTests()
        {
            // The licence is accepted up front so the commands start enabled; the first test shows
            // that an Unregistered status disables them.
            window.AcceptLicence();
        }

        private bool MenuEnabled(string text)
        {
            // Only the second menu level is searched: the drop-down items of each top-level menu.
            // Single fails the test if the text is missing or appears twice. The Cast fails if any
            // top-level entry is not a ToolStripMenuItem.
            return Ui.Get(() => window.Form.MainMenuStrip.Items.Cast<ToolStripMenuItem>()
                .SelectMany(r => r.DropDownItems.Cast<ToolStripItem>()).Single(r => r.Text == text).Enabled);
        }

        [Fact]
        public void ARefusedLicenceDisablesTheCommandsAndAnAcceptedOneEnablesThem()
        {
            window.NewProject();
            // A new project enables save. This gives the later asserts something to change.
            Assert.True(MenuEnabled("保存"));

            window.SetLicence(AuthorizationStatus.Unregistered);
            Assert.False(MenuEnabled("导入图像"));
            Assert.False(MenuEnabled("搜索"));
            Assert.False(MenuEnabled("保存"));
            // The refused licence also disables the first TrackBar in the image area, not only
            // menu commands.
            Assert.False(Ui.Get(() => MainWindow.Find<TrackBar>(window.Form.ImageOperArea).Enabled));

            window.AcceptLicence();
            Assert.True(MenuEnabled("导入图像"));
            Assert.True(MenuEnabled("搜索"));
            // Accepting again re-enables import and search, but save stays disabled.
            Assert.False(MenuEnabled("保存"));
        }

        [Fact]
        public void LandmarksOfPrototypePArePlacedInOrderAndFillTheResultTable()
        {
            window.NewProject();
            var rows = window.ResultRows();
            // Prototype P gives 25 result rows. Column 0 holds the name, 1 the norm and 2 the
            // measured value, which stays empty until landmarks are placed.
            Assert.Equal(25, rows.Count);
            Assert.All(rows, r => Assert.Equal(string.Empty, r[2]));

            string[] order = window.Landmarks().Item1;
            Assert.Equal(new[] { "S", "N", "P", "Or" }, order.Take(4));
            // PlaceAll returns the names in the order it placed them. Equality with Item1 shows
            // that landmarks are asked for in the prototype's order, starting S, N, P, Or.
            Assert.Equal(order, window.PlaceAll());

            // Item2 is the landmark asked for next. It is null once every landmark is placed, and
            // point mode then changes from Add to Move.
            Assert.Null(window.Landmarks().Item2);
            Assert.Equal(PointOpState.Move, Ui.Get(() => window.Controller.PointOpState));
            Assert.All(window.ResultRows(), r => Assert.NotEqual(string.Empty, r[2]));
            // SNA from the placed S, N and A, against its norm for permanent teeth.
            string[] sna = window.ResultRows().First();
            Assert.Equal("SNA", sna[0]);
            // This norm is for permanent teeth; choosing the primary stage changes it (see the
            // dentition stage test).
            Assert.Equal("82.8±4", sna[1]);
        }

        [Fact]
        public void SwitchingToHAsksForItsLandmarksAndClearsPlacedOnesOnlyWhenConfirmed()
        {
            window.NewProject();
            window.Menu("H");
            // Prototype H has 14 result rows and fewer landmarks than P's 22.
            Assert.Equal(14, window.ResultRows().Count);
            int hLandmarks = window.Landmarks().Item1.Length;
            Assert.True(hLandmarks < 22);

            window.PlaceAll(3);
            // With landmarks placed, switching prototype asks for confirmation. Cancel leaves H,
            // its 14 rows and the 3 points in place.
            window.Menu("P", () => Ui.AnswerMessage(DialogResult.Cancel));
            Assert.Equal(14, window.ResultRows().Count);
            Assert.Equal(3, window.Context.CurProject.Points.Count);

            // OK switches to P and clears every placed point.
            window.Menu("P", () => Ui.AnswerMessage(DialogResult.OK));
            Assert.Equal(25, window.ResultRows().Count);
            Assert.Empty(window.Context.CurProject.Points);
        }

        [Fact]
        public void ALandmarkIsMovedByDragAndByArrowKeys()
        {
            window.NewProject();
            window.PlaceAll();
            // LocationOf gives image coordinates; ToCanvas turns them into canvas coordinates for
            // mouse input.
            Point n = window.LocationOf("N");

            window.Drag(window.ToCanvas(n), window.ToCanvas(new Point(n.X + 40, n.Y + 20)));
            Point dragged = window.LocationOf("N");
            // A tolerance of two pixels each way covers rounding between canvas and image
            // coordinates.
            Assert.InRange(dragged.X - n.X, 38, 42);
            Assert.InRange(dragged.Y - n.Y, 18, 22);

            window.Key(System.Windows.Forms.Keys.Down);
            window.Key(System.Windows.Forms.Keys.Left);
            // Each arrow press moves the point 2 image pixels. Down then Left from (x, y) gives (x
            // - 2, y + 2).
            Assert.Equal(new Point(dragged.X - 2, dragged.Y + 2), window.LocationOf("N"));
            // On the flipped image too: the canvas's left edge is then the image's right.
            window.Press(window.Form.ImageOperArea, "翻转");
            window.Key(System.Windows.Forms.Keys.Left);
            // After the flip, Left still lowers the image X by 2: X goes from dragged.X - 2 to
            // dragged.X - 4.
            Assert.Equal(new Point(dragged.X - 4, dragged.Y + 2), window.LocationOf("N"));
        }

        [Fact]
        public void UndoAndRedoGoBackAndForthOverTheLastTenSteps()
        {
            window.NewProject();
            window.PlaceAll(12);
            // Twelve undos against a history that keeps only ten additions. Ten points are
            // removed, leaving 12 - 10 = 2.
            for (int i = 0; i < 12; i++)
            {
                window.Press(window.Form.ImageOperArea, "撤销");
            }
            // Only the last ten additions are kept.
            Assert.Equal(2, window.Context.CurProject.Points.Count);

            // Ctrl+Y and the redo button each redo one addition, taking 2 points to 4. ANS is then
            // asked for next.
            window.Key(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y);
            window.Press(window.Form.ImageOperArea, "重做");
            Assert.Equal(4, window.Context.CurProject.Points.Count);
            Assert.Equal("ANS", window.Landmarks().Item2);

            // Undoing and redoing a drag recalculates the results.
            window.PlaceAll(3);
            // Move mode must be on, or the drag below would add a point instead of moving A.
            window.Press(window.Form.ImageOperArea, "移动点");
            // Column 2 of the SNA row is the measured value, which depends on A.
            string before = window.ResultRows().Single(r => r[0] == "SNA")[2];
            window.Drag(window.ToCanvas(window.LocationOf("A")), window.ToCanvas(new Point(500, 300)));
            string dragged = window.ResultRows().Single(r => r[0] == "SNA")[2];
            Assert.NotEqual(before, dragged);
            window.Press(window.Form.ImageOperArea, "撤销");
            Assert.Equal(before, window.ResultRows().Single(r => r[0] == "SNA")[2]);
            window.Press(window.Form.ImageOperArea, "重做");
            Assert.Equal(dragged, window.ResultRows().Single(r => r[0] == "SNA")[2]);
        }

        [Fact]
        public void PointsAreHiddenShownAndDeleted()
        {
            window.NewProject();
            window.PlaceAll(5);
            // The pixel under S is sampled so that showing or hiding the marker can be seen in the
            // drawn canvas.
            Point s = window.ToCanvas(window.LocationOf("S"));
            Color shown = window.Pixel(s);

            window.Press(window.Form.ImageOperArea, "隐藏点");
            Assert.Equal(PointDisplayState.Hide, Ui.Get(() => window.Controller.PointDisplayState));
            Assert.NotEqual(shown, window.Pixel(s));
            window.Press(window.Form.ImageOperArea, "隐藏点");
            Assert.Equal(PointDisplayState.Show, Ui.Get(() => window.Controller.PointDisplayState));
            // Toggling the button a second time restores exactly the same pixel colour.
            Assert.Equal(shown, window.Pixel(s));

            // Deleting all points asks for confirmation. After OK, S is asked for again and point
            // mode returns to Add.
            window.Press(window.Form.ImageOperArea, "全部删除", () => Ui.AnswerMessage(DialogResult.OK));
            Assert.Empty(window.Context.CurProject.Points);
            Assert.Equal("S", window.Landmarks().Item2);
            Assert.Equal(PointOpState.Add, Ui.Get(() => window.Controller.PointOpState));
        }

        [Fact]
        public void TheRulerTakesAValidLengthAndItsTwoEndsFromTheImage()
        {
            // Gathers the text of every message box answered with texts: messages.
            var messages = new List<string>();
            window.Menu("导入图像", () =>
            {
                // The import gets a new image from the file dialog and declines the save question,
                // and then the ruler dialog opens.
                Ui.AnswerFile(MainWindow.NewImage());
                Ui.AnswerMessage(DialogResult.No, MainWindow.SaveQuestion);
                Ui.Answer<SetRulerForm>(form =>
                {
                    form.RulerValue = string.Empty;
                    // The answer is queued before the click because an empty length is refused
                    // with a message box.
                    Ui.AnswerMessage(DialogResult.OK, texts: messages);
                    ((Button)form.AcceptButton).PerformClick();
                    // The refused dialog stays open for the next answer.
                    Ui.Answer<SetRulerForm>(again =>
                    {
                        again.RulerValue = "0";
                        // The box itself rejects "0", so RulerValue reads back empty before a
                        // valid 25 is typed.
                        Assert.Equal(string.Empty, again.RulerValue);
                        again.RulerValue = "25";
                        ((Button)again.AcceptButton).PerformClick();
                    });
                });
            });
            Assert.Equal("标尺长度不可以为空！", messages.Single());

            // The drag sets the ruler's two ends 250 image pixels apart (100 to 350). For 25 mm
            // that makes a scale of 250 / 25 = 10 pixels a millimetre, checked within 9.8 to 10.2
            // for canvas rounding.
            window.Drag(window.ToCanvas(new Point(700, 100)), window.ToCanvas(new Point(700, 350)));
            IImageToSIMapper ruler = window.Context.CurProject.Mapper;
            Assert.Equal(25, ruler.LengthByMillimetre);
            Assert.InRange(ruler.Scale.Value.X, 9.8, 10.2);
            // Setting the ruler does not place a landmark, so S is still asked for.
            Assert.Equal("S", window.Landmarks().Item2);
        }

        [Fact]
        public void AFailedCallIsLoggedWithItsMethodAndArguments()
        {
            // A text file with an image name makes ImportImage throw.
            string broken = Path.Combine(MainWindow.Folder, "broken.png");
            File.WriteAllText(broken, "not an image");
            // The context comes straight from the container and is called off the UI.
            var context = MainWindow.Container.Resolve<IContext>();
            Assert.ThrowsAny<System.Exception>(() => context.ImportImage(broken));
            // Exactly one log line must mention the broken path, and that line must carry the
            // interface's full method name.
            string line = File.ReadAllLines(TelsaDex.Util.PathHelper.GetAppPath("TelsaDex.log")).Single(r => r.Contains(broken));
            Assert.Contains("TelsaDex.Model.IContext.ImportImage", line);
        }

        [Fact]
        public void OutlinesAndTheirPointsAreShown()
        {
            window.NewProject();
            window.PlaceAll();
            // The outline menu item toggles the outline display; the same item turns it off again
            // below.
            window.Menu("轮廓");
            Assert.True(Ui.Get(() => window.Controller.OutlineDisplayState));
            Assert.NotEmpty(window.Context.CurProject.Profiles);
            window.Press(window.Form.ImageOperArea, "轮廓点");
            Assert.True(Ui.Get(() => window.Controller.OutlinePointDisplayState));
            window.Menu("轮廓");
            Assert.False(Ui.Get(() => window.Controller.OutlineDisplayState));
        }

        [Fact]
        public void BrightnessContrastZoomFlipAndRestoreChangeTheShownImage()
        {
            window.NewProject();
            Point centre = window.ToCanvas(new Point(400, 300));
            Color plain = window.Pixel(centre);
            // Image columns 100 and 300 of row 300 lie on either side of the centre. The test
            // needs their colours to differ so that a flip can be told apart.
            Point mark = window.ToCanvas(new Point(100, 300)), mirror = window.ToCanvas(new Point(700, 300));
            Color white = window.Pixel(mark), grey = window.Pixel(mirror);
            Assert.NotEqual(white, grey);

            // Slider 0 sets brightness; -150 darkens the right-hand sample.
            window.Slide(0, -150);
            Assert.True(window.Pixel(mirror).R < grey.R);
            // Setting brightness to 100 lightens the centre compared with the plain image.
            window.Slide(0, 100);
            Assert.True(window.Pixel(centre).R > plain.R);
            window.Slide(1, 50);
            // Slider 1 is contrast and slider 2 is zoom. A zoom value of 20 reads back as scale
            // 2.0.
            window.Slide(2, 20);
            Assert.Equal(100, Ui.Get(() => window.Controller.ImageBrightness));
            Assert.Equal(50, Ui.Get(() => window.Controller.ImageContrast));
            Assert.Equal(2.0, Ui.Get(() => window.Controller.ImageScale));

            window.Press(window.Form.ImageOperArea, "还原");
            // Restore brings the centre pixel back to the plain colour after brightness, contrast
            // and zoom were changed.
            Assert.Equal(plain, window.Pixel(centre));
            window.Press(window.Form.ImageOperArea, "翻转");
            Assert.True(Ui.Get(() => window.Controller.IsHorizontalFlip));
            // ToCanvas follows the flip, so image point (100, 300) still shows white. The old
            // canvas spot, mark, now shows the grey of the other side.
            Assert.Equal(white, window.Pixel(window.ToCanvas(new Point(100, 300))));
            Assert.Equal(grey, window.Pixel(mark));
            window.Press(window.Form.ImageOperArea, "还原");
            // Restore also undoes the flip.
            Assert.False(Ui.Get(() => window.Controller.IsHorizontalFlip));
        }

        [Fact]
        public void TheDentitionStageAndTheConclusionBelongToTheProject()
        {
            window.NewProject();
            Ui.Run(() =>
            {
                var stage = MainWindow.Find<ComboBox>(window.Form.ResultArea);
                // The cast assumes the combo box lists the stages in enum order.
                stage.SelectedIndex = (int)DentitionStage.Primary;
                // Setting SelectedIndex from code does not raise SelectionChangeCommitted, which
                // WinForms raises only on a user's choice. The protected handler is therefore
                // invoked through reflection so that the project receives the stage.
                typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(stage, new object[] { System.EventArgs.Empty });
                // The first TextBox in the result area holds the conclusion.
                MainWindow.Find<TextBox>(window.Form.ResultArea).Text = "骨性II类";
            });
            Assert.Equal(DentitionStage.Primary, window.Context.CurProject.Stage);
            // The SNA norm differs from the permanent-teeth value once the stage is Primary.
            Assert.NotEqual("82.8±4", window.ResultRows().First()[1]);
            Assert.Equal("骨性II类", window.Context.CurProject.Result.Conclusion);
        }

        [Fact]
        public void TheResultImageIsExported()
        {
            window.NewProject();
            window.PlaceAll(3);
            string file = Path.Combine(MainWindow.Folder, "result.jpg");
            window.Menu("导出结果图像", () => Ui.AnswerFile(file));
            // The using block disposes the image, which releases the file that Image.FromFile
            // keeps open.
            using (var image = Image.FromFile(file))
            {
                Assert.Equal(Ui.Get(() => window.Form.Canvas.Size), image.Size);
            }
        }

        [Fact]
        public void ClosingWithChangesAsksToSave()
        {
            window.NewProject();
            window.PlaceAll(2);
            // Cancel on the save question keeps the window open and the two points in memory.
            Assert.False(Closing(DialogResult.Cancel));
            Assert.Equal(2, window.Context.CurProject.Points.Count);
            // No lets the window close without saving.
            Assert.True(Closing(DialogResult.No));

            // A saved project whose outline point is dragged has changed too.
            window.NewProject();
            window.PlaceAll();
            window.SaveToNewPatient("轮廓点");
            window.Menu("轮廓");
            window.Menu("保存");
            // Right after the save, Cancel still lets the window close, so an unchanged saved
            // project raises no save question.
            Assert.True(Closing(DialogResult.Cancel));
            // The view's own transformer gives the outline points' positions. The first one whose
            // third item is not "-1" is taken and rounded to a Point for the drag.
            Point outlinePoint = Ui.Get(() => Point.Round(window.Context.CurProject.Profiles.SelectMany(r => ViewModelImpl.Controler.Main.ProfilesGraphicsPrimitiveTransformer
                .CountProfilePointLoction(r, window.Context.CurProject.Mapper.Scale.Value.X / 2.95)).First(r => r.Item3 != "-1").Item1));
            window.Drag(window.ToCanvas(outlinePoint), window.ToCanvas(new Point(outlinePoint.X + 10, outlinePoint.Y)));
            // Dragging that outline point by 10 pixels counts as a change, so the save question
            // returns.
            Assert.False(Closing(DialogResult.Cancel));
            Assert.True(Closing(DialogResult.No));
            // Turns the outline display back off.
            window.Menu("轮廓");
        }

        /// <summary>
        /// Whether the window would close, the save question answered so.
        /// </summary>
        private bool Closing(DialogResult answer)
        {
            // Cancel starts false; the window's closing handler sets it to keep the form open.
            var args = new FormClosingEventArgs(CloseReason.UserClosing, false);
            Ui.Run(() =>
            {
                Ui.AnswerMessage(answer, MainWindow.SaveQuestion);
                // OnFormClosing is protected, so it is invoked through reflection. This runs the
                // window's closing logic without closing the form. The save question answer must
                // be queued first.
                typeof(Form).GetMethod("OnFormClosing", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(window.Form, new object[] { args });
            });
            return !args.Cancel;
        }
    }
}
