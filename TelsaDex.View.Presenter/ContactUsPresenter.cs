using TelsaDex.ViewInterface;
using System;
using System.Diagnostics.CodeAnalysis;
using TelsaDex.Model;

namespace TelsaDex.View.Presenter
{
    /// <summary>
    /// 联系我们界面Presenter
    /// </summary>
    public class ContactUsPresenter
    {
        /// <summary>
        /// 视图
        /// </summary>
        private IContactUsView view;

        /// <summary>
        /// 数据模型
        /// </summary>
        private IContactUsContext model;

        /// <summary>
        /// 显示的界面
        /// </summary>
        public IView View
        {
            get { return view; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="view">显示的界面</param>
        /// <param name="model">数据模型</param>
        public ContactUsPresenter(IContactUsView view, IContactUsContext model)
        {
            this.view = view;
            this.model = model;
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        public void Initialize()
        {
            // The view is filled before the handler is attached, so a submit cannot fire against
            // an empty view.
            SetDataFromModelToView();
            view.SubmitFeedback += SubmitFeedbackHandler;
        }

        /// <summary>
        /// 提交反馈处理函数
        /// </summary>
        /// <param name="sender">触发该事件的对象本身</param>
        /// <param name="e">EventArgs</param>
        private void SubmitFeedbackHandler(object sender, EventArgs e)
        {
            // The unread count is cleared in the view before the model call; it stays at zero even
            // if the model is null and nothing is submitted.
            view.UnreadInfo = 0;
            // Only this call guards against a null model; SetDataFromModelToView reads the model
            // without a check.
            model?.SubmitFeedback();
        }

        /// <summary>
        /// 设置数据从数据模型到界面控件中
        /// </summary>
        private void SetDataFromModelToView()
        {
            view.Tel = model.TelNumber;
            view.Address = model.Address;
            view.Web = model.Url;
            view.UnreadInfo = model.UnreadInfo;
        }
    }
}
