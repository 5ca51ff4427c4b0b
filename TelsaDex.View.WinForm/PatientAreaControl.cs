/*
 * Shows the current patient's details and every project of all that patient's solutions, oldest
 * first, in two lists: one where picking a project switches to it, and a drop-down of projects to
 * compare with. The presenter pushes the patient, the selected id and renamed projects in through
 * setters, and the control raises events back. The updating flag mutes the project list's
 * selection handler while the control changes the list itself, so only a user's pick asks
 * CanChangeProject and then raises ChangeProject. selectedId holds the last accepted project,
 * which a vetoed change restores.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TelsaDex.Model;
using TelsaDex.Util.Widget;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// The current patient and the projects of that patient: switch to one, or compare the current
    /// one with another.
    /// </summary>
    public class PatientAreaControl : PaneControl, IPatientAreaView
    {
        private readonly Label patientInfo = new Label { Dock = DockStyle.Top, Height = 60 };
        private readonly ListBox projects = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Text", ValueMember = "Id" };
        private readonly ComboBox compareWith = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Text", ValueMember = "Id" };
        private readonly DisableColorCustButton editPatient = new DisableColorCustButton { Text = "编辑病人资料", Dock = DockStyle.Top, Height = 28, Enabled = false };
        private readonly DisableColorCustButton compare = new DisableColorCustButton { Text = "对比", Dock = DockStyle.Top, Height = 28 };
        private bool updating;
        private string selectedId = string.Empty;

        public PatientAreaControl()
        {
            Controls.Add(projects);
            Controls.Add(new Label { Text = "项目", Dock = DockStyle.Top, Height = 18 });
            Controls.Add(compare);
            Controls.Add(compareWith);
            Controls.Add(new Label { Text = "对比项目", Dock = DockStyle.Top, Height = 18 });
            Controls.Add(editPatient);
            Controls.Add(patientInfo);

            editPatient.Click += (s, e) => EditPatientInfo?.Invoke(this, EventArgs.Empty);
            compare.Click += (s, e) => CompareData?.Invoke(this, EventArgs.Empty);
            projects.SelectedIndexChanged += Projects_SelectedIndexChanged;
        }

        /// <summary>
        /// List entry whose Text is shown and whose Id names the project; each list gets its own
        /// instances from NewItem.
        /// </summary>
        private class ProjectItem
        {
            public string Id { get; set; }
            public string Text { get; set; }
        }

        private void Projects_SelectedIndexChanged(object sender, EventArgs e)
        {
            var item = projects.SelectedItem as ProjectItem;
            // Skips changes the control makes itself, a cleared selection, and picking again the
            // project that is already current.
            if (updating || item == null || item.Id == selectedId)
            {
                return;
            }
            // Obj starts true, so with no handler, or with handlers that leave it alone, the
            // switch goes ahead; a handler sets it false to veto.
            var check = new CheckEventArgs<bool> { Obj = true };
            CanChangeProject?.Invoke(this, check);
            if (!check.Obj)
            {
                // A veto puts the list back on the accepted project; Select sets updating, so this
                // does not run the check again.
                Select(selectedId);
                return;
            }
            // Stored before ChangeProject is raised, so a handler that reads SelectedID already
            // gets the new id.
            selectedId = item.Id;
            ChangeProject?.Invoke(this, EventArgs.Empty);
        }

        private static ProjectItem NewItem(ICephProject project)
        {
            // The shown text is the name, two spaces, then the creation date formatted as
            // yyyy-MM-dd.
            return new ProjectItem { Id = project.Id, Text = project.Name + "  " + project.CreateDate.ToString("yyyy-MM-dd") };
        }

        private static void Rename(System.Collections.IList items, ICephProject project)
        {
            // Every entry with the project's id is replaced by a fresh item, not only the first,
            // so the list shows the new name.
            for (int i = 0; i < items.Count; i++)
            {
                if (((ProjectItem)items[i]).Id == project.Id)
                {
                    items[i] = NewItem(project);
                }
            }
        }

        private void Select(string id)
        {
            updating = true;
            // An id that matches no item gives null, which clears the selection; updating keeps
            // this from reaching the veto check.
            projects.SelectedItem = projects.Items.Cast<ProjectItem>().FirstOrDefault(r => r.Id == id);
            updating = false;
        }

        public IPatient CurPatient
        {
            set
            {
                // Both lists are rebuilt with updating set, so clearing and refilling them raise
                // no project change; selectedId is kept, and nothing is selected until SelectedID
                // is set.
                updating = true;
                projects.Items.Clear();
                compareWith.Items.Clear();
                if (value == null)
                {
                    patientInfo.Text = string.Empty;
                }
                else
                {
                    patientInfo.Text = string.Format("病人：{0}   {1}   {2}岁\n电话：{3}（{4}）", value.Name, value.Sex.GetDescription(),
                        value.Age, value.Telephone, value.TelType.GetDescription());
                    // Projects of all solutions are flattened and ordered by creation date, and
                    // each one gets an item in both lists.
                    foreach (var project in value.Solutions.SelectMany(r => r.Projects).OrderBy(r => r.CreateDate))
                    {
                        projects.Items.Add(NewItem(project));
                        compareWith.Items.Add(NewItem(project));
                    }
                }
                updating = false;
            }
        }

        public string SelectedID
        {
            get { return selectedId; }
            // Null is stored as an empty string; an id with no matching item clears the list's
            // selection.
            set { selectedId = value ?? string.Empty; Select(selectedId); }
        }

        public string CompareID
        {
            // Empty when nothing is chosen in the drop-down.
            get { return (compareWith.SelectedItem as ProjectItem)?.Id ?? string.Empty; }
        }

        public bool CanEditPatient
        {
            set { editPatient.Enabled = value; }
        }

        public ICephProject CurProjectName
        {
            set
            {
                updating = true;
                Rename(projects.Items, value);
                Rename(compareWith.Items, value);
                // After the items are replaced, the accepted project is put back as the list's
                // selection, with updating still set.
                Select(selectedId);
                updating = false;
            }
        }

        public event EventHandler EditPatientInfo;
        public event EventHandler CompareData;
        public event EventHandler ChangeProject;
        /// <summary>
        /// Raised before a user's switch; a handler vetoes it by setting Obj to false.
        /// </summary>
        public event EventHandler<CheckEventArgs<bool>> CanChangeProject;
    }
}
