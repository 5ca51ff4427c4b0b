using System;
using System.Linq;
using System.Windows.Forms;
using TelsaDex.Model;
using TelsaDex.View.WinForm;

namespace TelsaDex.Tests
{
    /// <summary>
    /// The settings dialogs of the main window's menu 设置.
    /// </summary>
    internal partial class MainWindow
    {
        /// <summary>
        /// The dialog's text boxes, top to bottom.
        /// </summary>
        public static TextBox[] Boxes(Form form)
        {
            return FindAll<TextBox>(form).OrderBy(r => r.Top).ToArray();
        }

        /// <summary>
        /// The dialog's lists, top to bottom.
        /// </summary>
        public static ComboBox[] Lists(Form form)
        {
            return FindAll<ComboBox>(form).OrderBy(r => r.Top).ToArray();
        }

        public static void PressOK(Form form)
        {
            ((Button)form.AcceptButton).PerformClick();
        }

        /// <summary>
        /// 其他设置 answered with these defaults of a new project.
        /// </summary>
        public void OtherSettings(string rulerLength, string prototype, DentitionStage stage)
        {
            Menu("其他设置", () => Ui.Answer<EditOtherInfoForm>(form =>
            {
                Boxes(form)[0].Text = rulerLength;
                ComboBox[] lists = Lists(form);
                lists[0].SelectedItem = prototype;
                lists[1].SelectedIndex = (int)stage;
                PressOK(form);
            }));
        }

        /// <summary>
        /// The relationships offered by 自定义描点, by their text.
        /// </summary>
        public static CheckBox[] Relationships(Form form)
        {
            return FindAll<CheckBox>(form).ToArray();
        }

        /// <summary>
        /// 自定义描点 answered with just these relationships ticked; inspect sees the dialog first
        /// (the dialog must still be open after it).
        /// </summary>
        public void CustomPrototype(string[] relationships, Action<CustomPointsForm> inspect = null)
        {
            Menu("自定义描点", () => Ui.Answer<CustomPointsForm>(form =>
            {
                inspect?.Invoke(form);
                Ui.Answer<CustomPointsForm>(again =>
                {
                    foreach (var box in Relationships(again))
                    {
                        box.Checked = relationships.Contains(box.Text);
                    }
                    PressOK(again);
                });
            }));
        }

        /// <summary>
        /// Imports a new image; the text the ruler dialog offers is returned and taken.
        /// </summary>
        public string ImportTakingOfferedRuler()
        {
            string offered = null;
            Menu("导入图像", () =>
            {
                Ui.AnswerFile(NewImage());
                Ui.AnswerMessage(DialogResult.No, SaveQuestion);
                Ui.Answer<SetRulerForm>(form =>
                {
                    offered = form.RulerValue;
                    PressOK(form);
                });
            });
            return offered;
        }
    }
}
