/*
 * Drives the settings menu of the shared main window through Ui, which answers dialogs on the
 * window thread. Each answer is armed before the action that opens its dialog. A message box's
 * text is collected into a list, so a test can check the exact refusal shown before the dialog
 * accepts corrected input. Clinic information is checked through the dialog, the telephone
 * validator and the print controller. The ruler, prototype and dentition-stage defaults are
 * checked through the dialog, a new project and the validator. The custom prototype "C" is checked
 * through its dialog, its menu item and the landmarks and results of a project.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.Unity;
using TelsaDex.BLL.RelationshipMeta;
using TelsaDex.Model;
using TelsaDex.View.WinForm;
using TelsaDex.ViewModel;
using TelsaDex.ViewModelImpl.Controler;
using Xunit;

namespace TelsaDex.Tests
{
    /// <summary>
    /// The jobs of the menu 设置: clinic information, the defaults of a new project and the custom
    /// prototype "C".
    /// </summary>
    [Collection("Database")]
    public class SettingsTests
    {
        private readonly MainWindow window = MainWindow.Get();

        /// <summary>
        /// xUnit builds a new instance for every test, so the licence is accepted before each one.
        /// </summary>
        public SettingsTests()
        {
            window.AcceptLicence();
        }

        [Fact]
        public void ClinicInformationIsSavedShownAgainAndPrintedAnInvalidPhoneRefused()
        {
            var messages = new List<string>();
            window.Menu("诊所信息", () => Ui.Answer<EditClinicInfoForm>(form =>
            {
                TextBox[] boxes = MainWindow.Boxes(form);
                // The four boxes are used by index: name, telephone, address, web address, with
                // these length limits.
                Assert.Equal(new[] { 20, 16, 40, 40 }, boxes.Select(r => r.MaxLength));
                // The spaces around the name are trimmed on saving, as the read-back below
                // expects.
                boxes[0].Text = " 阳光口腔诊所 ";
                boxes[1].Text = "+86 10";
                boxes[2].Text = "北京市海淀区1号";
                boxes[3].Text = "www.example.com";
                // Armed before OK, because the refusal's message box opens during the click.
                Ui.AnswerMessage(DialogResult.OK, texts: messages);
                MainWindow.PressOK(form);
                // The dialog stays open after the refusal, with what was typed.
                Ui.Answer<EditClinicInfoForm>(again =>
                {
                    // The box array still belongs to the open dialog, so the refused number is
                    // still shown in it.
                    Assert.Equal("+86 10", boxes[1].Text);
                    boxes[1].Text = "010 1234-5678";
                    MainWindow.PressOK(again);
                });
            }));
            // Single proves that only "+86 10" was refused; the second number was saved without a
            // message.
            Assert.Equal("电话只能包括数字、减号和空格!", messages.Single());

            string[] shown = null;
            window.Menu("诊所信息", () => Ui.Answer<EditClinicInfoForm>(form =>
            {
                shown = MainWindow.Boxes(form).Select(r => r.Text).ToArray();
                // Cancel only closes the dialog; this pass just reads the saved values back.
                form.CancelButton.PerformClick();
            }));
            Assert.Equal(new[] { "阳光口腔诊所", "010 1234-5678", "北京市海淀区1号", "www.example.com" }, shown);

            // The report's print controller, as the print dialog gets it.
            window.NewProject();
            // Resolved through Ui.Get so that the controller is built on the window thread; using
            // disposes it.
            using (var report = Ui.Get(() => MainWindow.Container.Resolve<PrintCephController>()))
            {
                Assert.Equal("阳光口腔诊所", report.Clinic.Name);
                Assert.Equal("010 1234-5678", report.Clinic.Telephone);
            }
        }

        [Theory]
        [InlineData("", true)]
        [InlineData("  ", true)]
        [InlineData("0571-8888 6666", true)]
        [InlineData("+86 10", false)]
        [InlineData("电话", false)]
        public void ATelephoneHasOnlyDigitsHyphensAndSpaces(string number, bool valid)
        {
            var clinic = MainWindow.Container.Resolve<IClinic>();
            var context = MainWindow.Container.Resolve<IClinicSettingContext>(new ParameterOverride("clinicinfo", clinic));
            // Item1 is the verdict: empty and blank numbers are valid, while "+" or letters are
            // not.
            Assert.Equal(valid, context.IsValidTelNumber(number).Item1);
        }

        [Fact]
        public void ANewProjectTakesTheDefaultRulerPrototypeAndDentitionStage()
        {
            var messages = new List<string>();
            try
            {
                window.Menu("其他设置", () => Ui.Answer<EditOtherInfoForm>(form =>
                {
                    TextBox ruler = MainWindow.Boxes(form).Single();
                    Assert.Equal("10", ruler.Text);
                    ruler.Text = "0";
                    // The box takes no 0: the text stays at the default 10.
                    Assert.Equal("10", ruler.Text);
                    ruler.Text = "007";
                    // Leading zeros are dropped as the text is set: "007" becomes "7".
                    Assert.Equal("7", ruler.Text);
                    ruler.Text = "100";
                    Ui.AnswerMessage(DialogResult.OK, texts: messages);
                    // 100 is refused on OK, and the dialog opens again for the answer below.
                    MainWindow.PressOK(form);
                    Ui.Answer<EditOtherInfoForm>(again =>
                    {
                        ruler.Text = "25";
                        ComboBox[] lists = MainWindow.Lists(again);
                        Assert.Equal("P", lists[0].SelectedItem);
                        lists[0].SelectedItem = "H";
                        // The stage list's items follow the order of DentitionStage, so the enum
                        // value is used as the index.
                        lists[1].SelectedIndex = (int)DentitionStage.Primary;
                        MainWindow.PressOK(again);
                    });
                }));
                Assert.Equal("标尺默认值不可以为空！", messages.Single());

                Assert.Equal("25", window.ImportTakingOfferedRuler());
                Assert.Equal("H", window.Context.CurProject.Prototype.Name);
                Assert.Equal(DentitionStage.Primary, window.Context.CurProject.Stage);
                // The result table holds 14 rows for prototype H at the primary stage.
                Assert.Equal(14, window.ResultRows().Count);
            }
            finally
            {
                // Restores 10, P and Permanent even when an assertion fails, so later tests start
                // from these defaults.
                window.OtherSettings("10", "P", DentitionStage.Permanent);
            }
        }

        [Theory]
        [InlineData("1", true)]
        [InlineData("99", true)]
        [InlineData("0", false)]
        [InlineData("100", false)]
        [InlineData("", false)]
        [InlineData("2.5", false)]
        public void TheDefaultRulerIsAWholeNumberFrom1To99(string length, bool valid)
        {
            // Only the validator is used, so a new Enviroment and no prototypes are enough.
            var context = MainWindow.Container.Resolve<IEnviromentContext>(
                new ParameterOverride("enviroment", new DAL_SQLite.Enviroment()), new ParameterOverride("prototypes", new ICephPrototype[0]));
            Assert.Equal(valid, context.IsValidRulerLength(length).Item1);
        }

        [Fact]
        public void ACustomPrototypeOfThreeRelationshipsAsksForJustTheirLandmarks()
        {
            window.NewProject();
            var messages = new List<string>();
            Color unticked = Color.Empty, ticked = Color.Empty;
            // The sample picture's pixel at this point is compared before and after a tick.
            Point s = CustomPrototypeDataMeta.SamplePointLocation["2938D04F64704C38B7FC94659CDD5D07"];
            window.CustomPrototype(new[] { "SNA", "SNB", "ANB" }, form =>
            {
                foreach (var box in MainWindow.Relationships(form))
                {
                    box.Checked = false;
                }
                // Read with nothing ticked, before the refused OK.
                unticked = Sample(form).GetPixel(s.X, s.Y);
                Ui.AnswerMessage(DialogResult.OK, texts: messages);
                MainWindow.PressOK(form);
                MainWindow.Relationships(form).Single(r => r.Text == "SNA").Checked = true;
                // Ticking SNA redraws the sample, so this pixel differs from the unticked one.
                ticked = Sample(form).GetPixel(s.X, s.Y);
            });
            Assert.Equal("请至少选择1个指标用于测量。", messages.Single());
            Assert.NotEqual(unticked, ticked);

            // Saving a custom prototype enables the "C" item in a drop-down of the main menu.
            Assert.True(Ui.Get(() => window.Form.MainMenuStrip.Items.Cast<ToolStripMenuItem>()
                .SelectMany(r => r.DropDownItems.Cast<ToolStripItem>()).Single(r => r.Text == "C").Enabled));
            window.Menu("C");
            Assert.Equal(new[] { "SNA", "SNB", "ANB" }, window.ResultRows().Select(r => r[0]));
            // Only S, N, A and B are asked for, the landmarks of the three relationships.
            Assert.Equal(new[] { "S", "N", "A", "B" }, window.Landmarks().Item1);
            window.PlaceAll();
            // Item2 is null once every asked landmark has been placed.
            Assert.Null(window.Landmarks().Item2);
            // Each row's third column has a value once all landmarks are placed.
            Assert.All(window.ResultRows(), r => Assert.NotEqual(string.Empty, r[2]));
        }

        [Fact]
        public void EditingTheCustomPrototypeAgainReplacesItsRelationships()
        {
            window.NewProject();
            window.CustomPrototype(new[] { "SNA", "SNB" });
            window.Menu("C");

            string[] shown = null;
            window.CustomPrototype(new[] { "SNA", "MP-FH" }, form =>
                shown = MainWindow.Relationships(form).Where(r => r.Checked).Select(r => r.Text).ToArray());
            // The reopened dialog ticks what was saved before; sorting keeps box order out of the
            // check.
            Assert.Equal(new[] { "SNA", "SNB" }, shown.OrderBy(r => r));
            Assert.Equal(new[] { "SNA", "MP-FH" }, window.ResultRows().Select(r => r[0]).OrderByDescending(r => r));
            // B was used only by SNB, so it leaves the landmark list with SNB.
            Assert.DoesNotContain("B", window.Landmarks().Item1);
        }

        private static Bitmap Sample(Form form)
        {
            return (Bitmap)MainWindow.Find<PictureBox>(form).Image;
        }
    }
}
