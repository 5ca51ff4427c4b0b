using TelsaDex.ViewInterface;
using System;
using TelsaDex.Model;

namespace TelsaDex.View.Presenter
{
    /// <summary>
    /// 用户反馈界面展示类
    /// </summary>
    public class FeedbackPresenter
    {
        /// <summary>
        /// 消息反馈界面
        /// </summary>
        private IFeedbackView view;

        /// <summary>
        /// 消息反馈数据模型
        /// </summary>
        private IFeedbackContext model;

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
        /// <param name="view">消息反馈界面</param>
        /// <param name="model">消息反馈数据模型</param>
        public FeedbackPresenter(IFeedbackView view, IFeedbackContext model)
        {
            this.view = view;
            this.model = model;
        }

        /// <summary>
        /// 初始化用户反馈界面
        /// </summary>
        public void Initialize()
        {
            SetDataFromModelToView();
            view.SubmitFeedback += SubmitFeedbackHandler;
            // The model can raise Refresh later, for example after a submit, and the list is then
            // reloaded as a whole.
            model.Refresh += RefreshHandler;
        }

        /// <summary>
        /// 反馈消息更新触发的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void RefreshHandler(object sender, EventArgs e)
        {
            SetDataFromModelToView();
        }

        /// <summary>
        /// 处理提交反馈内容的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void SubmitFeedbackHandler(object sender, EventArgs e)
        {
            // The text is sent before the input is cleared; swapping the two lines would submit
            // empty text.
            model.SubmitFeedback(view.FeedbackContent, view.Contact);
            view.ClearQuestion();
        }

        /// <summary>
        /// 设置数据从模型到界面中
        /// </summary>
        private void SetDataFromModelToView()
        {
            view.AllFeedback = model.AllFeedback;
        }
    }
}
