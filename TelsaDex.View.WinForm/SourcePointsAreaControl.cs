/*
 * Pane listing the given point metas by their Text. The presenter replaces the whole list through
 * Points and marks one by setting SelectedPointName.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TelsaDex.Model;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// The landmarks of the current prototype in the order they are placed, the next one marked.
    /// </summary>
    public class SourcePointsAreaControl : PaneControl, ISourcePointsAreaView
    {
        private readonly ListBox points = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Text" };

        public SourcePointsAreaControl()
        {
            Controls.Add(points);
            Controls.Add(new Label { Text = "定点", Dock = DockStyle.Top, Height = 18 });
        }

        public IList<IPointMeta> Points
        {
            set
            {
                points.Items.Clear();
                points.Items.AddRange(value.Cast<object>().ToArray());
            }
        }

        public string SelectedPointName
        {
            // Selects the first point whose Text equals the name; a name with no match clears the
            // selection.
            set { points.SelectedItem = points.Items.Cast<IPointMeta>().FirstOrDefault(r => r.Text == value); }
        }
    }
}
