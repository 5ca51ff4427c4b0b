/*
 * Search dialog. The name and telephone are checked by the presenter, then Search is raised and
 * the presenter fills SearchResult. Each patient becomes a bold row followed by one row per
 * project of all its solutions, oldest first. Every row's Tag holds a tuple of the patient's id
 * and the project's id. SelectedInfo turns the selected row into that tuple, filtered by
 * IsAllRowCanBeSelected, and OK is enabled only while it is non-null.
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
    /// Finds patients by name or telephone and lists each with its projects below it; a project
    /// (or, when all rows can be picked, a patient) is picked.
    /// </summary>
    public class SearchPatientProjectForm : ViewForm, ISearchPatientProjectView
    {
        private readonly TextBox patientName = new TextBox { Name = "patientName", Location = new Point(60, 15), Width = 120 };
        private readonly TextBox tel = new TextBox { Name = "tel", Location = new Point(235, 15), Width = 150 };
        private readonly Button search = new Button { Text = "搜索", Location = new Point(400, 14) };
        private readonly DoubleBufferGrid grid = new DoubleBufferGrid
        {
            Location = new Point(12, 50),
            Size = new Size(656, 300),
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
            ReadOnly = true,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AllowUserToResizeRows = false,
            RowHeadersVisible = false,
            MultiSelect = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
            BackgroundColor = SystemColors.Window
        };
        private readonly Button ok;
        private readonly Font bold;
        private bool allRows;

        public SearchPatientProjectForm()
        {
            Text = "搜索";
            ClientSize = new Size(680, 400);
            AddLabel("姓名", 20, 15);
            AddLabel("电话", 195, 15);
            // FillWeight gives each column its share of the width. These weights sum to 610, so
            // the name column gets 90/610 of it.
            var widths = new[] { 90, 40, 40, 120, 120, 70, 130 };
            var columns = new[] { "姓名", "性别", "年龄", "电话", "测量项目", "制作者", "创建日期" };
            for (int i = 0; i < columns.Length; i++)
            {
                // Columns.Add returns the new column's index, which is used to set its weight;
                // widths and columns pair up by index, so both arrays must stay the same length.
                grid.Columns[grid.Columns.Add(columns[i], columns[i])].FillWeight = widths[i];
            }
            // One bold font, built from the grid's, is shared by all patient rows.
            bold = new Font(grid.Font, FontStyle.Bold);
            Controls.AddRange(new Control[] { patientName, tel, search, grid });
            search.Click += (s, e) =>
            {
                // The name-and-telephone pair is checked before the telephone number alone; a
                // refusal shows its message, and no search is raised.
                if (Check(CheckNameTel, Tuple.Create(patientName.Text, tel.Text)) && Check(CheckNumber, tel.Text))
                {
                    Search?.Invoke(this, EventArgs.Empty);
                }
            };
            // No check of its own: OK raises the OK event and closes with an OK result.
            ok = AddDialogButtons(accept: () => Accepted(OK));
            ok.Enabled = false;
            // Enter runs the search instead of OK, replacing the AcceptButton that
            // AddDialogButtons set.
            AcceptButton = search;
            grid.SelectionChanged += (s, e) => ok.Enabled = SelectedInfo != null;
            // PerformClick does nothing while OK is disabled, so double-clicking a row that cannot
            // be picked leaves the dialog open.
            grid.CellDoubleClick += (s, e) => ok.PerformClick();
        }

        public IList<IPatient> SearchResult
        {
            set
            {
                grid.Rows.Clear();
                foreach (var patient in value)
                {
                    // Age may be missing, in which case the cell stays empty.
                    int row = grid.Rows.Add(patient.Name, patient.Sex.GetDescription(), patient.Age?.ToString(), patient.Telephone);
                    grid.Rows[row].Tag = Tuple.Create(patient.Id, (string)null);
                    grid.Rows[row].DefaultCellStyle.Font = bold;
                    foreach (var project in patient.Solutions.SelectMany(r => r.Projects).OrderBy(r => r.CreateDate))
                    {
                        // Project rows leave the four patient cells empty and fill the project,
                        // maker and date columns.
                        row = grid.Rows.Add(null, null, null, null, project.Name, project.CreateDoc, project.CreateDate.ToString("yyyy-MM-dd HH:mm"));
                        grid.Rows[row].Tag = Tuple.Create(patient.Id, project.Id);
                    }
                }
                // No row starts selected, and OK is disabled until a pickable row is chosen.
                grid.ClearSelection();
                ok.Enabled = false;
            }
        }

        public string PatientName { get { return patientName.Text; } }

        public string Tel { get { return tel.Text; } }

        public int NameMaxLength { set { patientName.MaxLength = value; } }

        public int TelMaxLength { set { tel.MaxLength = value; } }

        /// <summary>
        /// False: only the project rows can be picked, not the patient rows above them.
        /// </summary>
        public bool IsAllRowCanBeSelected { set { allRows = value; } }

        /// <summary>
        /// The patient's id and the project's id (null on a patient row) of the picked row.
        /// </summary>
        public Tuple<string, string> SelectedInfo
        {
            get
            {
                var info = grid.SelectedRows.Count == 0 ? null : grid.SelectedRows[0].Tag as Tuple<string, string>;
                // The result is null when nothing is selected, when the Tag is not a tuple, or on
                // a patient row while only projects may be picked. For example, a patient row
                // gives (patient id, null), which is returned only when allRows is true.
                return info != null && (allRows || info.Item2 != null) ? info : null;
            }
        }

        public event EventHandler<CheckEventArgs<Tuple<string, string>>> CheckNameTel;
        public event EventHandler<CheckEventArgs<string>> CheckNumber;
        public event EventHandler Search;
        public event EventHandler OK;
    }
}
