/*
 * Lists relationships as check boxes, each carrying its relationship in Tag, and reads the ticked
 * ones back from those boxes. Ticking a box by hand raises CheckChanged; the SelectRelationships
 * setter sets the loading flag, so its own ticking raises no event. On accept, the number of
 * ticked boxes goes to Check together with CheckSelectNumber, and Accepted(OK) runs only if that
 * returns true.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TelsaDex.Model;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// The relationships of the custom prototype, ticked one by one, beside a sample picture of the
    /// landmarks they need.
    /// </summary>
    public class CustomPointsForm : ViewForm, ICustomPointsView
    {
        private readonly FlowLayoutPanel list = new FlowLayoutPanel
        {
            Location = new Point(12, 12), Size = new Size(230, 520), AutoScroll = true,
            FlowDirection = FlowDirection.TopDown, WrapContents = false, BorderStyle = BorderStyle.FixedSingle
        };
        private readonly PictureBox picture = new PictureBox { Location = new Point(254, 12), Size = new Size(380, 520), BorderStyle = BorderStyle.FixedSingle };
        /// <summary>
        /// True while the setter ticks boxes, so their CheckedChanged handlers stay silent.
        /// </summary>
        private bool loading;

        public CustomPointsForm()
        {
            Text = "自定义描点";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(646, 580);
            Controls.Add(list);
            Controls.Add(picture);
            AddDialogButtons(accept: () => Check(CheckSelectNumber, Boxes.Count(r => r.Checked)) && Accepted(OK));
        }

        /// <summary>
        /// Every check box in the list; InitRelationshipList adds no other kind of control.
        /// </summary>
        private IEnumerable<CheckBox> Boxes
        {
            get { return list.Controls.OfType<CheckBox>(); }
        }

        public IList<IRelationshipMetaSummary> SelectRelationships
        {
            get { return Boxes.Where(r => r.Checked).Select(r => (IRelationshipMetaSummary)r.Tag).ToList(); }
            set
            {
                loading = true;
                foreach (var box in Boxes)
                {
                    // Matches by Id, not by reference, so relationships taken from another list
                    // still tick the right boxes; a box whose Id is absent from value is unticked.
                    box.Checked = value.Any(r => r.Id == ((IRelationshipMetaSummary)box.Tag).Id);
                }
                loading = false;
            }
        }

        public Image ResultImage { set { picture.Image = value; } }

        public event EventHandler<CheckEventArgs<int>> CheckSelectNumber;
        public event EventHandler OK;
        public event EventHandler CheckChanged;

        public void InitRelationshipList(IEnumerable<IRelationshipMetaSummary> relationships)
        {
            // Clearing drops the old boxes and with them any selection, so SelectRelationships has
            // to be set after this call.
            list.Controls.Clear();
            foreach (var relationship in relationships)
            {
                var box = new CheckBox { Text = relationship.Text, Tag = relationship, AutoSize = true };
                box.CheckedChanged += (s, e) =>
                {
                    if (!loading)
                    {
                        CheckChanged?.Invoke(this, EventArgs.Empty);
                    }
                };
                list.Controls.Add(box);
            }
        }
    }
}
