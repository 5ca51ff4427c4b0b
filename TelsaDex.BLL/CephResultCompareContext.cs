/*
 * Holds the state for comparing the results of two projects of one patient and raises events when
 * that comparison must be refreshed. The first project id, second project id and dentition stage
 * are the shared state. Patient, ResultCompareData and the enable flags are recomputed from that
 * state through IContext on every read. Changing the stage, the second project or, through
 * SelectFirstProject, the first project raises UpdateResultCompareData, and project changes also
 * raise UpdateControlState. The same object is the print context for the print dialog, and after
 * an S/N point check it passes its state to a resolved image-compare context.
 */
using TelsaDex.Model;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelsaDex.BLL
{
    internal class CephResultCompareContext : ICephResultCompareContext, IComparePrintContext
    {

        //公开属性

        private DentitionStage dentitionStage;
        /// <summary>
        /// 牙期
        /// </summary>
        public DentitionStage DentitionStage
        {
            get
            {
                return this.dentitionStage;
            }
            set
            {
                // The event fires only on a real change; the constructor writes the field
                // directly, so building the object raises nothing.
                if (this.dentitionStage != value)
                {
                    this.dentitionStage = value;
                    //从新出比对结果
                    UpdateResultCompareData?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private string firstProjectId;
        /// <summary>
        /// 第一个项目Id
        /// </summary>
        public string FirstProjectId
        {
            get
            {
                return this.firstProjectId;
            }
        }

        /// <summary>
        /// 病人
        /// </summary>
        public IPatient Patient
        {
            get
            {
                // Looked up again on each read, so it follows the current first project.
                return this.Context.GetPatientByProjectId(this.firstProjectId);
            }
        }

        /// <summary>
        /// 比对数据
        /// </summary>
        public ICephResultCompareDetail ResultCompareData
        {
            get
            {
                // Not cached: each read asks the context again with both ids and the current
                // stage.
                return this.Context.GetCompareResult(this.firstProjectId, this.secondProjectId, this.DentitionStage);
            }
        }

        //不要公开的属性
        private IContext Context
        {
            get;
            set;
        }

        private string secondProjectId;
        /// <summary>
        /// 第二个项目Id
        /// </summary>
        public string SecondProjectId
        {
            get
            {
                return this.secondProjectId;
            }
            set
            {
                if (this.secondProjectId != value)
                {
                    this.secondProjectId = value;

                    // Controls are updated before the compare data is refreshed.
                    this.UpdateControlState.Invoke(this, EventArgs.Empty);
                    //从新出比对结果
                    UpdateResultCompareData?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool PrintEnabled
        {
            get
            {
                // Printing needs a patient resolvable from the first project and a non-empty
                // second project id.
                return this.Patient != null && !string.IsNullOrEmpty(this.secondProjectId);
            }
        }

        public bool ImageCompareEnabled
        {
            get
            {
                // Same condition as PrintEnabled.
                return this.Patient != null && !string.IsNullOrEmpty(this.secondProjectId);
            }
        }

        public IList<ICephProject> ValidSecondProjects
        {
            get
            {
                var firstProject = this.Context.GetProjectById(this.firstProjectId);
                // Collects projects from every solution of the patient that are strictly newer
                // than the first project and share its prototype id, newest first. For example,
                // with the first project created at T1 and candidates at T3 and T2, the result is
                // T3 then T2; a project at T1 or earlier, or with another prototype, is left out.
                return this.Patient.Solutions.SelectMany(r => r.Projects)
                    .Where(r => r.CreateDate > firstProject.CreateDate && r.Prototype.Id == firstProject.Prototype.Id)
                    .OrderByDescending(r => r.CreateDate)
                    .ToList();
            }
        }

        //内部变量
        private TelsaDex.ViewInterface.IView mainView;

        public CephResultCompareContext(IContext context, string firstProjectId, string secondProjectId, DentitionStage dentitionStage,TelsaDex.ViewInterface.IView mainView)
        {
            // Only the context is checked; either project id may be empty, and ViewShown handles a
            // missing first project.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            this.Context = context;
            this.firstProjectId = firstProjectId;
            this.secondProjectId = secondProjectId;
            this.dentitionStage = dentitionStage;
            this.mainView = mainView;
        }

        #region ICephResultCompareContext 成员

        /// <summary>
        /// 打印
        /// </summary>
        public void Print()
        {
            // Registers this instance in the container under the name "ComparePrintContext" with
            // container-controlled lifetime before the print presenter is resolved.
            App.TelsaDexApp.GetMainContainer().RegisterInstance<IComparePrintContext>(
              "ComparePrintContext",
              this,
              new Microsoft.Practices.Unity.ContainerControlledLifetimeManager());

            var presenter = App.TelsaDexApp.GetMainContainer()
                .Resolve<TelsaDex.View.Presenter.PrintComparePresenter>();

            // Shown modally, owned by the main view.
            presenter.View.ShowDialog(this.mainView);
        }

        /// <summary>
        /// 选择第一个项目
        /// </summary>
        public void SelectFirstProject()
        {
            // Item2 of the search result is taken as the chosen project id.
            var projectinfo = this.Context.Search(false);

            // An empty id means nothing was chosen, so the state is left unchanged.
            if (string.IsNullOrEmpty(projectinfo.Item2))
            {
                return;
            }

            // Choosing the current first project again changes nothing and raises no events.
            if (projectinfo.Item2 == this.firstProjectId)
            {
                return;
            }

            this.firstProjectId = projectinfo.Item2;
            // The old second project may not be valid for the new first project, so it is cleared.
            // The field is written directly, so the SecondProjectId setter raises no extra events.
            this.secondProjectId = string.Empty;
            // Order of events: Reset, then UpdateControlState, then UpdateResultCompareData.
            this.Reset?.Invoke(this, EventArgs.Empty);
            this.UpdateControlState.Invoke(this, EventArgs.Empty);
            //从新出比对结果
            UpdateResultCompareData?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 窗体已经显示
        /// </summary>
        public void ViewShown()
        {
            // Opens the project search at once if the view was opened without a first project.
            if (string.IsNullOrEmpty(this.firstProjectId))
            {
                this.SelectFirstProject();
            }
        }

        /// <summary>
        /// 像比较
        /// </summary>
        public void ImageFusion()
        {
            // The override keys follow the constructor parameter names of the image-compare
            // context.
            var overrides = new Microsoft.Practices.Unity.ParameterOverrides();
            overrides.Add("context", this.Context);
            overrides.Add("firstProjectId", this.firstProjectId);
            // The override key must match the constructor parameter name of the resolved
            // image-compare context, or Unity cannot apply it.
            overrides.Add("secondProjectId", this.secondProjectId);
            overrides.Add("dentitionStage", this.dentitionStage);
            overrides.Add("mainView", this.mainView);

            // The S/N check runs after the overrides are built but before anything is resolved, so
            // a failed check opens no window.
            if (!this.PermitImageCompare()) return;

            var model = App.TelsaDexApp.GetMainContainer().Resolve<ICephImageCompareContext>(overrides);

            // The resolved compare context is passed to the presenter as its "model" parameter.
            var presenter = App.TelsaDexApp.GetMainContainer().Resolve<TelsaDex.View.Presenter.ImageFusionPresenter>(
                new Microsoft.Practices.Unity.ParameterOverride("model", model));

            presenter.View.ShowDialog();
        }

        /// <summary>
        /// Returns true only when both projects have a point whose meta text is "S" and one whose
        /// meta text is "N". If the first project has S and N but the second has only S, the result
        /// is false and the warning is raised.
        /// </summary>
        private bool PermitImageCompare()
        {
            //得到第一个项目
            var firstProject = this.Context.GetProjectById(this.firstProjectId);
            //检查二维比对的点是否存在
            var firstProjectS = firstProject.Points
                .FirstOrDefault(r => r.PointMeta.Text == "S");
            var firstProjectN = firstProject.Points
                .FirstOrDefault(r => r.PointMeta.Text == "N");

            //得到第二个项目
            var secondProject = this.Context.GetProjectById(this.secondProjectId);
            //检查二维比对的点是否存在
            var secondProjectS = secondProject.Points
                .FirstOrDefault(r => r.PointMeta.Text == "S");
            var secondProjectN = secondProject.Points
                .FirstOrDefault(r => r.PointMeta.Text == "N");

            //2个的都有 就返回verify
            if (firstProjectS != null && firstProjectN != null
                && secondProjectS != null && secondProjectN != null)
            {
                return true;
            }

            //只要有一个没有 就返回no
            var messageArgs = new MessageEventArgs()
            {
                Buttons = MessageButtons.OK,
                Caption = TelsaDex.App.TelsaDexApp.ApplicationName,
                DefaultButton = MessageDefaultButton.Button1,
                Icon = MessageIcon.Warning,
                Text = "没有标识S,N关键点，无法进行图像比较。",
            };
            // Nothing is shown if no handler is attached; the method still returns false.
            this.ShowFusionMessage?.Invoke(this, messageArgs);

            return false;
        }

        #endregion

        #region IComparePrintContext 成员

        /// <summary>
        /// These explicit members forward to the live context values, so the print view sees the
        /// same data as this context.
        /// </summary>
        IClinic IComparePrintContext.ClnicInfo
        {
            get
            {
                return this.Context.ClinicInfo;
            }
        }

        IPatient IComparePrintContext.PatientInfo
        {
            get
            {
                return this.Patient;
            }
        }

        ICephResultCompareDetail IComparePrintContext.CompareResult
        {
            get
            {
                return this.ResultCompareData;
            }
        }

        DentitionStage IComparePrintContext.DentitionStage
        {
            get
            {
                return this.DentitionStage;
            }
        }

        #endregion

        /// <summary>
        /// Raised when the stage, the second project or the first project changes.
        /// </summary>
        public event EventHandler UpdateResultCompareData;

        /// <summary>
        /// Raised only from SelectFirstProject.
        /// </summary>
        public event EventHandler Reset;

        public event EventHandler UpdateControlState;

        /// <summary>
        /// 融合前提示
        /// </summary>
        public event ShowMessagetEventHandler ShowFusionMessage;
    }
}
