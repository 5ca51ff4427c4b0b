/*
 * Holds the image tool strip: three labelled sliders and a row of point, outline, flip and restore
 * buttons, laid out in a flow panel. User actions only raise events. The presenter then decides
 * the resulting state and writes it back through the properties, which is why the toggles and
 * point-mode buttons do not change themselves. The outline button is owned by MainForm, through
 * SwitchOutline and OutlineEnabled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// The image tools: brightness, contrast and zoom sliders, flip and restore, and the landmark
    /// tools. Values set by the presenter raise no events; only the user's actions do.
    /// </summary>
    public class ImageOperAreaControl : PaneControl, IImageOperAreaView
    {
        private readonly TrackBar brightness = NewSlider();
        private readonly TrackBar contrast = NewSlider();
        private readonly TrackBar scale = NewSlider();
        /// <summary>
        /// With AutoCheck off, these two buttons neither check themselves nor clear each other.
        /// IsAddOrMovePoint keeps exactly one of them checked.
        /// </summary>
        private readonly DisableColorCustRadioButton addPoint = new DisableColorCustRadioButton { Text = "添加点", AutoCheck = false };
        private readonly DisableColorCustRadioButton movePoint = new DisableColorCustRadioButton { Text = "移动点", AutoCheck = false };
        private readonly CheckBox hidePoint = NewToggle("隐藏点");
        private readonly CheckBox outline = NewToggle("轮廓") ;
        private readonly CheckBox outlinePoint = NewToggle("轮廓点");
        private readonly DisableColorCustButton deletePoints = new DisableColorCustButton { Text = "全部删除" };
        private readonly DisableColorCustButton undo = new DisableColorCustButton { Text = "撤销" };
        private readonly DisableColorCustButton redo = new DisableColorCustButton { Text = "重做" };
        private readonly DisableColorCustButton flip = new DisableColorCustButton { Text = "翻转" };
        private readonly DisableColorCustButton restore = new DisableColorCustButton { Text = "还原" };

        public ImageOperAreaControl()
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
            panel.Controls.Add(Labelled("亮度", brightness));
            panel.Controls.Add(Labelled("对比度", contrast));
            panel.Controls.Add(Labelled("缩放", scale));
            // Every button gets the same size and margin so the row lines up.
            foreach (Control c in new Control[] { flip, restore, addPoint, movePoint, hidePoint, outline, outlinePoint, deletePoints, undo, redo })
            {
                c.Size = new Size(62, 28);
                c.Margin = new Padding(2, 6, 2, 2);
                panel.Controls.Add(c);
            }
            Controls.Add(panel);
            // The fixed height holds while MainForm docks this control to the top.
            Height = 96;

            // Scroll is raised by mouse or keyboard moves only, not by assigning Value, so the
            // presenter's sets raise no event here.
            brightness.Scroll += (s, e) => ChangeImageBrightness?.Invoke(this, EventArgs.Empty);
            contrast.Scroll += (s, e) => ChangeImageContrast?.Invoke(this, EventArgs.Empty);
            scale.Scroll += (s, e) => ChangeImageScale?.Invoke(this, EventArgs.Empty);
            flip.Click += (s, e) => FlippedImage?.Invoke(this, EventArgs.Empty);
            restore.Click += (s, e) => RestoreIamge?.Invoke(this, EventArgs.Empty);
            deletePoints.Click += (s, e) => DeletePoint?.Invoke(this, EventArgs.Empty);
            undo.Click += (s, e) => UndoPoint?.Invoke(this, EventArgs.Empty);
            redo.Click += (s, e) => RedoPoint?.Invoke(this, EventArgs.Empty);
            // With AutoCheck off, Checked is unchanged at this point; the presenter reacts and
            // sets it.
            hidePoint.Click += (s, e) => ChangePointDisplayState?.Invoke(this, EventArgs.Empty);
            outlinePoint.Click += (s, e) => ChangeOutlinePointDisplayState?.Invoke(this, EventArgs.Empty);
            outline.Click += (s, e) => SwitchOutline?.Invoke(this, EventArgs.Empty);
            // Clicking updates both buttons and then raises the event, even when the mode is
            // already selected.
            addPoint.Click += (s, e) => SwitchPointOp(true);
            movePoint.Click += (s, e) => SwitchPointOp(false);
        }

        private static TrackBar NewSlider()
        {
            // AutoSize must be off for the 30-pixel height to apply. Range and steps keep the
            // TrackBar defaults until the presenter sets them.
            return new TrackBar { Width = 130, TickStyle = TickStyle.None, AutoSize = false, Height = 30 };
        }

        private static CheckBox NewToggle(string text)
        {
            // The presenter sets the state after the controller has switched it.
            return new CheckBox { Text = text, Appearance = Appearance.Button, AutoCheck = false, TextAlign = ContentAlignment.MiddleCenter };
        }

        private static Control Labelled(string text, TrackBar slider)
        {
            // Top-down and auto-sized, so the label sits above the slider and the box fits both.
            var box = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false, Margin = new Padding(2) };
            box.Controls.Add(new Label { Text = text, AutoSize = true });
            box.Controls.Add(slider);
            return box;
        }

        private void SwitchPointOp(bool add)
        {
            IsAddOrMovePoint = add;
            ChangePointOpState?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// TrackBar throws when Value falls outside Minimum..Maximum, so the range setters must run
        /// before the value is set.
        /// </summary>
        public int ImageBrightness { get { return brightness.Value; } set { brightness.Value = value; } }
        public int ImageBrightnessMin { set { brightness.Minimum = value; } }
        public int ImageBrightnessMax { set { brightness.Maximum = value; } }
        /// <summary>
        /// "Scale" maps to SmallChange, the step of one arrow-key press.
        /// </summary>
        public int ImageBrightnessScale { set { brightness.SmallChange = value; } }
        public int ImageBrightnessTickFrequency { set { brightness.TickFrequency = value; } }
        public bool ImageBrightnessEnabled { set { brightness.Enabled = value; } }

        public int ImageContrast { get { return contrast.Value; } set { contrast.Value = value; } }
        public int ImageContrastMax { set { contrast.Maximum = value; } }
        public int ImageContrastMin { set { contrast.Minimum = value; } }
        public int ImageContrastScale { set { contrast.SmallChange = value; } }
        public int ImageContrastTickFrequency { set { contrast.TickFrequency = value; } }
        public bool ImageContrastEnabled { set { contrast.Enabled = value; } }

        public int ImageScale { get { return scale.Value; } set { scale.Value = value; } }
        public int ImageScaleMax { set { scale.Maximum = value; } }
        public int ImageScaleMin { set { scale.Minimum = value; } }
        public int ImageScaleScale { set { scale.SmallChange = value; } }
        public int ImageScaleTickFrequency { set { scale.TickFrequency = value; } }
        public bool ImageScaleEnabled { set { scale.Enabled = value; } }

        public bool IsAddOrMovePoint
        {
            // Only addPoint is read, so false means move mode, including before any value was set.
            get { return addPoint.Checked; }
            set { addPoint.Checked = value; movePoint.Checked = !value; }
        }

        public bool AddPointEnabled { set { addPoint.Enabled = value; } }
        public bool MovePointEnabled { set { movePoint.Enabled = value; } }
        /// <summary>true: the points are shown.</summary>
        public bool IsHideOrDisplayPoint { set { hidePoint.Checked = !value; } }
        /// <summary>
        /// Here true checks the button, unlike IsHideOrDisplayPoint above, which inverts.
        /// </summary>
        public bool IsHideOrDisplayOutline { set { outline.Checked = value; } }
        public bool IsHideOrDisplayOutlinePoint { set { outlinePoint.Checked = value; } }
        public bool OutlinePointEnabled { set { outlinePoint.Enabled = value; } }
        public bool HideDisplayEnabled { set { hidePoint.Enabled = value; } }
        public bool DelPointEnabled { set { deletePoints.Enabled = value; } }
        public bool FlippedImageEnabled { set { flip.Enabled = value; } }
        public bool RestoreIamgeEnabled { set { restore.Enabled = value; } }
        public bool UndoEnabled { set { undo.Enabled = value; } }
        public bool RedoEnabled { set { redo.Enabled = value; } }

        public event EventHandler ChangeImageBrightness;
        public event EventHandler ChangeImageContrast;
        public event EventHandler ChangeImageScale;
        public event EventHandler FlippedImage;
        public event EventHandler RestoreIamge;
        public event EventHandler DeletePoint;
        public event EventHandler UndoPoint;
        public event EventHandler RedoPoint;
        public event EventHandler ChangePointDisplayState;
        public event EventHandler ChangeOutlinePointDisplayState;
        public event EventHandler ChangePointOpState;

        /// <summary>
        /// The outline, flip and restore commands belong to the main window, which enables them and
        /// takes the outline click.
        /// </summary>
        internal event EventHandler SwitchOutline;

        /// <summary>
        /// Set by MainForm.OutlineEnabled together with the menu item, so the two stay in step.
        /// </summary>
        internal bool OutlineEnabled { set { outline.Enabled = value; } }
    }
}
