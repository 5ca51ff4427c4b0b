/*
 * Save dialog that takes a project name, its maker and a patient. Name and maker are read and
 * written through properties. The patient is set by the presenter and shown as name, sex and
 * telephone; the two buttons only raise NewPatient or SearchPatient. On OK, the name and then the
 * patient's name go through the presenter's checks, and only when both pass is OK raised and the
 * dialog closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelsaDex.Model;
using TelsaDex.Util.Widget;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// The first save of a project: its name, its maker and its patient (a new one or one found by
    /// search).
    /// </summary>
    public class SaveDataForm : ViewForm, ISaveDataView
    {
        private readonly TextBox saveName = new TextBox { Name = "saveName", Location = new Point(90, 20), Width = 230 };
        private readonly TextBox maker = new TextBox { Name = "maker", Location = new Point(90, 50), Width = 230 };
        private readonly Label patientInfo = new Label { Location = new Point(90, 80), Size = new Size(230, 23), BorderStyle = BorderStyle.Fixed3D, TextAlign = ContentAlignment.MiddleLeft };
        private readonly DisableColorCustButton newPatient = new DisableColorCustButton { Text = "新建病人", Location = new Point(90, 110), Size = new Size(110, 28) };
        private readonly DisableColorCustButton searchPatient = new DisableColorCustButton { Text = "搜索病人", Location = new Point(210, 110), Size = new Size(110, 28) };
        /// <summary>
        /// Kept for the patient-name check on OK; the view has no getter for it.
        /// </summary>
        private IPatient patient;

        public SaveDataForm()
        {
            Text = "保存";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(345, 195);
            AddLabel("名称", 20, 20);
            AddLabel("制作者", 20, 50);
            AddLabel("病人", 20, 80);
            Controls.AddRange(new Control[] { saveName, maker, patientInfo, newPatient, searchPatient });
            newPatient.Click += (s, e) => NewPatient?.Invoke(this, EventArgs.Empty);
            searchPatient.Click += (s, e) => SearchPatient?.Invoke(this, EventArgs.Empty);
            // The checks run left to right and stop at the first refusal, which shows the
            // presenter's message and keeps the dialog open. With no patient set, the patient
            // check gets an empty string. Accepted raises OK and returns true, so the presenter
            // takes the values before the dialog closes.
            AddDialogButtons("保存", () => Check(CheckSaveName, saveName.Text) && Check(CheckPatientName, patient?.Name ?? string.Empty) && Accepted(OK));
        }

        public string SaveName { get { return saveName.Text; } set { saveName.Text = value; } }

        public string Maker { get { return maker.Text; } set { maker.Text = value; } }

        public IPatient Patient
        {
            set
            {
                patient = value;
                patientInfo.Text = value == null ? string.Empty
                    : string.Format("{0}  {1}  {2}", value.Name, value.Sex.GetDescription(), value.Telephone);
            }
        }

        /// <summary>
        /// MaxLength limits typing only, not text assigned through SaveName; the same holds for
        /// Maker.
        /// </summary>
        public int NameMaxLength { set { saveName.MaxLength = value; } }

        public int MakerMaxLength { set { maker.MaxLength = value; } }

        /// <summary>
        /// One flag enables or disables both patient buttons together.
        /// </summary>
        public bool CanSelectPatient { set { newPatient.Enabled = searchPatient.Enabled = value; } }

        public event EventHandler<CheckEventArgs<string>> CheckSaveName;
        public event EventHandler<CheckEventArgs<string>> CheckPatientName;
        public event EventHandler NewPatient;
        public event EventHandler SearchPatient;
        public event EventHandler OK;
    }
}
