/*
 * Connects a window for choosing custom relationship points to its model. Initialize subscribes to
 * three view events and the model's UpdateImage event, hands the model's relationship list to the
 * view, then pushes the current image and selection. Ticking a box or pressing OK copies the
 * view's selection back to the model. The selection-count check asks the model to validate that
 * selection, and each UpdateImage from the model refreshes the result image.
 */
using TelsaDex.ViewInterface;
using System;
using TelsaDex.Model;

namespace TelsaDex.View.Presenter
{
    /// <summary>
    /// 自定义关系点展示类
    /// </summary>
    public class CustomPointsPresenter
    {
        /// <summary>
        /// 自定义关系点管理窗口
        /// </summary>
        private ICustomPointsView view;

        /// <summary>
        /// 自定义关系点模型
        /// </summary>
        private ICustomPrototypeContext model;

        /// <summary>
        /// 显示自定义关系点管理窗口
        /// </summary>
        public IView View
        {
            get { return view; }
        }

        /// <summary>
        /// 初始化自定义关系点展示类
        /// </summary>
        /// <param name="view">自定义关系点管理窗口</param>
        /// <param name="model">自定义关系点模型</param>
        public CustomPointsPresenter(ICustomPointsView view, ICustomPrototypeContext model)
        {
            // Only stores the references; nothing reaches the view until Initialize runs.
            this.view = view;
            this.model = model;
        }

        /// <summary>
        /// 初始化自定义关系点管理窗口
        /// </summary>
        public void Initialize()
        {
            view.CheckSelectNumber += View_CheckSelectNumber;
            view.OK += View_OK;
            view.CheckChanged += View_CheckChanged;
            model.UpdateImage += Model_UpdateImage;

            // The relationship list is handed to the view before SetDataFromModelToView pushes the
            // image and selected items.
            InitData();
            SetDataFromModelToView();
        }

        /// <summary>
        /// 选择自定义关系点变化事件
        /// </summary>
        /// <param name="sender">选择框</param>
        /// <param name="e">不需要额外的参数</param>
        private void View_CheckChanged(object sender, EventArgs e)
        {
            // The selection is written to the model on every tick change, not only when OK is
            // pressed.
            SetDataFromViewToModel();
        }

        /// <summary>
        /// OK按钮的处理函数
        /// </summary>
        /// <param name="sender">OK按钮</param>
        /// <param name="e">不需要额外的参数</param>
        private void View_OK(object sender, EventArgs e)
        {
            SetDataFromViewToModel();
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {
            view.InitRelationshipList(model.Relationships);
        }

        /// <summary>
        /// 模型更新关系点选择信息图像
        /// </summary>
        /// <param name="sender">选择框</param>
        /// <param name="e">不需要额外的参数</param>
        private void Model_UpdateImage(object sender, EventArgs e)
        {
            // Only the image is refreshed here; the selection on screen is left as the user set
            // it.
            view.ResultImage = model.Image;
        }

        /// <summary>
        /// 设置数据从Model至View
        /// </summary>
        private void SetDataFromModelToView()
        {
            view.ResultImage = model.Image;
            view.SelectRelationships = model.SelectedItems;
        }

        /// <summary>
        ///  设置数据从View至Model
        /// </summary>
        private void SetDataFromViewToModel()
        {
            model.SelectedItems = view.SelectRelationships;
        }

        /// <summary>
        /// 检测自定义关系点的选择数目
        /// </summary>
        /// <param name="sender">验证框</param>
        /// <param name="e">CheckEventArgs参数</param>
        private void View_CheckSelectNumber(object sender, CheckEventArgs<int> e)
        {
            // Validates the view's current selection rather than e.Obj; on success e is left
            // untouched, so the view sees no error.
            Tuple<bool, string> result = model.IsValidSetting(view.SelectRelationships);
            if (!result.Item1)
            {
                e.IsError = true;
                e.ErrorMsg = result.Item2;
            }
        }
    }
}
