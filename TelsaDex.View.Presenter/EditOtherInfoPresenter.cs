/*
 * Runs the dialog for default settings: ruler length, prototype and dentition stage. Initialize
 * subscribes two checks and OK, caps the ruler input at 2 characters, fills the prototype choices
 * from the model, then shows the current defaults. OK writes all three defaults back. The number
 * check is done locally by parsing the text, while the ruler check defers to the model.
 */
using System;
using System.Linq;
using TelsaDex.Model;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.Presenter
{
    /// <summary>
    /// 编辑用户设置信息界面展示类
    /// </summary>
    public class EditOtherInfoPresenter
    {
        /// <summary>
        /// 编辑用户设置信息界面
        /// </summary>
        private IEditOtherInfoView view;

        /// <summary>
        /// 用户设置信息数据模型
        /// </summary>
        private IEnviromentContext model;

        /// <summary>
        /// 显示的界面
        /// </summary>
        public IView View
        {
            get { return view; }
        }

        /// <summary>
        /// 初始化编辑用户设置信息界面展示类
        /// </summary>
        /// <param name="view">编辑用户设置信息界面</param>
        /// <param name="model">用户设置信息数据模型</param>
        public EditOtherInfoPresenter(IEditOtherInfoView view, IEnviromentContext model)
        {
            this.view = view;
            this.model = model;
        }

        /// <summary>
        /// 初始化编辑用户设置信息界面
        /// </summary>
        public void Initialize()
        {
            // All handlers are attached before any value is pushed to the view.
            view.CheckNum += View_CheckNum;
            view.CheckRuler += View_CheckRuler;
            view.OK += View_OK;

            view.RulerMaxLength = 2;

            // ToList materializes the prototypes into a list, and the choices are filled before
            // DefaultPrototype is set on the view.
            view.InitPrototype(model.Prototypes.ToList());

            SetDataFromModelToView();
        }

        /// <summary>
        /// 检验数据编号的响应函数
        /// </summary>
        /// <param name="sender">消息的发送者对象</param>
        /// <param name="e">消息的参数</param>
        private void View_CheckNum(object sender, CheckEventArgs<string> e)
        {
            long number = 0;
            // Empty text passes; null or other text that is not a long, e.g. "12a" or a value
            // beyond the long range, is an error with no message.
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
                // Zero and negatives fail, e.g. "0" or "-3".
                if (number <= 0)
                {
                    e.IsError = true;
                    return;
                }

                // A valid entry is written back in canonical form: " +007 " parses to 7 and
                // becomes "7".
                e.Obj = number.ToString();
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
        /// 设置数据从数据模型到界面
        /// </summary>
        private void SetDataFromModelToView()
        {
            view.DefaultRulerLength = model.DefaultRulerLength;
            view.DefaultPrototype = model.DefaultPrototype;
            view.DefaultDentitionStage = model.DefaultDentitionStage;
        }

        /// <summary>
        /// 设置数据从界面到数据模型
        /// </summary>
        private void SetDataFromViewToModel()
        {
            // Writes the three defaults in the reverse of the order they were read.
            model.DefaultDentitionStage = view.DefaultDentitionStage;
            model.DefaultPrototype = view.DefaultPrototype;
            model.DefaultRulerLength = view.DefaultRulerLength;
        }

        /// <summary>
        /// 处理检查标尺的响应函数
        /// </summary>
        /// <param name="sender">消息的发送者对象</param>
        /// <param name="e">消息的参数</param>
        private void View_CheckRuler(object sender, CheckEventArgs<string> e)
        {
            // The ruler text is judged by the model; only a failure fills IsError and ErrorMsg.
            Tuple<bool, string> isvalid = model.IsValidRulerLength(e.Obj);
            if (!isvalid.Item1)
            {
                e.IsError = true;
                e.ErrorMsg = isvalid.Item2;
            }
        }
    }
}
