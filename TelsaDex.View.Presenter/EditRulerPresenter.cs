/*
 * Runs the dialog that sets the ruler length. Initialize subscribes a number check, a ruler check
 * and OK, caps input at 2 characters and shows the model's RulerLength. OK writes the view's
 * RulerValue back. The number check parses the text locally, while the ruler check defers to the
 * model's rule.
 */
using TelsaDex.ViewInterface;
using System;
using TelsaDex.Model;

namespace TelsaDex.View.Presenter
{
    /// <summary>
    /// 编辑标尺长度界面展示类
    /// </summary>
    public class EditRulerPresenter
    {
        /// <summary>
        /// 编辑标尺长度界面
        /// </summary>
        private ISetRulerView view;

        /// <summary>
        /// 编辑标尺长度数据模型
        /// </summary>
        private IRulerSettingContext model;

        /// <summary>
        /// 显示界面
        /// </summary>
        public IView View
        {
            get { return view; }
        }

        /// <summary>
        /// 初始化编辑标尺长度界面展示类
        /// </summary>
        /// <param name="view">编辑标尺长度界面</param>
        /// <param name="model">编辑标尺长度数据模型</param>
        public EditRulerPresenter(ISetRulerView view, IRulerSettingContext model)
        {
            // Stores both; Initialize wires the events and fills the dialog.
            this.view = view;
            this.model = model;
        }

        /// <summary>
        /// 初始化编辑标尺长度界面
        /// </summary>
        public void Initialize()
        {
            view.CheckNumber += View_CheckNumber;
            view.CheckRuler += View_CheckRuler;
            view.OK += View_OK;
            // With two characters and the number check rejecting 0 and below, typed values range
            // from 1 to 99.
            view.RulerValueMaxLength = 2;
            SetDataFromModelToView();
        }

        /// <summary>
        /// 检查标尺长度的响应函数
        /// </summary>
        /// <param name="sender">消息的发送者对象</param>
        /// <param name="e">消息的参数</param>
        private void View_CheckRuler(object sender, CheckEventArgs<string> e)
        {
            // The ruler text is judged by the model's IsValidRulerLength; only a failure changes
            // e.
            Tuple<bool, string> isvalid = model.IsValidRulerLength(e.Obj);
            if (!isvalid.Item1)
            {
                e.IsError = true;
                e.ErrorMsg = isvalid.Item2;
            }
        }

        /// <summary>
        /// 确定按钮事件响应函数
        /// </summary>
        /// <param name="sender">确定按钮事件对象</param>
        /// <param name="e">不需要额外的参数</param>
        private void View_OK(object sender, EventArgs e)
        {
            SetDataFromViewToModel();
        }

        /// <summary>
        /// 设置数据从数据模型到界面中
        /// </summary>
        private void SetDataFromModelToView()
        {
            view.RulerValue = model.RulerLength;
        }

        /// <summary>
        /// 设置数据从界面到数据模型
        /// </summary>
        private void SetDataFromViewToModel()
        {
            // Written on OK with no re-check here.
            model.RulerLength = view.RulerValue;
        }

        /// <summary>
        /// 处理检查数据编号的响应函数
        /// </summary>
        /// <param name="sender">消息的发送者对象</param>
        /// <param name="e">消息的参数</param>
        private void View_CheckNumber(object sender, CheckEventArgs<string> e)
        {
            long number = 0;
            // Blank text passes; null or non-numeric text such as "1x" fails without a message.
            if (!long.TryParse(e.Obj, out number))
            {
                if (e.Obj != string.Empty)
                {
                    e.IsError = true;
                    return;
                }
            }
            else
            {
                // "0" and negative values fail.
                if (number <= 0)
                {
                    e.IsError = true;
                    return;
                }

                // Valid text is normalized, e.g. "05" becomes "5".
                e.Obj = number.ToString();
            }
        }
    }
}
