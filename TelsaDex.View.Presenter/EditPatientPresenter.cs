/*
 * Runs the dialog for editing a patient's details. Initialize subscribes three checks and OK, sets
 * input length limits, then shows the model's patient. OK copies six fields from the view's
 * patient into the model's existing one. Name and telephone checks defer to the model, while the
 * number check parses the text itself.
 */
using TelsaDex.ViewInterface;
using System;
using TelsaDex.Model;

namespace TelsaDex.View.Presenter
{
    /// <summary>
    /// 编辑患者信息界面展示类
    /// </summary>
    public class EditPatientPresenter
    {
        /// <summary>
        /// 编辑患者信息界面
        /// </summary>
        private IEditPatientInfoView view;

        /// <summary>
        /// 编辑患者信息界面的数据模型
        /// </summary>
        private IPatientInfoContext model;

        /// <summary>
        /// 显示的界面
        /// </summary>
        public IView View
        {
            get { return view; }
        }

        /// <summary>
        /// 初始化编辑患者信息界面展示类
        /// </summary>
        /// <param name="view">编辑患者信息界面</param>
        /// <param name="model">编辑患者信息数据模型</param>
        public EditPatientPresenter(IEditPatientInfoView view, IPatientInfoContext model)
        {
            // Stores both; Initialize must be called to wire events and fill the dialog.
            this.view = view;
            this.model = model;
        }

        /// <summary>
        /// 初始化编辑患者信息界面
        /// </summary>
        public void Initialize()
        {
            view.CheckPatientName += View_CheckPatientName;
            view.CheckTel += View_CheckTel;
            view.CheckNumber += View_CheckNumber;
            view.OK += View_OK;
            // Limits are name 8, age 3, telephone 16 and memo 30 characters.
            view.NameMaxLength = 8;
            view.AgeMaxLength = 3;
            view.TelMaxLength = 16;
            view.MemoMaxLength = 30;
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
        /// 设置数据从数据模型到界面
        /// </summary>
        private void SetDataFromModelToView()
        {
            view.CurPatient = model.Patient;
        }

        /// <summary>
        /// 设置数据从界面到数据模型
        /// </summary>
        private void SetDataFromViewToModel()
        {
            // Without a patient in the model, OK saves nothing.
            if (model.Patient == null)
            {
                return;
            }

            // Fields are copied into the model's own patient object rather than replacing it, so
            // every reference to that object sees the edits.
            IPatient localPatient = view.CurPatient;
            model.Patient.Name = localPatient.Name;
            model.Patient.Age = localPatient.Age;
            model.Patient.Telephone = localPatient.Telephone;
            model.Patient.TelType = localPatient.TelType;
            model.Patient.Sex = localPatient.Sex;
            model.Patient.Memo = localPatient.Memo;
        }

        /// <summary>
        /// 处理模型发送的检查病例号事件响应函数
        /// </summary>
        /// <param name="sender">消息的发送者</param>
        /// <param name="e">消息的内容</param>
        private void View_CheckNumber(object sender, CheckEventArgs<string> e)
        {
            long number = 0;
            // Empty text is allowed; null or non-numeric text such as "12a", or a number beyond
            // the long range, is an error without a message.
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
                // "0" and negative values are rejected.
                if (number <= 0)
                {
                    e.IsError = true;
                    return;
                }

                // Valid input is rewritten in canonical form, e.g. "0042" becomes "42".
                e.Obj = number.ToString();
            }
        }

        /// <summary>
        /// 处理模型发送的检查电话事件响应函数
        /// </summary>
        /// <param name="sender">消息的发送者</param>
        /// <param name="e">消息的内容</param>
        private void View_CheckTel(object sender, CheckEventArgs<string> e)
        {
            // The model judges e.Obj; on failure its message is shown through ErrorMsg.
            Tuple<bool, string> result = model.IsValidTelNumber(e.Obj);
            if (!result.Item1)
            {
                e.IsError = true;
                e.ErrorMsg = result.Item2;
            }
        }

        /// <summary>
        /// 处理模型发送的检查姓名事件响应函数
        /// </summary>
        /// <param name="sender">消息的发送者</param>
        /// <param name="e">消息的内容</param>
        private void View_CheckPatientName(object sender, CheckEventArgs<string> e)
        {
            // Same pattern as the telephone check, using the model's name rule instead.
            Tuple<bool, string> result = model.IsValidPatientName(e.Obj);
            if (!result.Item1)
            {
                e.IsError = true;
                e.ErrorMsg = result.Item2;
            }
        }
    }
}
