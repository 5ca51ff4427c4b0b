/*
 * Saves, reopens, renames and edits projects and patients through the save, search, edit-patient
 * and rename dialogs. Each test checks what the window shows and, through MainWindow.Stored and
 * its repositories, what the database holds. A dialog handler queued with Ui.Answer<T> runs while
 * its dialog is open. MainWindow.Type and MainWindow.Push fill in and press named controls. Before
 * each press that should be refused, Ui.AnswerMessage is queued to collect the message text. A
 * refused press leaves the dialog open, so the same handler goes on with corrected input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TelsaDex.Model;
using TelsaDex.View.WinForm;
using Xunit;

namespace TelsaDex.Tests
{
    /// <summary>
    /// Saving, opening and editing projects and patients through the project dialogs, behind the
    /// licence check.
    /// </summary>
    [Collection("Database")]
    public class ProjectDialogTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets this field and a fresh
        /// licence acceptance.
        /// </summary>
        private readonly MainWindow window = MainWindow.Get();

        public ProjectDialogTests()
        {
            window.AcceptLicence();
        }

        /// <summary>
        /// The patient pane lists each project as its name, two spaces, then the creation day in
        /// yyyy-MM-dd. Tests rebuild that text from the local clock.
        /// </summary>
        private static string Day
        {
            get { return DateTime.Now.ToString("yyyy-MM-dd"); }
        }

        [Fact]
        public void ANewProjectIsSavedToANewPatient()
        {
            window.NewProject();
            window.PlaceAll(5);
            // SaveToNewPatient returns the patient name it created.
            string patient = window.SaveToNewPatient("初诊");

            Assert.Equal(patient, window.Context.CurPatient.Name);
            Assert.Equal(new[] { "初诊  " + Day }, window.PatientProjects());
            string id = window.Context.CurProject.Id;
            // Reads the database rather than the window. It finds the patient by name and flattens
            // its solutions into projects, and Single requires exactly one project.
            var stored = MainWindow.Stored(u => u.PatientRepository.FindAll().Single(r => r.Name == patient)
                .Solutions.SelectMany(r => r.Projects).Select(r => Tuple.Create(r.Id, r.Name, r.CreateDoc, r.Points.Count)).Single());
            // The stored id, name, creator and 5 landmarks must match the project saved from the
            // window.
            Assert.Equal(Tuple.Create(id, "初诊", "王医生", 5), stored);
        }

        [Fact]
        public void ASecondProjectIsSavedToAPatientFoundByPhoneAndADuplicateNameIsRefused()
        {
            window.NewProject();
            // A second patient with its own project exists, so the search must pick the right one.
            string patient = window.SaveToNewPatient("初诊");
            string firstPatientId = window.Context.CurPatient.Id;
            window.NewProject();
            window.SaveToNewPatient("其他");

            window.NewProject();
            var messages = new List<string>();
            window.Menu("保存", () => Ui.Answer<SaveDataForm>(form =>
            {
                // The search answer is queued before the button that opens it: no name, a phone,
                // then the patient to choose.
                MainWindow.AnswerSearch(string.Empty, "0000-1111", patient);
                MainWindow.Push(form, "搜索病人");
                // The spaces around the name are trimmed before the check. The trimmed name equals
                // the patient's existing project, so the save is refused.
                MainWindow.Type(form, "saveName", " 初诊 ");
                Ui.AnswerMessage(DialogResult.OK, texts: messages);
                MainWindow.Push(form, "保存");
                Assert.True(form.Visible);
                MainWindow.Type(form, "saveName", "复诊");
                MainWindow.Push(form, "保存");
            }));

            Assert.Equal("当前测量名称已存在，请输入其他名称！", messages.Single());
            // The project joins the first patient, not a new one.
            Assert.Equal(firstPatientId, window.Context.CurPatient.Id);
            Assert.Equal(new[] { "初诊  " + Day, "复诊  " + Day }, window.PatientProjects());
        }

        [Fact]
        public void TheFirstProjectIsReopenedBySearchAndSwitchedInThePatientPane()
        {
            window.NewProject();
            window.PlaceAll();
            // Sets the conclusion so the reopened project can be checked for it.
            Ui.Run(() => MainWindow.Find<TextBox>(window.Form.ResultArea).Text = "骨性I类");
            // Result rows taken now must match the rows rebuilt after reopening.
            var results = window.ResultRows();
            string patient = window.SaveToNewPatient("第一次");
            string firstId = window.Context.CurProject.Id;
            window.NewProject();
            window.PlaceAll(3);
            // AnswerSave saves into the current patient, here as that patient's second project.
            window.Menu("保存", () => MainWindow.AnswerSave("第二次"));

            window.NewProject();
            window.Menu("搜索", () =>
            {
                // Searching with a project open first asks whether to save; No skips saving.
                Ui.AnswerMessage(DialogResult.No, MainWindow.SaveQuestion);
                MainWindow.AnswerSearch(patient, string.Empty, "第一次");
            });

            Assert.Equal(firstId, window.Context.CurProject.Id);
            // The patient pane's list selects the reopened project's entry.
            Assert.Equal("第一次  " + Day, Ui.Get(() => MainWindow.Find<ListBox>(window.Form.PatientArea).Text));
            Assert.NotNull(Ui.Get(() => window.Form.Canvas.BackgroundImage));
            // Every landmark of the first project was placed, so nothing is asked for next.
            Assert.Null(window.Landmarks().Item2);
            Assert.Equal(results, window.ResultRows());
            Assert.Equal("骨性I类", Ui.Get(() => MainWindow.Find<TextBox>(window.Form.ResultArea).Text));
            Assert.Equal(10, window.Context.CurProject.Mapper.LengthByMillimetre);
            var stored = MainWindow.Stored(u =>
            {
                ICephProject p = u.ProjectRepository.FindById(firstId);
                return Tuple.Create(p.Points.Count, p.Mapper.LengthByMillimetre, p.Result.Conclusion, p.Image.Image.Width);
            });
            // The database holds all 22 landmarks, a 10 mm ruler, the conclusion and the
            // 800-pixel-wide image.
            Assert.Equal(Tuple.Create(22, 10, "骨性I类", 800), stored);

            // Picking the other project in the pane loads its 3 points, so Or, the fourth
            // landmark, is asked for next.
            window.PickProject("第二次");
            Assert.Equal("第二次", window.Context.CurProject.Name);
            Assert.Equal(3, window.Context.CurProject.Points.Count);
            Assert.Equal("Or", window.Landmarks().Item2);
        }

        [Fact]
        public void ThePatientIsEditedAndAnInvalidPhoneIsRefused()
        {
            window.NewProject();
            window.SaveToNewPatient("初诊");
            // Hovering over the patient area enables the edit button, as the next assert shows.
            window.Hover();
            Assert.True(Ui.Get(() => MainWindow.FindAll<ButtonBase>(window.Form.PatientArea).Single(r => r.Text == "编辑病人资料").Enabled));
            var messages = new List<string>();
            window.Press(window.Form.PatientArea, "编辑病人资料", () => Ui.Answer<EditPatientForm>(form =>
            {
                // A plus sign is not allowed in the phone, so the press is refused and the form
                // stays open.
                MainWindow.Type(form, "tel", "+86 138");
                Ui.AnswerMessage(DialogResult.OK, texts: messages);
                MainWindow.Push(form, "确定");
                Assert.True(form.Visible);
                // Digits, hyphens and spaces pass the phone check.
                MainWindow.Type(form, "tel", "010-8888 6666");
                MainWindow.Type(form, "age", "30");
                MainWindow.Push(form, "确定");
            }));

            Assert.Equal("电话只能包括数字、减号和空格!", messages.Single());
            string id = window.Context.CurPatient.Id;
            // Age is stored as a nullable int, here 30.
            Assert.Equal(Tuple.Create("010-8888 6666", (int?)30), MainWindow.Stored(u => Tuple.Create(u.PatientRepository.FindById(id).Telephone, u.PatientRepository.FindById(id).Age)));
            // The pane's labels are rebuilt with the new phone.
            Assert.Contains(Ui.Get(() => MainWindow.FindAll<Label>(window.Form.PatientArea).Select(r => r.Text).ToList()), r => r.Contains("电话：010-8888 6666"));
        }

        [Fact]
        public void TheSavedProjectIsRenamed()
        {
            window.NewProject();
            window.SaveToNewPatient("初诊");
            // Landmarks and a stage chosen since the save stay through the rename, unsaved.
            window.PlaceAll(2);
            // Set on the UI thread directly on the context, not through the combo box.
            Ui.Run(() => window.Context.DentitionStage = DentitionStage.Primary);
            window.Hover();
            window.Menu("修改保存名称", () => Ui.Answer<EditDataForm>(form =>
            {
                // The rename dialog opens with the project's current name.
                Assert.Equal("初诊", form.SaveName);
                MainWindow.Type(form, "saveName", "正畸前");
                MainWindow.Type(form, "maker", "李医生");
                MainWindow.Push(form, "确定");
            }));

            Assert.Equal("正畸前", window.Context.CurProject.Name);
            Assert.Equal(new[] { "正畸前  " + Day }, window.PatientProjects());
            string id = window.Context.CurProject.Id;
            // The new name and maker reach the database at once.
            Assert.Equal(Tuple.Create("正畸前", "李医生"), MainWindow.Stored(u => Tuple.Create(u.ProjectRepository.FindById(id).Name, u.ProjectRepository.FindById(id).CreateDoc)));
            Assert.Equal(2, window.Context.CurProject.Points.Count);
            Assert.Equal(DentitionStage.Primary, window.Context.CurProject.Stage);
            window.Menu("保存");
            // The two landmarks placed after the first save reach the database only through this
            // explicit save.
            Assert.Equal(2, MainWindow.Stored(u => u.ProjectRepository.FindById(id).Points.Count));
        }

        [Fact]
        public void ClosingWithChangesSavesOnYesThroughTheSaveDialogKeepsThemOnCancelAndDropsThemOnNo()
        {
            window.NewProject();
            window.PlaceAll(2);
            string patient = MainWindow.NewPatientName();
            // Yes opens the save dialog. It is answered with a project name and a new patient,
            // whose own dialog AnswerPatient fills in, and then the window may close.
            Assert.True(Closing(DialogResult.Yes, () => MainWindow.AnswerSave("关闭前", "新建病人", () => MainWindow.AnswerPatient(patient, "13800001111"))));
            string id = window.Context.CurProject.Id;
            Assert.Equal(Tuple.Create("关闭前", 2), MainWindow.Stored(u => Tuple.Create(u.ProjectRepository.FindById(id).Name, u.ProjectRepository.FindById(id).Points.Count)));

            window.PlaceAll(1);
            // Cancel keeps the third, unsaved point in memory.
            Assert.False(Closing(DialogResult.Cancel));
            Assert.Equal(3, window.Context.CurProject.Points.Count);
            Assert.True(Closing(DialogResult.No));
            // No closes without saving, so the database still holds 2 points.
            Assert.Equal(2, MainWindow.Stored(u => u.ProjectRepository.FindById(id).Points.Count));
        }

        [Fact]
        public void AProjectNeedsAPatientAndANameUniqueAmongThePatientsProjectsThatARenameMayKeep()
        {
            window.NewProject();
            // As at the first save after the start: no patient is offered.
            Ui.Run(() => typeof(TelsaDex.BLL.Context).GetField("prePatientId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(window.Context, null));
            var messages = new List<string>();
            window.Menu("保存", () => Ui.Answer<SaveDataForm>(form =>
            {
                // The name box takes 20 characters and the maker box 8.
                Assert.Equal(20, ((TextBox)form.Controls["saveName"]).MaxLength);
                Assert.Equal(8, ((TextBox)form.Controls["maker"]).MaxLength);
                Ui.AnswerMessage(DialogResult.OK, texts: messages);
                // The first press is refused for the missing patient. After a blank name is typed,
                // the second press is refused for the empty name.
                MainWindow.Push(form, "保存");
                MainWindow.Type(form, "saveName", " ");
                Ui.AnswerMessage(DialogResult.OK, texts: messages);
                MainWindow.Push(form, "保存");
                // Cancel closes the dialog without saving, so the project keeps no name.
                MainWindow.Push(form, "取消");
            }));
            Assert.Equal(new[] { "患者不能为空！", "测量结果名称不能为空！" }, messages);
            Assert.Null(window.Context.CurProject.Name);

            string patient = window.SaveToNewPatient("甲");
            window.NewProject();
            // After one save the next save offers the same patient, so AnswerSave needs no patient
            // choice.
            window.Menu("保存", () => MainWindow.AnswerSave("乙"));
            Assert.Equal(patient, window.Context.CurPatient.Name);
            messages.Clear();
            window.Hover();
            window.Menu("修改保存名称", () => Ui.Answer<EditDataForm>(form =>
            {
                Assert.Equal(20, ((TextBox)form.Controls["saveName"]).MaxLength);
                Assert.Equal(8, ((TextBox)form.Controls["maker"]).MaxLength);
                // The name of another project of the same patient is refused.
                MainWindow.Type(form, "saveName", "甲");
                Ui.AnswerMessage(DialogResult.OK, texts: messages);
                MainWindow.Push(form, "确定");
                // After trimming, "乙 " equals the project's own name, so a rename may keep it.
                MainWindow.Type(form, "saveName", "乙 ");
                MainWindow.Push(form, "确定");
            }));
            Assert.Equal("当前测量名称已存在，请输入其他名称！", messages.Single());
            Assert.Equal("乙", window.Context.CurProject.Name);
        }

        [Fact]
        public void APatientNeedsANameAndAPhoneAndTheAgeTakesOnlyAPositiveNumber()
        {
            window.NewProject();
            window.SaveToNewPatient("初诊");
            window.Hover();
            var messages = new List<string>();
            var ages = new List<string>();
            window.Press(window.Form.PatientArea, "编辑病人资料", () => Ui.Answer<EditPatientForm>(form =>
            {
                // Maximum lengths of name, age, phone and memo, in that order.
                Assert.Equal(new[] { 8, 3, 16, 30 }, new[] { "name", "age", "tel", "memo" }.Select(r => ((TextBox)form.Controls[r]).MaxLength));
                // Each attempt is typed into the age box and the text it keeps is recorded. Traced
                // from the asserts: "abc" and "0" leave the earlier value 12, "+7" becomes 7, "-3"
                // leaves 7, and "012" becomes 12.
                foreach (var age in new[] { "abc", "0", "+7", "-3", "012" })
                {
                    MainWindow.Type(form, "age", age);
                    ages.Add(form.Controls["age"].Text);
                }
                // A blank name is refused first. After a real name, a blank phone is refused, and
                // Cancel then leaves the stored patient unchanged.
                MainWindow.Type(form, "name", "  ");
                Ui.AnswerMessage(DialogResult.OK, texts: messages);
                MainWindow.Push(form, "确定");
                MainWindow.Type(form, "name", "改名");
                MainWindow.Type(form, "tel", " ");
                Ui.AnswerMessage(DialogResult.OK, texts: messages);
                MainWindow.Push(form, "确定");
                MainWindow.Push(form, "取消");
            }));

            Assert.Equal(new[] { "12", "12", "7", "7", "12" }, ages);
            Assert.Equal(new[] { "名字不能为空！", "电话不能为空！" }, messages);
            string id = window.Context.CurPatient.Id;
            Assert.NotEqual("改名", MainWindow.Stored(u => u.PatientRepository.FindById(id).Name));
        }

        [Fact]
        public void TheSearchChecksThePhoneTellsWhenNothingMatchesAndOpensOnlyAProject()
        {
            window.NewProject();
            string patient = window.SaveToNewPatient("初诊");
            string id = window.Context.CurProject.Id;
            window.NewProject();
            var messages = new List<string>();
            var okEnabled = new List<bool>();
            window.Menu("搜索", () =>
            {
                Ui.AnswerMessage(DialogResult.No, MainWindow.SaveQuestion);
                Ui.Answer<SearchPatientProjectForm>(form =>
                {
                    Assert.Equal(new[] { 8, 16 }, new[] { "patientName", "tel" }.Select(r => ((TextBox)form.Controls[r]).MaxLength));
                    // The patient name box takes 8 characters and the phone box 16.
                    MainWindow.Type(form, "tel", "13a");
                    // A phone with a letter is refused before any search runs.
                    Ui.AnswerMessage(DialogResult.OK, texts: messages);
                    MainWindow.Push(form, "搜索");
                    MainWindow.Type(form, "tel", string.Empty);
                    MainWindow.Type(form, "patientName", "无此人");
                    // An unknown name brings a no-match message; the search by the real name then
                    // lists the patient.
                    Ui.AnswerMessage(DialogResult.OK, texts: messages);
                    MainWindow.Push(form, "搜索");
                    MainWindow.Type(form, "patientName", patient);
                    MainWindow.Push(form, "搜索");
                    Button ok = MainWindow.FindAll<Button>(form).Single(r => r.Text == "确定");
                    // Choosing the patient row leaves OK disabled, and choosing its project
                    // enables it, so only a project can be opened.
                    MainWindow.Pick(form, patient);
                    okEnabled.Add(ok.Enabled);
                    MainWindow.Pick(form, "初诊");
                    okEnabled.Add(ok.Enabled);
                    MainWindow.Push(form, "确定");
                });
            });

            Assert.Equal(new[] { "电话只能包括数字、减号和空格!", "没有检索到对应患者，请更改检索条件再次尝试。" }, messages);
            Assert.Equal(new[] { false, true }, okEnabled);
            // OK opens the chosen project.
            Assert.Equal(id, window.Context.CurProject.Id);
        }

        /// <summary>
        /// Whether the window would close, the save question answered so.
        /// </summary>
        private bool Closing(DialogResult answer, Action arm = null)
        {
            var args = new FormClosingEventArgs(CloseReason.UserClosing, false);
            Ui.Run(() =>
            {
                Ui.AnswerMessage(answer, MainWindow.SaveQuestion);
                arm?.Invoke();
                typeof(Form).GetMethod("OnFormClosing", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(window.Form, new object[] { args });
            });
            return !args.Cancel;
        }
    }
}
