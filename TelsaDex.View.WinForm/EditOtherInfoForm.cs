/*
 * Edits three defaults: a ruler length as text, a prototype chosen from the list given to
 * InitPrototype, and a dentition stage. The prototype box shows names only and maps back by index
 * into the stored list, so InitPrototype has to come before DefaultPrototype is set. The ruler box
 * is handed to CheckTyping with CheckNum, and on accept its text goes to Check together with
 * CheckRuler, and Accepted(OK) runs only if that returns true.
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
    /// What a new project starts with: the ruler's length, the prototype and the dentition stage.
    /// </summary>
    public class EditOtherInfoForm : ViewForm, IEditOtherInfoView
    {
        private readonly TextBox ruler = new TextBox { Location = new Point(120, 20), Width = 60 };
        private readonly ComboBox prototype = new ComboBox { Location = new Point(120, 55), Width = 120, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox stage = new ComboBox { Location = new Point(120, 90), Width = 120, DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// Runs parallel to the prototype box's items: index i in one is index i in the other.
        /// </summary>
        private IList<ICephPrototype> prototypes = new List<ICephPrototype>();

        public EditOtherInfoForm()
        {
            Text = "其他设置";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(300, 175);
            AddLabel("默认标尺长度", 20, 20);
            AddLabel("mm", 185, 20);
            AddLabel("默认分析方法", 20, 55);
            AddLabel("默认牙期", 20, 90);
            // The items stand in the order of DentitionStage's values.
            stage.Items.AddRange(new object[] { DentitionStage.Primary.GetDescription(), DentitionStage.Permanent.GetDescription() });
            Controls.AddRange(new Control[] { ruler, prototype, stage });
            CheckTyping(ruler, () => CheckNum);
            AddDialogButtons(accept: () => Check(CheckRuler, ruler.Text) && Accepted(OK));
        }

        public string DefaultRulerLength { get { return ruler.Text; } set { ruler.Text = value; } }

        public ICephPrototype DefaultPrototype
        {
            // No selection gives null.
            get { return prototype.SelectedIndex < 0 ? null : prototypes[prototype.SelectedIndex]; }
            // Matched by Id; an id not in the list gives index -1, which clears the selection.
            // E.g. with ids A and B, a value with id B selects index 1.
            set { prototype.SelectedIndex = prototypes.ToList().FindIndex(r => r.Id == value?.Id); }
        }

        public DentitionStage DefaultDentitionStage
        {
            get { return (DentitionStage)stage.SelectedIndex; }
            set { stage.SelectedIndex = (int)value; }
        }

        public int RulerMaxLength { set { ruler.MaxLength = value; } }

        public event EventHandler<CheckEventArgs<string>> CheckRuler;
        public event EventHandler<CheckEventArgs<string>> CheckNum;
        public event EventHandler OK;

        public void InitPrototype(IList<ICephPrototype> list)
        {
            prototypes = list;
            prototype.Items.Clear();
            // Only the names go into the box; DefaultPrototype reads back through the stored list
            // by index.
            prototype.Items.AddRange(list.Select(r => (object)r.Name).ToArray());
        }
    }
}
