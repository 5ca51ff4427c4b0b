/*
 * Runs the dialog for editing the clinic's name, telephone, address and web site. Initialize
 * subscribes the telephone check and OK, sets input length limits and shows the model's clinic
 * record. OK copies the four fields from the view's record into the model's existing one. The
 * telephone check defers to the model's validator.
 */
using TelsaDex.ViewInterface;
using System;
using TelsaDex.Model;

namespace TelsaDex.View.Presenter
{
    /// <summary>
    /// 编辑单位信息界面展示类
    /// </summary>
    public class EditClinicPresenter
    {
        /// <summary>
        /// 编辑单位信息界面
        /// </summary>
        private IEditClinicInfoView view;

        /// <summary>
        /// 编辑单位信息界面的数据模型
        /// </summary>
        private IClinicSettingContext model;

        /// <summary>
        /// 显示的界面
        /// </summary>
        public IView View
        {
            get { return view; }
        }

        /// <summary>
        /// 初始化编辑单位信息界面展示类
        /// </summary>
        /// <param name="view">编辑单位信息界面</param>
        /// <param name="model">编辑单位信息数据模型</param>
        public EditClinicPresenter(IEditClinicInfoView view, IClinicSettingContext model)
        {
            // Stores both; Initialize must run before the dialog is used.
            this.view = view;
            this.model = model;
        }

        /// <summary>
        /// 初始化编辑单位信息界面
        /// </summary>
        public void Initialize()
        {
            view.CheckNumber += View_CheckNumber;
            view.OK += View_OK;
            // Length limits are name 20, telephone 16, address 40 and web 40 characters.
            view.NameMaxLength = 20;
            view.TelMaxLength = 16;
            view.AddressMaxLength = 40;
            view.WebMaxLength = 40;
            SetDataFromModelToView();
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
        /// 设置数据从模型到界面
        /// </summary>
        private void SetDataFromModelToView()
        {
            view.ClinicInfo = model.ClinicInfo;
        }

        /// <summary>
        /// 设置数据从界面到模型
        /// </summary>
        private void SetDataFromViewToModel()
        {
            // With no clinic record in the model, OK saves nothing.
            if (model.ClinicInfo == null)
            {
                return;
            }
            // Fields are copied into the model's own object rather than replacing it, so every
            // reference to that object sees the edits.
            IClinic localClinic = view.ClinicInfo;
            model.ClinicInfo.Name = localClinic.Name;
            model.ClinicInfo.Telephone = localClinic.Telephone;
            model.ClinicInfo.Web = localClinic.Web;
            model.ClinicInfo.Address = localClinic.Address;
        }

        /// <summary>
        /// 处理模型发送的检查电话事件响应函数
        /// </summary>
        /// <param name="sender">消息的发送者</param>
        /// <param name="e">消息的内容</param>
        private void View_CheckNumber(object sender, CheckEventArgs<string> e)
        {
            // Checks e.Obj, the text being validated; only a failure sets IsError and copies the
            // model's message into ErrorMsg.
            Tuple<bool, string> result = model.IsValidTelNumber(e.Obj);
            if (!result.Item1)
            {
                e.IsError = true;
                e.ErrorMsg = result.Item2;
            }
        }
    }
}
