/*
 * Drives the image comparison screen with a before image, an after image and a fused result.
 * Initialize subscribes twelve view events and six model events, then pushes display toggles,
 * selection state, reminder text and the three images to the view. View actions become model
 * property writes or calls: toggles for points, X-ray and lines, clicks that pick an image, and
 * mouse-wheel deltas for contrast and opacity. Restore, print and a shown notice are passed on the
 * same way. The model answers through its events, which refresh single images, the selection flags
 * or the reminder text, or show a message box.
 */
using TelsaDex.ViewInterface;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using TelsaDex.Model;

namespace TelsaDex.View.Presenter
{
    /// <summary>
    /// 图像对比界面展示类
    /// </summary>
    public class ImageFusionPresenter
    {
        /// <summary>
        /// 图像对比界面
        /// </summary>
        private IImageFusionView view;

        /// <summary>
        /// 对应的图像对比模型
        /// </summary>
        private ICephImageCompareContext model;

        /// <summary>
        /// 显示当前的界面
        /// </summary>
        public IView View
        {
            get { return view; }
        }

        /// <summary>
        /// 初始化图像对比界面
        /// </summary>
        /// <param name="view">图像对比界面</param>
        /// <param name="model">图像对比模型</param>
        public ImageFusionPresenter(IImageFusionView view, ICephImageCompareContext model)
        {
            // Stores both; nothing is subscribed or shown until Initialize.
            this.view = view;
            this.model = model;
        }

        /// <summary>
        /// 初始化图像对比界面
        /// </summary>
        public void Initialize()
        {
            // 注册界面事件响应函数
            view.ShowPointsEvent += View_ShowPointsEvent;
            view.ShowXRayEvent += View_ShowXRayEvent;
            view.ShowLinesEvent += View_ShowLinesEvent;
            view.SelectBeforeImage += View_SelectBeforeImage;
            view.SelectAfterImage += View_SelectAfterImage;
            view.SelectFusionImage += View_SelectFusionImage;
            view.BeforeImageWheelEvent += View_BeforeImageWheelEvent;
            view.AfterImageWheelEvent += View_AfterImageWheelEvent;
            view.FusionImageWheelEvent += View_FusionImageWheelEvent;
            view.ImageRestoreEvent += View_ImageRestoreEvent;
            view.PrintResult += View_PrintResult;
            view.ViewShown += View_ViewShown;

            // 注册模型事件响应函数
            model.UpdateFstImage += Model_UpdateFstImage;
            model.UpdateSndImage += Model_UpdateSndImage;
            model.UpdateResultImgae += Model_UpdateResultImgae;
            model.UpdateImagePickState += Model_UpdateImagePickState;
            model.UpdateReminderText += Model_UpdateReminderText;
            model.ShowMessage += Model_ShowMessage;

            // 完成初始化工作
            SetDataFromModelToView();
        }

        /// <summary>
        /// 处理图像对比界面显示完成的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void View_ViewShown(object sender, EventArgs e)
        {
            // Tells the model the screen has been displayed; what follows is up to the model.
            model.ViewShown();
        }

        /// <summary>
        /// 处理模型发送的弹窗请求
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">弹窗请求的参数</param>
        private void Model_ShowMessage(object sender, MessageEventArgs e)
        {
            // Text, caption, buttons, icon and default button all come from the model's event args
            // and are passed to the view unchanged.
            view.ShowMessage(e.Text, e.Caption, e.Buttons, e.Icon, e.DefaultButton);
        }

        /// <summary>
        /// 处理打印按钮点击的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void View_PrintResult(object sender, EventArgs e)
        {
            // Printing is left wholly to the model.
            model.Print();
        }

        /// <summary>
        /// 处理模型发送的更新融合图像响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void Model_UpdateResultImgae(object sender, EventArgs e)
        {
            // Each model update event refreshes only its own image, whereas UpdateImage refreshes
            // all three at once.
            view.FusionImage = model.ResultImage;
        }

        /// <summary>
        /// 处理模型发送的更新后测融合图像响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void Model_UpdateSndImage(object sender, EventArgs e)
        {
            view.AfterImage = model.SecondProjectImage;
        }

        /// <summary>
        /// 处理模型发送的更新前测融合图像响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void Model_UpdateFstImage(object sender, EventArgs e)
        {
            view.BeforeImage = model.FirstProjectImage;
        }

        /// <summary>
        /// 处理恢复图像显示比例的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void View_ImageRestoreEvent(object sender, EventArgs e)
        {
            // Only the model is told; this presenter pushes nothing to the view here.
            model.RestoreImage();
        }

        /// <summary>
        /// 处理鼠标在融合图像上的滚动事件的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void View_FusionImageWheelEvent(object sender, EventArgs e)
        {
            // The event args are cast to MouseEventArgs to read Delta, the signed wheel rotation;
            // in Windows Forms one notch is usually 120 up or -120 down.
            MouseEventArgs mea = e as MouseEventArgs;
            // The raw delta of each wheel event, not a running total, is assigned to ImageOpacity;
            // how it changes the opacity is decided by the model.
            model.ImageOpacity = mea.Delta;
        }

        /// <summary>
        /// 处理鼠标在后测图像上的滚动事件的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void View_AfterImageWheelEvent(object sender, EventArgs e)
        {
            MouseEventArgs mea = e as MouseEventArgs;
            // Same wheel handling as for the fused image, but the delta goes to
            // SecondImageContrast.
            model.SecondImageContrast = mea.Delta;
        }

        /// <summary>
        /// 处理图像对比模型更新图像描述的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void Model_UpdateReminderText(object sender, EventArgs e)
        {
            UpdateMemo();
        }

        /// <summary>
        /// 处理图像对比模型更新图像选择状态的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void Model_UpdateImagePickState(object sender, EventArgs e)
        {
            // Re-reads all three pick flags, so any flag the model cleared is also cleared on
            // screen.
            UpdateImageSelectedState();
        }

        /// <summary>
        /// 处理单击融合图像响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void View_SelectFusionImage(object sender, EventArgs e)
        {
            // Only sets this flag to true; the presenter never clears pick flags itself, so the
            // other flags change only when the model changes them and raises UpdateImagePickState.
            model.PickResultImage = true;
        }

        /// <summary>
        /// 处理单机后测图像响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void View_SelectAfterImage(object sender, EventArgs e)
        {
            model.PickSndImage = true;
        }

        /// <summary>
        /// 处理单击前测图响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void View_SelectBeforeImage(object sender, EventArgs e)
        {
            model.PickFstImage = true;
        }

        /// <summary>
        /// 处理鼠标在前测图像上滚动事件的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void View_BeforeImageWheelEvent(object sender, EventArgs e)
        {
            MouseEventArgs mea = e as MouseEventArgs;
            // The wheel delta over the before image goes to FirstImageContrast.
            model.FirstImageContrast = mea.Delta;
        }

        /// <summary>
        /// 设置数据从模型到界面中
        /// </summary>
        private void SetDataFromModelToView()
        {
            // The three display toggles are copied into the view before the selection, reminder
            // text and images.
            view.ShowPoints = model.ShowCephPoint;
            view.ShowXRay = model.ShowXRayImage;
            view.ShowLines = model.ShowCephLine;
            // UpdateImageSelectedState and UpdateMemo are also what the pick-state and
            // reminder-text handlers call, so the initial fill and later updates set the same view
            // properties.
            UpdateImageSelectedState();
            UpdateMemo();
            UpdateImage();
        }

        /// <summary>
        /// 处理显示或隐藏头影线的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void View_ShowLinesEvent(object sender, EventArgs e)
        {
            // Toggles flow from view to model only; the presenter does not push them back after a
            // change.
            model.ShowCephLine = view.ShowLines;
        }

        /// <summary>
        /// 处理显示或隐藏X光片的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void View_ShowXRayEvent(object sender, EventArgs e)
        {
            model.ShowXRayImage = view.ShowXRay;
        }

        /// <summary>
        /// 处理显示或隐藏点的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void View_ShowPointsEvent(object sender, EventArgs e)
        {
            model.ShowCephPoint = view.ShowPoints;
        }

        /// <summary>
        /// 设置图像数据从模型到界面
        /// </summary>
        private void UpdateImage()
        {
            // Fills all three images at once; it is called only from the initial
            // SetDataFromModelToView.
            view.BeforeImage = model.FirstProjectImage;
            view.AfterImage = model.SecondProjectImage;
            view.FusionImage = model.ResultImage;
        }

        /// <summary>
        /// 设置图像选择数据从模型到界面
        /// </summary>
        private void UpdateImageSelectedState()
        {
            // Fst maps to Before, Snd to After and Result to Fusion.
            view.BeforeImageSelected = model.PickFstImage;
            view.AfterImageSelected = model.PickSndImage;
            view.FusionImageSelected = model.PickResultImage;
        }

        /// <summary>
        /// 设置图像描述数据从模型到界面
        /// </summary>
        private void UpdateMemo()
        {
            // ReminderText from the model is shown as the view's Memo.
            view.Memo = model.ReminderText;
        }
    }
}
