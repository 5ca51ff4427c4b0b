using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.Unity;
using TelsaDex.Model;
using TelsaDex.View.WinForm;

namespace TelsaDex.Tests
{
    /// <summary>
    /// The project dialogs: saving, searching, editing the patient and renaming.
    /// </summary>
    internal partial class MainWindow
    {
        private static int patients;

        /// <summary>
        /// A patient name no other test uses (at most the 8 characters the dialog takes).
        /// </summary>
        public static string NewPatientName()
        {
            return "病人" + (++patients) + Guid.NewGuid().ToString("N").Substring(0, 3);
        }

        /// <summary>
        /// Types the text into the dialog's box of that name.
        /// </summary>
        public static void Type(Form form, string box, string text)
        {
            form.Controls[box].Text = text;
        }

        /// <summary>
        /// Clicks the dialog's button of that text.
        /// </summary>
        public static void Push(Form form, string text)
        {
            ((Button)FindAll<ButtonBase>(form).Single(r => r.Text == text)).PerformClick();
        }

        /// <summary>
        /// Answers the save dialog: a patient through its button of that text (the arm answers the
        /// dialog that button opens; null: the patient shown is kept), then the name and maker.
        /// </summary>
        public static void AnswerSave(string projectName, string patientButton = null, Action arm = null)
        {
            Ui.Answer<SaveDataForm>(form =>
            {
                if (patientButton != null)
                {
                    arm?.Invoke();
                    Push(form, patientButton);
                }
                Type(form, "saveName", projectName);
                Type(form, "maker", "王医生");
                Push(form, "保存");
            });
        }

        public static void AnswerPatient(string name, string tel)
        {
            Ui.Answer<EditPatientForm>(form =>
            {
                Type(form, "name", name);
                Type(form, "age", "12");
                Type(form, "tel", tel);
                Push(form, "确定");
            });
        }

        /// <summary>
        /// Searches by name (or telephone), then picks the row that shows the text.
        /// </summary>
        public static void AnswerSearch(string name, string tel, string row)
        {
            Ui.Answer<SearchPatientProjectForm>(form =>
            {
                Type(form, "patientName", name);
                Type(form, "tel", tel);
                Push(form, "搜索");
                Pick(form, row);
                Push(form, "确定");
            });
        }

        public static void Pick(SearchPatientProjectForm form, string row)
        {
            var grid = Find<DoubleBufferGrid>(form);
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells.Cast<DataGridViewCell>().Any(c => Equals(c.Value, row))).Cells[0];
        }

        /// <summary>
        /// Saves the open new project to a new patient (a new name and a telephone).
        /// </summary>
        public string SaveToNewPatient(string projectName)
        {
            string patient = NewPatientName();
            Menu("保存", () => AnswerSave(projectName, "新建病人", () => AnswerPatient(patient, "138 0000-1111")));
            return patient;
        }

        /// <summary>
        /// Moves the mouse over the image, as a user does after a dialog closes (the window's
        /// commands follow the project's state on the canvas's next event).
        /// </summary>
        public void Hover()
        {
            Mouse("MouseMove", new System.Drawing.Point(20, 20), MouseButtons.None);
        }

        /// <summary>
        /// The patient pane's project list as shown.
        /// </summary>
        public List<string> PatientProjects()
        {
            return Ui.Get(() => Find<ListBox>(Form.PatientArea).Items.Cast<object>().Select(r => Find<ListBox>(Form.PatientArea).GetItemText(r)).ToList());
        }

        /// <summary>
        /// Picks a project in the patient pane's list as the user does.
        /// </summary>
        public void PickProject(string name, Action arm = null)
        {
            Ui.Run(() =>
            {
                arm?.Invoke();
                var list = Find<ListBox>(Form.PatientArea);
                list.SelectedIndex = list.Items.Cast<object>().ToList().FindIndex(r => list.GetItemText(r).StartsWith(name + " "));
            });
        }

        /// <summary>
        /// Reads what the database holds, through a unit of work of its own.
        /// </summary>
        public static T Stored<T>(Func<IUnitOfWork, T> read)
        {
            return Ui.Get(() =>
            {
                using (var unitOfWork = Container.Resolve<IUnitOfWork>())
                {
                    return read(unitOfWork);
                }
            });
        }
    }
}
