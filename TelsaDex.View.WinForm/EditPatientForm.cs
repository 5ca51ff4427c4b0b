/*
 * Shows and edits one patient's name, sex, age, telephone with its owner, and memo, built entirely
 * in code. The presenter fills the form by assigning CurPatient and reads it back through the same
 * property. It sets length limits and read-only mode through the setter-only properties.
 * Validation runs through the Check events, and the dialog's accept button raises OK only after
 * the name and telephone checks pass.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Practices.Unity;
using TelsaDex.App;
using TelsaDex.Model;
using TelsaDex.Util.Widget;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// A patient's name, sex, age, telephone with whose it is, and a memo.
    /// </summary>
    public class EditPatientForm : ViewForm, IEditPatientInfoView
    {
        private readonly TextBox name = new TextBox { Name = "name", Location = new Point(90, 20), Width = 150 };
        /// <summary>
        /// Starts checked, so a new patient defaults to male until the user picks otherwise.
        /// </summary>
        private readonly DisableColorCustRadioButton male = new DisableColorCustRadioButton { Text = Sex.Male.GetDescription(), Location = new Point(90, 47), Size = new Size(60, 28), TextAlign = ContentAlignment.MiddleCenter, Checked = true };
        private readonly DisableColorCustRadioButton female = new DisableColorCustRadioButton { Text = Sex.Female.GetDescription(), Location = new Point(155, 47), Size = new Size(60, 28), TextAlign = ContentAlignment.MiddleCenter };
        private readonly TextBox age = new TextBox { Name = "age", Location = new Point(90, 80), Width = 50 };
        private readonly TextBox tel = new TextBox { Name = "tel", Location = new Point(90, 110), Width = 150 };
        /// <summary>
        /// DropDownList forbids typed text, so SelectedIndex always names one of the three items
        /// added below.
        /// </summary>
        private readonly ComboBox telType = new ComboBox { Location = new Point(250, 110), Width = 80, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox memo = new TextBox { Name = "memo", Location = new Point(90, 140), Size = new Size(240, 60), Multiline = true };
        private readonly Button ok;

        public EditPatientForm()
        {
            Text = "病人资料";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(355, 255);
            AddLabel("姓名", 20, 20);
            AddLabel("性别", 20, 50);
            AddLabel("年龄", 20, 80);
            AddLabel("岁", 145, 80);
            AddLabel("电话", 20, 110);
            AddLabel("备注", 20, 140);
            // The items stand in the order of TelphoneType's values.
            telType.Items.AddRange(new object[] { TelphoneType.Self.GetDescription(), TelphoneType.Father.GetDescription(), TelphoneType.Mother.GetDescription() });
            telType.SelectedIndex = 0;
            Controls.AddRange(new Control[] { name, male, female, age, tel, telType, memo });
            // The event is passed through a function so its handlers are read when typing is
            // checked. Handlers the presenter attaches after construction are therefore seen.
            CheckTyping(age, () => CheckNumber);
            // && stops at the first false, so a failed name check skips the telephone check and
            // never reaches Accepted(OK).
            ok = AddDialogButtons(accept: () => Check(CheckPatientName, name.Text) && Check(CheckTel, tel.Text) && Accepted(OK));
        }

        /// <summary>
        /// Gets a new patient that holds the values shown; the presenter copies them.
        /// </summary>
        public IPatient CurPatient
        {
            get
            {
                // Each get resolves a fresh instance from the container, so editing the returned
                // patient leaves the form untouched.
                IPatient patient = TelsaDexApp.GetMainContainer().Resolve<IPatient>();
                patient.Name = name.Text;
                // If neither button is checked, the patient is read as male.
                patient.Sex = female.Checked ? Sex.Female : Sex.Male;
                // Empty text gives null rather than 0; "35" parses to 35.
                patient.Age = age.Text.Length == 0 ? (int?)null : int.Parse(age.Text);
                patient.Telephone = tel.Text;
                // The index casts straight to the enum: index 2 gives TelphoneType.Mother.
                patient.TelType = (TelphoneType)telType.SelectedIndex;
                patient.Memo = memo.Text;
                return patient;
            }
            set
            {
                name.Text = value.Name ?? string.Empty;
                male.Checked = value.Sex == Sex.Male;
                // Both buttons are written, so a Sex that is neither value leaves both unchecked.
                female.Checked = value.Sex == Sex.Female;
                age.Text = value.Age?.ToString() ?? string.Empty;
                tel.Text = value.Telephone ?? string.Empty;
                // This is the reverse of the getter's cast and relies on the same item order.
                telType.SelectedIndex = (int)value.TelType;
                memo.Text = value.Memo ?? string.Empty;
            }
        }

        public int NameMaxLength { set { name.MaxLength = value; } }

        public int AgeMaxLength { set { age.MaxLength = value; } }

        public int TelMaxLength { set { tel.MaxLength = value; } }

        public int MemoMaxLength { set { memo.MaxLength = value; } }

        public bool IsReadOnly
        {
            set
            {
                // Text boxes become read-only rather than disabled, so their text stays
                // selectable.
                name.ReadOnly = age.ReadOnly = tel.ReadOnly = memo.ReadOnly = value;
                // The choice controls and the OK button are disabled instead; passing false undoes
                // both lines.
                male.Enabled = female.Enabled = telType.Enabled = ok.Enabled = !value;
            }
        }

        public event EventHandler<CheckEventArgs<string>> CheckPatientName;
        public event EventHandler<CheckEventArgs<string>> CheckTel;
        public event EventHandler<CheckEventArgs<string>> CheckNumber;
        public event EventHandler OK;
    }
}
