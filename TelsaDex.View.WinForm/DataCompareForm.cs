/*
 * Shows a grid with one row per item, set against the expected values of the stage chosen in the
 * stage list. Callers fill the project list, the items and the stage through setters, and each
 * setter of items or stage rebuilds the whole grid; choosing a stage in the list only raises
 * ChangeStandardValue, so the grid follows once a handler sets SelectedStage. The first project
 * appears on a button that raises FirstValueSelect, the second is picked from (id, name) tuples,
 * and AfterShown fires after the form is shown.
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
    /// Two projects of one patient side by side, against the norms of the chosen stage.
    /// </summary>
    public class DataCompareForm : ViewForm, IDataCompareView
    {
        private readonly Label patient = new Label { Location = new Point(12, 12), Size = new Size(600, 20) };
        private readonly DisableColorCustButton first = new DisableColorCustButton { Location = new Point(90, 38), Size = new Size(220, 26) };
        /// <summary>
        /// Items are Tuple&lt;string, string&gt; of (id, name): DisplayMember Item2 shows the name,
        /// and SecondProjectID reads Item1.
        /// </summary>
        private readonly ComboBox second = new ComboBox { Location = new Point(400, 40), Width = 220, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Item2", ValueMember = "Item1" };
        private readonly ComboBox stage = new ComboBox { Location = new Point(700, 40), Width = 80, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly DoubleBufferGrid grid = new DoubleBufferGrid
        {
            Location = new Point(12, 74),
            Size = new Size(776, 480),
            ReadOnly = true,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            RowHeadersVisible = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
        };
        private readonly DisableColorCustButton print = new DisableColorCustButton { Text = "打印", Size = new Size(90, 26), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        private readonly DisableColorCustButton fusion = new DisableColorCustButton { Text = "图像融合", Size = new Size(90, 26), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        private IList<ICephResultCompareItem> items = new List<ICephResultCompareItem>();

        public DataCompareForm()
        {
            Text = "资料对比";
            ClientSize = new Size(800, 600);
            Controls.Add(patient);
            AddLabel("第一次：", 12, 40);
            Controls.Add(first);
            AddLabel("第二次：", 330, 40);
            Controls.Add(second);
            AddLabel("标准值：", 640, 40);
            Controls.Add(stage);
            foreach (var column in new[] { "项目", "标准值", "第一次", "第二次", "变化", "趋势" })
            {
                grid.Columns.Add(column, column);
            }
            Controls.Add(grid);
            // Print sits one button width plus a gap to the left of fusion: 800 - 2 × (90 + 12) =
            // 596, and fusion at 800 - 90 - 12 = 698; both stay anchored bottom-right when the
            // form is resized.
            print.Location = new Point(ClientSize.Width - 2 * (print.Width + 12), 564);
            fusion.Location = new Point(ClientSize.Width - fusion.Width - 12, 564);
            Controls.Add(print);
            Controls.Add(fusion);
            // The items stand in the order of DentitionStage's values, since SelectedStage maps
            // index and value by a cast.
            stage.Items.AddRange(new object[] { DentitionStage.Primary.GetDescription(), DentitionStage.Permanent.GetDescription() });

            first.Click += (s, e) => FirstValueSelect?.Invoke(this, EventArgs.Empty);
            // SelectionChangeCommitted fires only on the user's choice, not when SecondProjectID
            // or SelectedStage set the selection in code, so those setters raise no events.
            second.SelectionChangeCommitted += (s, e) => LastValueSelect?.Invoke(this, EventArgs.Empty);
            stage.SelectionChangeCommitted += (s, e) => ChangeStandardValue?.Invoke(this, EventArgs.Empty);
            print.Click += (s, e) => PrintResult?.Invoke(this, EventArgs.Empty);
            fusion.Click += (s, e) => ImageFusion?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            AfterShown?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A null quantity gives an empty cell.
        /// </summary>
        private static string ValueText(TelsaDex.Common.PhysicalQuantity.IQuantity quantity)
        {
            return quantity == null ? string.Empty : quantity.ToStringWithoutUnitAndU();
        }

        private void ShowItems()
        {
            grid.Rows.Clear();
            foreach (var item in items)
            {
                // The norm is looked up for each row at the current stage, which is why changing
                // the stage rebuilds the grid.
                var norm = item.ItemMeta.GetExpectedValue(SelectedStage);
                // The trend cell is empty when there is no delta or IsPositive is null; otherwise
                // true gives 接近标准 and false gives 远离标准.
                grid.Rows.Add(item.ItemMeta.Text, norm == null ? string.Empty : norm.ToStringWithoutUnit(),
                    ValueText(item.FirstValue), ValueText(item.SecondValue),
                    item.Delta == null ? string.Empty : item.Delta.ToStringWithoutUnitAndU_WithSymbol(),
                    item.Delta == null || item.IsPositive == null ? string.Empty : item.IsPositive.Value ? "接近标准" : "远离标准");
            }
        }

        public string FirstProjectName { set { first.Text = value; } }

        public string SecondProjectID
        {
            // Nothing selected gives an empty string, never null.
            get { return (second.SelectedItem as Tuple<string, string>)?.Item1 ?? string.Empty; }
            // An id not in the list selects null, which clears the selection.
            set { second.SelectedItem = second.Items.Cast<Tuple<string, string>>().FirstOrDefault(r => r.Item1 == value); }
        }

        public List<Tuple<string, string>> Projects
        {
            set
            {
                second.Items.Clear();
                // Replacing the items drops the selection, so Projects has to be set before
                // SecondProjectID.
                second.Items.AddRange(value.Cast<object>().ToArray());
            }
        }

        public IPatient CurPatient
        {
            set { patient.Text = "病人：" + value.Name; }
        }

        public DentitionStage SelectedStage
        {
            get { return (DentitionStage)stage.SelectedIndex; }
            set
            {
                stage.SelectedIndex = (int)value;
                ShowItems();
            }
        }

        public IList<ICephResultCompareItem> ListData
        {
            set
            {
                // Null counts as an empty list, which empties the grid.
                items = value ?? new List<ICephResultCompareItem>();
                ShowItems();
            }
        }

        public bool PrintEnabled { set { print.Enabled = value; } }

        public bool ImageFusionEnabled { set { fusion.Enabled = value; } }

        public event EventHandler FirstValueSelect;
        public event EventHandler LastValueSelect;
        public event EventHandler PrintResult;
        public event EventHandler ImageFusion;
        public event EventHandler ChangeStandardValue;
        public event EventHandler AfterShown;
    }
}
