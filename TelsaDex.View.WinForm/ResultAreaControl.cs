/*
 * Result pane with three parts: a read-only grid of the measured items, a drop-down that picks
 * which dentition stage's norms they are compared with, and an editable conclusion. Setting Result
 * or SelectedStandardValue redraws the grid. The updating flag keeps a Conclusion set from code
 * from raising EditConclusion, so only the user's edits raise it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TelsaDex.Model;
using TelsaDex.Util.Widget;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// The measurements against the norms of the chosen dentition stage, and the conclusion.
    /// </summary>
    public class ResultAreaControl : PaneControl, IResultAreaView
    {
        private readonly DoubleBufferGrid grid = new DoubleBufferGrid
        {
            Dock = DockStyle.Fill,
            ReadOnly = true,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AllowUserToResizeRows = false,
            RowHeadersVisible = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
        };
        private readonly ComboBox stage = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox conclusion = new TextBox { Dock = DockStyle.Bottom, Multiline = true, Height = 90, ScrollBars = ScrollBars.Vertical };
        private IList<ICephResultItem> items = new List<ICephResultItem>();
        private bool updating;

        public ResultAreaControl()
        {
            grid.Columns.Add("item", "项目");
            grid.Columns.Add("norm", "标准值");
            grid.Columns.Add("value", "测量值");
            grid.Columns.Add("delta", "差值");
            grid.Columns.Add("mark", "异常");
            // The items stand in the order of DentitionStage's values.
            stage.Items.AddRange(new object[] { DentitionStage.Primary.GetDescription(), DentitionStage.Permanent.GetDescription() });
            Controls.Add(grid);
            Controls.Add(stage);
            Controls.Add(new Label { Text = "标准值", Dock = DockStyle.Top, Height = 18 });
            Controls.Add(new Label { Text = "结论", Dock = DockStyle.Bottom, Height = 18 });
            Controls.Add(conclusion);
            Controls.SetChildIndex(conclusion, Controls.Count - 1);

            // SelectionChangeCommitted fires only on the user's choice, not when SelectedIndex is
            // set from code, so setting SelectedStandardValue raises no event; this handler does
            // not redraw the grid either.
            stage.SelectionChangeCommitted += (s, e) => ChangeStandardValue?.Invoke(this, EventArgs.Empty);
            conclusion.TextChanged += (s, e) =>
            {
                if (!updating)
                {
                    EditConclusion?.Invoke(this, EventArgs.Empty);
                }
            };
        }

        private void ShowItems()
        {
            grid.Rows.Clear();
            foreach (var item in items)
            {
                // The norm depends on the stage chosen in the drop-down, so each redraw reads it
                // again.
                var norm = item.ItemMeta.GetExpectedValue(SelectedStandardValue);
                // The mark and red text appear only when there is a delta and the range is not
                // Normal. Less shows a down arrow, and any other non-normal range shows an up
                // arrow.
                bool outOfBand = item.Delta != null && item.ResultRange != ResultRange.Normal;
                int row = grid.Rows.Add(item.ItemMeta.Text,
                    norm == null ? string.Empty : norm.ToStringWithoutUnit(),
                    item.ActualValue == null ? string.Empty : item.ActualValue.ToStringWithoutUnitAndU(),
                    item.Delta == null ? string.Empty : item.Delta.ToStringWithoutUnitAndU_WithSymbol(),
                    outOfBand ? (item.ResultRange == ResultRange.Less ? "↓" : "↑") : string.Empty);
                if (outOfBand)
                {
                    grid.Rows[row].DefaultCellStyle.ForeColor = Color.Red;
                }
            }
            // Clears the selection so that no row is highlighted after a redraw.
            grid.ClearSelection();
        }

        public IList<ICephResultItem> Result
        {
            set
            {
                // Null becomes an empty list, which leaves the grid empty.
                items = value ?? new List<ICephResultItem>();
                ShowItems();
            }
        }

        public string Conclusion
        {
            get { return conclusion.Text; }
            set
            {
                // updating is set around the assignment so that the TextChanged handler skips
                // EditConclusion.
                updating = true;
                conclusion.Text = value;
                updating = false;
            }
        }

        public bool ConclusionEnabled { set { conclusion.Enabled = value; } }

        public bool DentitionStageEnabled { set { stage.Enabled = value; } }

        public DentitionStage SelectedStandardValue
        {
            // The drop-down's index maps straight onto the enum because its items were added in
            // the enum's order; for example, index 1 is Permanent.
            get { return (DentitionStage)stage.SelectedIndex; }
            set
            {
                stage.SelectedIndex = (int)value;
                ShowItems();
            }
        }

        public event EventHandler ChangeStandardValue;
        public event EventHandler EditConclusion;
    }
}
