/*
 * Builds the main window. It has a menu bar whose items raise named events, child panes exposed as
 * properties for their own presenters, and a status strip of server notices. Enabled and checked
 * states arrive through setter-only properties, partly forwarded to ImageOperArea. Closing asks
 * Quit subscribers whether the window may close. ChangeCursor maps cursor kinds onto the canvas.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TelsaDex.App;
using TelsaDex.Model;
using TelsaDex.ViewInterface;
using TelsaDex.ViewModel;

namespace TelsaDex.View.WinForm
{
    /// <summary>
    /// The main window: menus, the patient and landmark lists on the left, the image tools and the
    /// canvas in the middle, the results on the right, the server's notices at the bottom.
    /// </summary>
    public class MainForm : ViewForm, IMainView
    {
        private readonly MenuStrip menu = new MenuStrip();
        private readonly StatusStrip notices = new StatusStrip();
        /// <summary>
        /// Only items whose Enabled or Checked state changes later are kept. The settings and help
        /// items are not stored.
        /// </summary>
        private readonly ToolStripMenuItem import, export, search, save, editName, print, prototypeP, prototypeH, prototypeC,
            ruler, outline, compare;

        public MainForm()
        {
            Text = TelsaDexApp.ApplicationName;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(1280, 860);
            KeyPreview = false;

            var file = AddMenu("文件");
            import = AddItem(file, "导入图像", () => ImportIamge);
            export = AddItem(file, "导出结果图像", () => ExportIamge);
            search = AddItem(file, "搜索", () => SearchPatient);
            save = AddItem(file, "保存", () => SaveCephResult);
            editName = AddItem(file, "修改保存名称", () => EditResultData);
            print = AddItem(file, "打印", () => PrintCephResult);
            // Close goes through OnFormClosing, so exiting also asks Quit.
            file.DropDownItems.Add(new ToolStripMenuItem("退出", null, (s, e) => Close()));
            var prototype = AddMenu("分析方法");
            prototypeP = AddItem(prototype, "P", () => SelectP);
            prototypeH = AddItem(prototype, "H", () => SelectH);
            prototypeC = AddItem(prototype, "C", () => SelectC);
            var tools = AddMenu("工具");
            ruler = AddItem(tools, "标尺设定", () => SetRuler);
            outline = AddItem(tools, "轮廓", () => SetOutline);
            compare = AddItem(tools, "资料对比", () => CustCompareData);
            var settings = AddMenu("设置");
            AddItem(settings, "诊所信息", () => EditClinicInfo);
            AddItem(settings, "自定义描点", () => EditCephPointsInfo);
            AddItem(settings, "其他设置", () => EditOtherInfo);
            var help = AddMenu("帮助");
            AddItem(help, "购买", () => Register);
            AddItem(help, "联系我们", () => ContactUs);
            AddItem(help, "关于", () => About);

            Canvas.Dock = DockStyle.Fill;
            ImageOperArea.Dock = DockStyle.Top;
            // The tool strip's outline button raises the same event as the outline menu item.
            ImageOperArea.SwitchOutline += (s, e) => SetOutline?.Invoke(this, EventArgs.Empty);
            var center = new Panel { Dock = DockStyle.Fill };
            center.Controls.Add(Canvas);
            // The control added last docks first: the tool strip takes the top, then the canvas
            // fills the rest.
            center.Controls.Add(ImageOperArea);

            PatientArea.Dock = DockStyle.Top;
            PatientArea.Height = 330;
            SourcePointsArea.Dock = DockStyle.Fill;
            var left = new Panel { Dock = DockStyle.Left, Width = 220 };
            left.Controls.Add(SourcePointsArea);
            // Same rule as above: the patient list takes the top 330 pixels and the landmark list
            // fills what remains.
            left.Controls.Add(PatientArea);

            ResultArea.Dock = DockStyle.Right;
            ResultArea.Width = 400;

            // Added in this order, the menu and status strip dock first, then the left and right
            // panels, and the center fills the remainder.
            Controls.Add(center);
            Controls.Add(ResultArea);
            Controls.Add(left);
            Controls.Add(notices);
            Controls.Add(menu);
            MainMenuStrip = menu;
        }

        /// <summary>
        /// These are created in initializers, which run before the constructor body docks them.
        /// </summary>
        public PatientAreaControl PatientArea { get; } = new PatientAreaControl();
        public CanvasControl Canvas { get; } = new CanvasControl();
        public ImageOperAreaControl ImageOperArea { get; } = new ImageOperAreaControl();
        public ResultAreaControl ResultArea { get; } = new ResultAreaControl();
        public SourcePointsAreaControl SourcePointsArea { get; } = new SourcePointsAreaControl();

        private ToolStripMenuItem AddMenu(string text)
        {
            var item = new ToolStripMenuItem(text);
            menu.Items.Add(item);
            return item;
        }

        /// <summary>
        /// A menu item that raises the event the function returns when it is clicked.
        /// </summary>
        private ToolStripMenuItem AddItem(ToolStripMenuItem parent, string text, Func<EventHandler> handler)
        {
            // With no subscriber, handler() returns null and the click does nothing.
            var item = new ToolStripMenuItem(text, null, (s, e) => handler()?.Invoke(this, EventArgs.Empty));
            parent.DropDownItems.Add(item);
            return item;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            MainViewShown?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Closing is allowed by default. A Quit handler keeps the window open by setting Obj
            // to false, and with several handlers the last value written stands.
            var args = new CheckEventArgs<bool> { Obj = true };
            Quit?.Invoke(this, args);
            // This replaces any Cancel value set by FormClosing handlers that base raised.
            e.Cancel = !args.Obj;
        }

        public bool ImportEnabled { set { import.Enabled = value; } }
        public bool ExportEnabled { set { export.Enabled = value; } }
        public bool SearchEnabled { set { search.Enabled = value; } }

        public PrototypeCategory PrototypeCategory
        {
            set
            {
                // Any value other than the three leaves every item unchecked.
                prototypeP.Checked = value == PrototypeCategory.Prototype_P;
                prototypeH.Checked = value == PrototypeCategory.Prototype_H;
                prototypeC.Checked = value == PrototypeCategory.Prototype_Custorm;
            }
        }

        public bool Prototype_P_Enabled { set { prototypeP.Enabled = value; } }
        public bool Prototype_H_Enabled { set { prototypeH.Enabled = value; } }
        public bool Prototype_C_Enabled { set { prototypeC.Enabled = value; } }
        public bool RulerSettingEnabled { set { ruler.Enabled = value; } }

        public bool OutlineEnabled
        {
            // One flag governs both the menu item and the tool strip button.
            set { outline.Enabled = value; ImageOperArea.OutlineEnabled = value; }
        }

        public bool ImageResverseEnabled { set { ImageOperArea.FlippedImageEnabled = value; } }
        public bool ImageRestoreEnabled { set { ImageOperArea.RestoreIamgeEnabled = value; } }
        public bool PrintEnabled { set { print.Enabled = value; } }
        public bool SaveEnabled { set { save.Enabled = value; } }
        public bool DataComparisonEnabled { set { compare.Enabled = value; } }
        public bool EditProjectNameEnabled { set { editName.Enabled = value; } }

        public event EventHandler ImportIamge;
        public event EventHandler SearchPatient;
        public event EventHandler SelectP;
        public event EventHandler SelectH;
        public event EventHandler SelectC;
        public event EventHandler SetRuler;
        public event EventHandler SetOutline;
        public event EventHandler CustCompareData;
        public event EventHandler EditResultData;
        public event EventHandler PrintCephResult;
        public event EventHandler SaveCephResult;
        public event EventHandler<CheckEventArgs<bool>> Quit;
        public event EventHandler Register;
        public event EventHandler EditClinicInfo;
        public event EventHandler EditCephPointsInfo;
        public event EventHandler EditOtherInfo;
        public event EventHandler About;
        public event EventHandler ContactUs;
        public event EventHandler ExportIamge;
        public event EventHandler MainViewShown;

        public void ChangeCursor(CursorEventArgs type)
        {
            switch (type.Type)
            {
                case CursorType.Arrow:
                    Canvas.Cursor = Cursors.Arrow;
                    break;
                case CursorType.Cross:
                case CursorType.RulerSetting:
                    Canvas.Cursor = Cursors.Cross;
                    break;
                case CursorType.Hand:
                    Canvas.Cursor = Cursors.Hand;
                    break;
                case CursorType.MovePoint:
                    Canvas.Cursor = Cursors.SizeAll;
                    break;
                case CursorType.Custom:
                    // Each landmark has a cursor of its own (named by CustormCursorName); that art
                    // is not here, so one plain placeholder stands for all of them.
                    Canvas.Cursor = Cursors.Cross;
                    break;
                default:
                    Canvas.Cursor = Cursors.Default;
                    break;
            }
        }

        public void ShowServerNotifications(IEnumerable<IServerNotify> notifications)
        {
            // The strip is rebuilt from scratch, so an empty sequence leaves no notices.
            notices.Items.Clear();
            foreach (var notify in notifications)
            {
                var label = new ToolStripStatusLabel(notify.NotifyTitle) { IsLink = true, ToolTipText = notify.NotifyText };
                // Each label closes over its own notify. The message appends a new line with
                // LinkText, a space and LinkUri only when LinkUri is non-empty; otherwise it is
                // NotifyText alone. The link itself is not opened.
                label.Click += (s, e) => MessageBox.Show(this,
                    notify.NotifyText + (string.IsNullOrEmpty(notify.LinkUri) ? string.Empty : Environment.NewLine + notify.LinkText + " " + notify.LinkUri),
                    notify.NotifyTitle);
                notices.Items.Add(label);
            }
        }
    }
}
