/*
 * Edits a clinic in four text boxes. Setting ClinicInfo fills them and keeps the id; reading it
 * builds a fresh object from the boxes and that id, so the caller sees the edits only by reading
 * the property back. On accept, the telephone text goes to Check together with CheckNumber, and
 * Accepted(OK) runs only if that returns true. IsReadOnly locks the boxes and the accept button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelsaDex.Model;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// The clinic's name, telephone, address and web site, printed on the report.
    /// </summary>
    public class EditClinicInfoForm : ViewForm, IEditClinicInfoView
    {
        private readonly TextBox name = new TextBox { Location = new Point(90, 20), Width = 300 };
        private readonly TextBox tel = new TextBox { Location = new Point(90, 55), Width = 300 };
        private readonly TextBox address = new TextBox { Location = new Point(90, 90), Width = 300 };
        private readonly TextBox web = new TextBox { Location = new Point(90, 125), Width = 300 };
        /// <summary>
        /// Carried from the clinic that was set into every copy the getter builds; null when a null
        /// clinic was set.
        /// </summary>
        private string id;

        public EditClinicInfoForm()
        {
            Text = "诊所信息";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(420, 210);
            AddLabel("名称", 20, 20);
            AddLabel("电话", 20, 55);
            AddLabel("地址", 20, 90);
            AddLabel("网址", 20, 125);
            Controls.AddRange(new Control[] { name, tel, address, web });
            AddDialogButtons(accept: () => Check(CheckNumber, tel.Text) && Accepted(OK));
        }

        /// <summary>
        /// Set: the clinic shown; get: a copy with the texts as edited (never null).
        /// </summary>
        public IClinic ClinicInfo
        {
            get { return new ClinicFields { Id = id, Name = name.Text, Telephone = tel.Text, Address = address.Text, Web = web.Text }; }
            set
            {
                // A null clinic clears the id and all four boxes.
                id = value?.Id;
                name.Text = value?.Name ?? string.Empty;
                tel.Text = value?.Telephone ?? string.Empty;
                address.Text = value?.Address ?? string.Empty;
                web.Text = value?.Web ?? string.Empty;
            }
        }

        /// <summary>
        /// Each limit applies only to typing into that box; MaxLength does not cut text that is set
        /// in code.
        /// </summary>
        public int NameMaxLength { set { name.MaxLength = value; } }
        public int TelMaxLength { set { tel.MaxLength = value; } }
        public int AddressMaxLength { set { address.MaxLength = value; } }
        public int WebMaxLength { set { web.MaxLength = value; } }

        public bool IsReadOnly
        {
            set
            {
                // Disabling the accept button as well keeps a read-only dialog from being
                // confirmed with it.
                name.ReadOnly = tel.ReadOnly = address.ReadOnly = web.ReadOnly = value;
                ((Control)AcceptButton).Enabled = !value;
            }
        }

        public event EventHandler<CheckEventArgs<string>> CheckNumber;
        public event EventHandler OK;

        /// <summary>
        /// A plain holder for the copy that the getter builds.
        /// </summary>
        private class ClinicFields : IClinic
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string Telephone { get; set; }
            public string Address { get; set; }
            public string Web { get; set; }
        }
    }
}
