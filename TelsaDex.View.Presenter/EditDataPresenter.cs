/*
 * Runs the dialog that edits a project's save name and maker. Initialize subscribes the name check
 * and OK, limits the name to 20 and the maker to 8 characters, then shows the model's values. OK
 * writes both back. The name check asks the model whether e.Obj is a valid project name.
 */
using TelsaDex.ViewInterface;
using System;
using TelsaDex.Model;

namespace TelsaDex.View.Presenter
{
    /// <summary>
    /// 编辑工程信息界面展示类
    /// </summary>
    public class EditDataPresenter
    {
        /// <summary>
        /// 编辑工程信息界面
        /// </summary>
        private IEditDataView view;

        /// <summary>
        /// 编辑工程信息数据模型
        /// </summary>
        private IEditProjectNameContext model;

        /// <summary>
        /// 显示当前界面
        /// </summary>
        public IView View
        {
            get { return view; }
        }

        /// <summary>
        /// 初始化编辑工程信息界面
        /// </summary>
        /// <param name="view">编辑工程信息界面</param>
        /// <param name="model">编辑工程信息数据模型</param>
        public EditDataPresenter(IEditDataView view, IEditProjectNameContext model)
        {
            // Stores both; Initialize must run before the dialog is used.
            this.view = view;
            this.model = model;
        }

        /// <summary>
        /// 初始化编辑工程信息界面
        /// </summary>
        public void Initialize()
        {
            // Handlers are attached and limits set before the model's values are shown.
            view.CheckSaveName += View_CheckSaveName;
            view.OK += View_OK;
            view.NameMaxLength = 20;
            view.MakerMaxLength = 8;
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
        /// 设置数据从数据模型到界面中
        /// </summary>
        private void SetDataFromModelToView()
        {
            view.SaveName = model.ProjectName;
            view.Maker = model.MakerName;
        }

        /// <summary>
        /// 设置数据从界面到数据模型
        /// </summary>
        private void SetDataFromViewToModel()
        {
            // Both values are written on OK without re-running the name check here.
            model.ProjectName = view.SaveName;
            model.MakerName = view.Maker;
        }

        /// <summary>
        /// 处理检查保存名称的响应函数
        /// </summary>
        /// <param name="sender">消息的发送者对象</param>
        /// <param name="e">消息的参数</param>
        private void View_CheckSaveName(object sender, CheckEventArgs<string> e)
        {
            // On failure the model's message goes into ErrorMsg; a valid name leaves e unchanged.
            Tuple<bool, string> isvalid = model.IsValidProjectName(e.Obj);
            if (!isvalid.Item1)
            {
                e.IsError = true;
                e.ErrorMsg = isvalid.Item2;
            }
        }
    }
}
