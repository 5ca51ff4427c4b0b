/*
 * Drives the screen that compares a patient's first project with a chosen second one. Initialize
 * subscribes six view events and four model events. It then fills the view from the model:
 * patient, first project name, second project choices and selected id, control enables, stage and
 * compare rows. User actions are forwarded to model calls or property writes. The model answers
 * through its events, which this class turns back into view updates: new rows, a re-fill after a
 * reset, button states or a message box.
 */
using System;
using System.Collections.Generic;
using TelsaDex.Model;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.Presenter
{
    /// <summary>
    /// 结果对比界面展示类
    /// </summary>
    public class DataComparePresenter
    {
        /// <summary>
        /// 显示的结果对比界面
        /// </summary>
        private IDataCompareView view;

        /// <summary>
        /// 对应的结果对比模型
        /// </summary>
        private ICephResultCompareContext model;

        /// <summary>
        /// 显示当前的界面
        /// </summary>
        public IView View
        {
            get { return view; }
        }

        /// <summary>
        /// 初始化结果对比界面
        /// </summary>
        /// <param name="view">结果对比界面</param>
        /// <param name="model">结果对比模型</param>
        public DataComparePresenter(IDataCompareView view, ICephResultCompareContext model)
        {
            // Stores both; Initialize must be called to subscribe events and fill the view.
            this.view = view;
            this.model = model;
        }

        /// <summary>
        /// 初始化结果对比界面
        /// </summary>
        public void Initialize()
        {
            // 注册界面事件响应函数
            view.PrintResult += View_PrintResult;
            view.FirstValueSelect += View_FirstValueSelect;
            view.LastValueSelect += View_LastValueSelect;
            view.ChangeStandardValue += View_ChangeStandardValue;
            view.AfterShown += View_AfterShown;
            view.ImageFusion += View_ImageFusion;

            // 注册模型事件相应函数
            model.UpdateResultCompareData += Model_UpdateResultCompareData;
            model.Reset += Model_Reset;
            model.UpdateControlState += Model_UpdateControlState;
            model.ShowFusionMessage += Model_ShowFusionMessage;

            // 完成初始化工作
            SetDataFromModelToView();
            // Enables and stage are set here even when SetDataFromModelToView returned early
            // because Patient was null.
            view.PrintEnabled = model.PrintEnabled;
            view.ImageFusionEnabled = model.ImageCompareEnabled;
            view.SelectedStage = model.DentitionStage;
            // Rows are only pushed when the model already holds compare data; otherwise the view
            // keeps its list until UpdateResultCompareData fires.
            if (model.ResultCompareData != null)
            {
                view.ListData = model.ResultCompareData.Items;
            }
        }

        /// <summary>
        /// 模型发送的弹出窗口请求
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">弹出窗口的参数包</param>
        private void Model_ShowFusionMessage(object sender, MessageEventArgs e)
        {
            view.ShowMessage(e.Text, e.Caption, e.Buttons, e.Icon, e.DefaultButton);
        }

        /// <summary>
        /// 处理图像融合按钮事件响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void View_ImageFusion(object sender, EventArgs e)
        {
            model.ImageFusion();
        }

        /// <summary>
        /// 处理界面完成显示的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void View_AfterShown(object sender, EventArgs e)
        {
            model.ViewShown();
        }

        /// <summary>
        /// 处理更改模版阶段的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void View_ChangeStandardValue(object sender, EventArgs e)
        {
            // The model is given the stage chosen in the view; this presenter does not refresh the
            // rows itself here.
            model.DentitionStage = view.SelectedStage;
        }

        /// <summary>
        /// 处理模型发送的更新按钮状态的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void Model_UpdateControlState(object sender, EventArgs e)
        {
            view.PrintEnabled = model.PrintEnabled;
            view.ImageFusionEnabled = model.ImageCompareEnabled;
        }

        /// <summary>
        /// 处理模型重置的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void Model_Reset(object sender, EventArgs e)
        {
            // A reset re-runs the model-to-view fill, but control enables and compare rows are not
            // refreshed by this handler.
            SetDataFromModelToView();
        }

        /// <summary>
        /// 处理第二张图像名字选择的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void View_LastValueSelect(object sender, EventArgs e)
        {
            // Choosing the second project only writes its id to the model.
            SetDataFromViewToModel();
        }

        /// <summary>
        /// 处理重选第一张图名字的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void View_FirstValueSelect(object sender, EventArgs e)
        {
            // The first project choice is left entirely to the model; no id is read from the view.
            model.SelectFirstProject();
        }

        /// <summary>
        /// 处理更新结果对比的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void Model_UpdateResultCompareData(object sender, EventArgs e)
        {
            // Replaces the whole row list with the model's current Items.
            view.ListData = model.ResultCompareData.Items;
        }

        /// <summary>
        /// 处理打印按钮点击的响应函数
        /// </summary>
        /// <param name="sender">触发此函数的对象本身</param>
        /// <param name="e">任意类型参数包</param>
        private void View_PrintResult(object sender, EventArgs e)
        {
            model.Print();
        }

        /// <summary>
        /// 设置数据从模型到界面中
        /// </summary>
        private void SetDataFromModelToView()
        {
            // Without a patient nothing is pushed, so the view keeps whatever it showed before.
            if (model.Patient == null)
            {
                return;
            }
            view.CurPatient = model.Patient;
            // Each item pairs a project Id with its Name; a null ValidSecondProjects yields an
            // empty list rather than no list.
            List<Tuple<string, string>> items = new List<Tuple<string, string>>();
            if (model.ValidSecondProjects != null)
            {
                foreach (ICephProject project in model.ValidSecondProjects)
                {
                    items.Add(new Tuple<string, string>(project.Id, project.Name));
                }
            }

            // Scans every solution of the patient and compares its first project's Id with
            // FirstProjectId; if several match, the last one's name stays, and if none match
            // FirstProjectName is not touched.
            foreach (ICephSolution solution in model.Patient.Solutions)
            {
                if (solution.Projects[0].Id == model.FirstProjectId)
                {
                    // The display name comes from the solution, not from the project.
                    view.FirstProjectName = solution.Name;
                }
            }

            // The item list is assigned first and the selected second id after it, so the
            // selection refers to the list just built.
            view.Projects = items;
            view.SecondProjectID = model.SecondProjectId;
        }

        /// <summary>
        /// 设置数据从界面到模型中
        /// </summary>
        private void SetDataFromViewToModel()
        {
            // Only the second project id flows back; the first project is changed through
            // SelectFirstProject instead.
            model.SecondProjectId = view.SecondProjectID;
        }
    }
}
