/*
 * A fixed dialog with two text boxes that the caller fills and reads back through SaveName and
 * Maker. On accept, the name text goes to Check together with CheckSaveName, and Accepted(OK) runs
 * only if that returns true; the maker is not passed to any check.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// A new name and maker for the saved project.
    /// </summary>
    public class EditDataForm : ViewForm, IEditDataView
    {
        private readonly TextBox saveName = new TextBox { Name = "saveName", Location = new Point(90, 20), Width = 230 };
        private readonly TextBox maker = new TextBox { Name = "maker", Location = new Point(90, 50), Width = 230 };

        public EditDataForm()
        {
            Text = "修改保存名称";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(345, 130);
            AddLabel("名称", 20, 20);
            AddLabel("制作者", 20, 50);
            Controls.Add(saveName);
            Controls.Add(maker);
            AddDialogButtons(accept: () => Check(CheckSaveName, saveName.Text) && Accepted(OK));
        }

        /// <summary>
        /// Reads the box directly, so the value is whatever was typed, untrimmed.
        /// </summary>
        public string SaveName { get { return saveName.Text; } set { saveName.Text = value; } }

        public string Maker { get { return maker.Text; } set { maker.Text = value; } }

        /// <summary>
        /// Limits only typing; a longer SaveName set in code stays as it was set.
        /// </summary>
        public int NameMaxLength { set { saveName.MaxLength = value; } }

        public int MakerMaxLength { set { maker.MaxLength = value; } }

        public event EventHandler<CheckEventArgs<string>> CheckSaveName;

        /// <summary>
        /// This dialog shows no patient, so nothing asks about one.
        /// </summary>
        event EventHandler<CheckEventArgs<string>> IEditDataView.CheckPatientName { add { } remove { } }

        public event EventHandler OK;
    }
}
