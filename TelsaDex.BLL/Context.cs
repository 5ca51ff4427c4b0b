/*
 * Keeps the state of the open cephalometric session: the current patient, the open project, the
 * tracing prototype in use, a dirty flag, and the licence result from the server. Edits to points,
 * profiles, the ruler and the conclusion change the open project through the shared unit of work
 * and set docChanged. Nothing is written until Save or CanCloseCurProject commits or discards
 * those changes. Settings dialogs instead load their data in a separate short-lived unit of work,
 * commit it there, then refresh the shared one. Initialize must run before anything reads
 * authResult or curPrototype. MainViewShown then does startup checks, and Buy and TradePay handle
 * payment and poll for the new licence.
 */
using TelsaDex.App;
using TelsaDex.AOP.Logging;
using TelsaDex.Common.PhysicalQuantity;
using TelsaDex.Config;
using TelsaDex.Model;
using TelsaDex.Util.Config;
using TelsaDex.Util.ImageProcess;
using TelsaDex.Util.Version;
using TelsaDex.Util.Widget;
using TelsaDex.View.Presenter;
using TelsaDex.BLL.Authorization;
using TelsaDex.ViewInterface;
using CyreTro;
using Microsoft.Practices.Unity;
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Reflection;
using System.Net;
using System.Text;

namespace TelsaDex.BLL
{
    /// <summary>
    /// One object serves the main, print, contact and feedback views through several interfaces, so
    /// each of them reads the same open project, patient and licence state.
    /// </summary>
    class Context : IContext, IDisposable, IPrintContext, IContactUsContext, IFeedbackContext
    {
        private const int maxCountOfPushNotify = 5;
        /// <summary>
        /// Shown by Buy when the trade service cannot be reached. Unlike NETWORK_ERROR_EXIT_MSG it
        /// is only a message, and the application keeps running.
        /// </summary>
        private const string NETWORK_ERROR_MSG = "当前网络状况异常，请确认网络状态或联系网络管理员。";
        /// <summary>
        /// Polling period handed to AuthResultPoller in Buy after TradePay reports a confirmed
        /// payment, together with MAX_COUNT_TRADE_QUERY as the number of polls (12).
        /// </summary>
        private const int PERIOD_TRADE_QUERY1 = 5000;
        /// <summary>
        /// Shorter polling period used by TradePay while the QR dialog is open. That poller is
        /// given a count of -1 and is stopped by Cancel when the dialog closes.
        /// </summary>
        private const int PERIOD_TRADE_QUERY2 = 500;
        /// <summary>
        /// Number of polls Buy allows after a confirmed payment, paired with PERIOD_TRADE_QUERY1.
        /// </summary>
        private const int MAX_COUNT_TRADE_QUERY = 12;

        #region 构造器
        /// <summary>
        /// 构造Context实例
        /// </summary>
        /// <param name="unitOfWork">具体工作单元实例</param>
        public Context(IUnitOfWork unitOfWork)
        {
            // Every member reads or commits through unitOfWork, so a null is rejected here rather
            // than failing later at some unrelated call.
            if (unitOfWork == null)
            {
                throw new ArgumentNullException("unitOfWork");
            }

            this.unitOfWork = unitOfWork;
        }
        #endregion

        #region 只读属性
        /// <summary>
        /// 判断自定义的描点法是否已存在
        /// </summary>
        public bool CustomPrototypeExisted
        {
            get
            {
                // The custom prototype is identified only by the Name "C". CustomPrototypeSetting
                // creates it under that same name, so both must change together.
                return (unitOfWork
                    .CephPrototypeRepository
                    .FindAll()
                    .Where(r => r.Name == "C")
                    .FirstOrDefault()) != null;
            }
        }

        /// <summary>
        /// 当前存储病患信息的实例
        /// </summary>
        public IPatient CurPatient
        {
            get
            {
                return curPatient;
            }
        }

        /// <summary>
        /// 当前项目图像的牙齿发育阶段
        /// </summary>
        public DentitionStage DentitionStage
        {
            get
            {
                // With no open project the default stage comes from the first environment record.
                // That record is dereferenced directly, so it must exist.
                if (curProject == null)
                {
                    return unitOfWork.EnviromentRepository.FirstOrDefault().DefaultDentitionStage;
                }
                return this.curProject.Stage;
            }

            set
            {
                // Setting the same stage again, or setting it with no project open, does nothing,
                // so the document is not marked dirty and results are not recomputed needlessly.
                if ((this.curProject != null) && (this.curProject.Stage != value))
                {
                    this.docChanged = true;
                    this.curProject.Stage = value;
                    // Expected values depend on the stage, so the result view is told to
                    // recalculate.
                    this.UpdateCephResult?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 当前项目内存实例
        /// </summary>
        public ICephProject CurProject
        {
            get
            {
                return curProject;
            }
        }

        /// <summary>
        /// 当前项目图像的描点法对象
        /// </summary>
        public ICephPrototype CurPrototype
        {
            get
            {
                return curPrototype;
            }
        }

        /// <summary>
        /// 关闭当前项目
        /// </summary>
        public bool CanCloseCurProject
        {
            get
            {
                // Reading this property is not a pure check. When there are unsaved edits it asks
                // the user, and then saves, discards or refuses. It returns false only for Cancel.
                if (this.docChanged)
                {
                    MessageEventArgs arg = new MessageEventArgs();
                    arg.Buttons = MessageButtons.YesNoCancel;
                    arg.Caption = TelsaDexApp.ApplicationName;
                    arg.Text = "当前图像已发生变更，是否保存变更信息？";
                    arg.Icon = MessageIcon.Question;
                    ShowMessage?.Invoke(this, arg);
                    if (arg.Result == MessageResult.Cancel)
                    {
                        return false;
                    }
                    else if (arg.Result == MessageResult.No)
                    {
                        // DiscardAllChanged works on the whole shared unit of work, so every
                        // pending change is dropped, not only those of the open project.
                        unitOfWork.DiscardAllChanged();
                    }
                    else
                    {
                        // Save(true): if the project has never been named and the user cancels the
                        // name dialog, the pending changes are discarded instead of being kept.
                        Save(true);
                    }
                    // The flag is cleared after either Yes or No, so a second read of this
                    // property returns true without asking again.
                    this.docChanged = false;
                }
                return true;
            }
        }

        /// <summary>
        /// 获取头影测量结论内容
        /// </summary>
        public string Conclusion
        {
            get
            {
                if (curProject == null) return string.Empty;
                return curProject.Result.Conclusion;
            }

            set
            {
                // Only marks the result for update in the shared unit of work; the conclusion is
                // persisted on the next commit, by Save or by CanCloseCurProject.
                curProject.Result.Conclusion = value;
                unitOfWork.CephResultRepository.Update(curProject.Result);
                this.docChanged = true;
            }
        }

        /// <summary>
        /// 齿科整形诊所信息维护实例
        /// </summary>
        public IClinic ClinicInfo
        {
            get
            {
                // Returns null until ClinicInfoSetting has inserted the first clinic record.
                return unitOfWork.ClinicRepository.FirstOrDefault();
            }
        }

        /// <summary>
        /// 应用程序状态
        /// </summary>
        public AppState AppState
        {
            // Maps the server licence status to the UI state. A new, unsaved project is treated
            // differently when the quota is used up or the term is over. When exhausted, a new
            // project gives TrialExpiredButProjectOperating and an opened one gives AuthExpired. When
            // overdue, a new project is still usable (AuthExpiredButProjectOperating) and an opened one is not.
            // isNewProject is set by CreateProjectWithImage and cleared by OpenProject.
            get
            {
                switch (authResult.Status)
                {
                    case AuthorizationStatus.Trial:
                    case AuthorizationStatus.AuthValidation:
                        return AppState.Normal;
                    case AuthorizationStatus.TrialExpired:
                        if (isNewProject)
                            return AppState.TrialExpiredButProjectOperating;
                        else
                            return AppState.AuthExpired;
                    // Unregistered, and any status not listed in this switch, fall to
                    // TrialExpired. Because Initialize starts with Unregistered, the UI shows
                    // TrialExpired until MainViewShown stores the server's answer.
                    case AuthorizationStatus.Unregistered:
                        return AppState.TrialExpired;
                    default:
                        return AppState.TrialExpired;
                    case AuthorizationStatus.AuthExpired:
                        if (isNewProject)
                            return AppState.AuthExpiredButProjectOperating;
                        else
                            return AppState.TrialExpired;
                }
            }
        }
        #endregion

        #region 事件
        /// <summary>
        /// 响应ChangePrototypeCommand事件
        /// </summary>
        public event PrototypeChangedEventHandler PrototypeChanged;

        /// <summary>
        /// 响应ProjectResultChanged事件
        /// </summary>
        public event EventHandler UpdateCephResult;

        /// <summary>
        /// 响应病患信息变更
        /// </summary>
        public event EventHandler CurPatientChanged;

        /// <summary>
        /// 响应内存中项目变更
        /// </summary>
        public event EventHandler<ProjectType> CurProjectChanged;

        /// <summary>
        /// 显示消息
        /// </summary>
        public event ShowMessagetEventHandler ShowMessage;

        /// <summary>
        /// 退出应用程序
        /// </summary>
        public event EventHandler<string> ApplicationExit;

        /// <summary>
        /// 切换应用程序状态
        /// </summary>
        public event EventHandler<AppState> SwitchAppState;

        /// <summary>
        /// 显示通知
        /// </summary>
        public event EventHandler<IEnumerable<IServerNotify>> ShowServerNotifications;

        /// <summary>
        /// 项目名称变更
        /// </summary>
        public event EventHandler ProjectNameChanged;
        #endregion

        #region 公开方法

        /// <summary>
        /// 查看有关软件信息
        /// </summary>
        public void About()
        {
            // Reads authResult, so Initialize must already have run.
            IAboutView aboutView = TelsaDexApp.GetMainContainer().Resolve<IAboutView>();
            aboutView.SetInfo(authResult.MachineId, authResult.Status.GetDescription(), authResult.UsageMessage);
            aboutView.ShowDialog();
        }

        /// <summary>
        /// 打开联系我们窗体
        /// </summary>
        public void ContactUs()
        {
            ContactUsPresenter presenter = TelsaDexApp.GetMainContainer().Resolve<ContactUsPresenter>();
            presenter.View.ShowDialog(MainView);
        }

        /// <summary>
        /// 分析当前内存中项目的测量数据
        /// </summary>
        /// <returns>返回结果数据</returns>
        public ICephResultDetail AnalysisCephResult()
        {
            // All relationship values are computed once, keyed by relationship id. The loop then
            // walks curPrototype's relationships in Sequence order, so the calculator's dictionary
            // needs an entry for each of those ids. ChangePrototype and OpenProject keep
            // curPrototype and curProject.Prototype in step.
            Dictionary<string, IQuantity> results = TelsaDexApp.GetMainContainer().Resolve<IRelationshipCalculator>().CalcAllRelationship(curProject);
            CephResultDetail ret = new CephResultDetail();
            List<ICephResultItem> list = new List<ICephResultItem>();
            ret.Items = list;
            foreach (var item in curPrototype.Relationships.OrderBy(r => r.Sequence))
            {
                CephResultItem cri = new CephResultItem();
                cri.ItemMeta = item;
                cri.ActualValue = results[item.Id];
                IQuantity expectedValue = item.GetExpectedValue(curProject.Stage);
                // Items with no expected value for this dentition stage, or no measured value yet,
                // get no delta and stay Normal, so untraced items are never flagged as out of
                // range.
                if ((expectedValue != null) && (cri.ActualValue != null))
                {
                    var tuple = CalcResultDelta(expectedValue, cri.ActualValue);
                    cri.Delta = tuple.Item1;
                    cri.ResultRange = tuple.Item2;
                }
                else
                {
                    cri.Delta = null;
                    cri.ResultRange = ResultRange.Normal;
                }
                list.Add(cri);
            }
            return ret;
        }

        /// <summary>
        /// 清除当前内存中项目的所有描点
        /// </summary>
        public bool ClearAllPoints()
        {
            // The second button, Cancel, is the default, so pressing Enter does not wipe the
            // tracing.
            MessageEventArgs arg = new MessageEventArgs();
            arg.Icon = MessageIcon.Question;
            arg.Buttons = MessageButtons.OKCancel;
            arg.Caption = TelsaDex.App.TelsaDexApp.ApplicationName;
            arg.DefaultButton = MessageDefaultButton.Button2;
            arg.Text = "当前画面上所有已描画的点都将被清除，确认继续吗？";
            ShowMessage?.Invoke(this, arg);
            // Only an explicit Cancel stops the clear. Any other result proceeds.
            if (arg.Result == MessageResult.Cancel)
            {
                return false;
            }
            // Points go first. DelCephPoint also removes the first profile built on each point,
            // and DelAllProfiles then removes any profiles left over. Listeners recompute once at
            // the end.
            DeleteAllPoints();
            DelAllProfiles();
            UpdateCephResult?.Invoke(this, EventArgs.Empty);
            return true;
            
        }

        /// <summary>
        /// 当前项目与选中项目进行比较
        /// </summary>
        /// <param name="projectId"></param>
        public void CompareTo(string projectId)
        {
            // The override names must match the constructor parameter names of the resolved
            // compare context and presenter types.
            ParameterOverrides parameter = new ParameterOverrides();
            parameter.Add("context", this);
            // With no project id the compare dialog opens with both project ids empty and the
            // environment's default stage.
            if (string.IsNullOrEmpty(projectId))
            {
                parameter.Add("firstProjectId", string.Empty);
                parameter.Add("secondProjectId", string.Empty);
                parameter.Add("dentitionStage", unitOfWork.EnviromentRepository.FirstOrDefault().DefaultDentitionStage);
            }
            else
            {
                ICephProject other = GetProjectById(projectId);
                // Results are only comparable under the same prototype, because each prototype has
                // its own set of relationships. The dialog is not opened in that case.
                if (this.curProject.Prototype.Id != other.Prototype.Id)
                {
                    MessageEventArgs arg = new MessageEventArgs();
                    arg.Buttons = MessageButtons.OK;
                    arg.Caption = TelsaDexApp.ApplicationName;
                    arg.Text = "两次测量选择了不同的分析方法，无法进行比较。";
                    arg.Icon = MessageIcon.Information;
                    ShowMessage?.Invoke(this, arg);
                    return;
                }
                string first = this.curProject.Id;
                string second = projectId;
                // The older project is always passed as first, so a delta reads as a change over
                // time. If the open project was created after the other one, the two ids swap
                // places.
                if (this.curProject.CreateDate > other.CreateDate)
                {
                    first = projectId;
                    second = this.curProject.Id;
                }
                parameter.Add("firstProjectId", first);
                parameter.Add("secondProjectId", second);
                parameter.Add("dentitionStage", this.curProject.Stage);
            }
            parameter.Add("mainView", MainView);
            // The compare context is built with this Context and the chosen ids, and is then
            // handed to the presenter as its model.
            ICephResultCompareContext ctx = TelsaDexApp.GetMainContainer().Resolve<ICephResultCompareContext>(parameter);
            DataComparePresenter presenter = TelsaDexApp.GetMainContainer().Resolve<DataComparePresenter>(new ParameterOverride("model", ctx));
            presenter.View.ShowDialog();
        }

        /// <summary>
        /// 删除指定的描点
        /// </summary>
        /// <param name="pointMetaId"></param>
        public void DelCephPoint(string pointMetaId)
        {
            // Points are looked up by their meta id, so each point type is expected to appear at
            // most once in a project. An unknown id does nothing.
            ICephPoint point = curProject.Points.FirstOrDefault(r => r.PointMeta.Id == pointMetaId);
            if (point != null)
            {
                // A profile's name is its point texts joined together (see ProfileName). For
                // example, a point with text "ANS" matches a profile whose name is "PNSANSA". Only
                // the first matching profile is removed, and the break also leaves the loop before
                // it iterates further over the collection that DelProfile has just changed.
                foreach (var item in curProject.Profiles)
                {
                    if (ProfileName(item).Contains(point.PointMeta.Text))
                    {
                        DelProfile(item.Id);
                        break;
                    }
                }

                // The point is removed from the repository so the next commit deletes it, and from
                // the project's collection so the views stop drawing it at once.
                unitOfWork.CephPointRepository.Remove(point);
                curProject.Points.Remove(point);
                this.docChanged = true;
                UpdateCephResult?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 获取所有病人资料
        /// </summary>
        /// <returns></returns>
        public IList<IPatient> GetAllPatientInfo()
        {
            return unitOfWork.PatientRepository.FindAll().ToList();
        }

        /// <summary>
        /// 根据病人Id查询病患对象
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public IPatient GetPatientById(string patientId)
        {
            return unitOfWork.PatientRepository.FindById(patientId);
        }

        /// <summary>
        /// 根据项目Id查询项目对象
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public ICephProject GetProjectById(string projectId)
        {
            return unitOfWork.ProjectRepository.FindById(projectId);
        }

        /// <summary>
        /// 移动描点
        /// </summary>
        /// <param name="pointId"></param>
        /// <param name="newValue"></param>
        public void MoveCephPoint(string pointId, Point newValue)
        {
            // The id must belong to a point of the open project. Each coordinate is a separate
            // quantity whose scalar lives in Value.X, which is why the Y coordinate is also
            // written to Value.X.
            ICephPoint pnt = this.curProject.Points.FirstOrDefault(r => r.Id == pointId);
            pnt.Location.X.Value.X = newValue.X;
            pnt.Location.Y.Value.X = newValue.Y;
            unitOfWork.CephPointRepository.Update(pnt);
            this.docChanged = true;
            this.UpdateCephResult(this, EventArgs.Empty);
        }

        /// <summary>
        /// 购买
        /// </summary>
        public void Purchase()
        {
            Buy();
        }

        /// <summary>
        /// 保存当前内存中项目
        /// </summary>
        /// <param name="isSwitchProject"></param>
        public void Save(bool isSwitchProject)
        {
            // A project with no name has not been saved yet (it came from an imported image). It
            // goes through the save dialog to pick a name, maker and patient. A named project is
            // simply committed.
            if (string.IsNullOrEmpty(curProject.Name))
            {
                // The dialog is given prePatientId, the id of the last patient opened or saved, so
                // it can start with that patient.
                IProjectSaveContext arg = TelsaDexApp.GetMainContainer().Resolve<IProjectSaveContext>(new ParameterOverride("patientId", prePatientId));
                arg.ProjectName = GetDefaultProjectName();
                SaveDataPresenter presenter = TelsaDexApp.GetMainContainer().Resolve<SaveDataPresenter>(new ParameterOverride("model", arg));
                if (presenter.View.ShowDialog(MainView) == CephDialogResult.Cancel)
                {
                    // Cancel while switching projects throws the pending edits away. Cancel during
                    // a plain save leaves them pending, and docChanged stays set.
                    if (isSwitchProject)
                    {
                        unitOfWork.DiscardAllChanged();              
                    }
                }
                else
                {
                    curProject.Name = arg.ProjectName.Trim();
                    curProject.ModifyDate = DateTime.Now;
                    curProject.CreateDoc = arg.MakerName.Trim();
                    // The prototype in use is stamped on the project before the commit, so
                    // reopening it restores the same tracing method.
                    curProject.Prototype = CurPrototype;
                    // The patient, solution and project are attached before the commit, so all of
                    // them are written together in a single commit.
                    AttachCurProjectToPatient(arg.Patient);
                    SaveCurProject();          
                    // The patient changes only when the dialog returned a different object.
                    // prePatientId follows it, so the next save dialog starts with this patient.
                    if (!object.ReferenceEquals(curPatient, arg.Patient))
                    {
                        curPatient = arg.Patient;
                        prePatientId = CurPatient.Id;
                        CurPatientChanged?.Invoke(this, EventArgs.Empty);
                    }
                }   
            }
            else
            {
                SaveCurProject();
            }
        }

        /// <summary>
        /// 编辑病患信息
        /// </summary>
        public void EditCurPatient()
        {
            // The patient is edited and committed in a separate unit of work, so pending project
            // edits in the shared unit are not committed along with it. curPatient must not be
            // null here.
            using (IUnitOfWork newUnitOfWork = TelsaDexApp.GetMainContainer().Resolve<IUnitOfWork>())
            {
                IPatient patient = newUnitOfWork.PatientRepository.FindById(this.curPatient.Id);

                if (this.EditPatientinfo(patient))
                {
                    newUnitOfWork.PatientRepository.Update(patient);
                    newUnitOfWork.Commit();

                    // Refresh reloads the shared unit's copy of the patient from the store, so it
                    // picks up the values just committed.
                    this.unitOfWork.PatientRepository.Refresh(this.curPatient);
                    if (CurPatientChanged != null)
                    {
                        CurPatientChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// 设置机构信息
        /// </summary>
        public void ClinicInfoSetting()
        {
            // On first use a clinic record is created and inserted. If the dialog is cancelled,
            // the using block disposes the unit without a commit, so no empty record is stored.
            using (IUnitOfWork newUnitOfWork = TelsaDexApp.GetMainContainer().Resolve<IUnitOfWork>())
            {
                IClinic info = newUnitOfWork.ClinicRepository.FirstOrDefault();
                if (info == null)
                {
                    info = TelsaDexApp.GetMainContainer().Resolve<IClinic>();
                    info.Id = Guid.NewGuid().To32DigitsString();
                    newUnitOfWork.ClinicRepository.Insert(info);
                }

                IClinicSettingContext ctx = TelsaDexApp.GetMainContainer().Resolve<IClinicSettingContext>(new ParameterOverride("clinicinfo", info));
                EditClinicPresenter presenter = TelsaDexApp.GetMainContainer().Resolve<EditClinicPresenter>(new ParameterOverride("model", ctx));
                if (presenter.View.ShowDialog(MainView) == CephDialogResult.Cancel)
                {
                    return;
                }
                // The dialog must leave Name, Address and Web non-null, because each of them is
                // trimmed without a null check.
                info.Name = info.Name.Trim();
                info.Address = info.Address.Trim();
                info.Web = info.Web.Trim();
                newUnitOfWork.Commit();

                // The shared unit's clinic copy is refreshed, so ClinicInfo and the print context
                // show the saved values.
                IClinic result = this.unitOfWork.ClinicRepository.FirstOrDefault();
                if (result != null)
                {
                    this.unitOfWork.ClinicRepository.Refresh(result);
                }
            }
        }

        /// <summary>
        /// 自定义描点法配置
        /// </summary>
        public void CustomPrototypeSetting()
        {
            // The relationship catalogue, sorted by Sequence, and the custom prototype "C" are
            // loaded in a separate unit of work. Changes are committed there and then refreshed
            // into the shared unit.
            using (IUnitOfWork newUnitOfWork = TelsaDexApp.GetMainContainer().Resolve<IUnitOfWork>())
            {
                IOrderedEnumerable<IRelationshipMeta> sortedRelationships = newUnitOfWork.RelationshipMetaRepository.FindAll().OrderBy(r => r.Sequence);
                ICephPrototype cp = newUnitOfWork
                                        .CephPrototypeRepository
                                        .FindAll()
                                        .Where(r => r.Name == "C")
                                        .FirstOrDefault();
                // The relationships the dialog starts with as selected: an empty list for a new
                // prototype, otherwise the prototype's current set.
                IList<IRelationshipMetaSummary> sourceRelationships = null;
                if (cp == null)
                {
                    cp = TelsaDexApp.GetMainContainer().Resolve<ICephPrototype>();
                    cp.Id = Guid.NewGuid().To32DigitsString();
                    cp.Name = "C";
                    newUnitOfWork.CephPrototypeRepository.Insert(cp);
                    sourceRelationships = new List<IRelationshipMetaSummary>();
                }
                else
                {
                    sourceRelationships = cp.Relationships.Cast<IRelationshipMetaSummary>().ToList();
                }
                ICustomPrototypeContext ctx = TelsaDexApp.GetMainContainer().Resolve<ICustomPrototypeContext>(new ParameterOverride("relationships", sortedRelationships),
                                                                                                        new ParameterOverride("selectedItems", sourceRelationships));
                CustomPointsPresenter presenter = TelsaDexApp.GetMainContainer().Resolve<CustomPointsPresenter>(new ParameterOverride("model", ctx));
                if (presenter.View.ShowDialog(MainView) == CephDialogResult.Cancel)
                {
                    return;
                }
                // CustomPrototypeExisted queries the shared unit, not newUnitOfWork. For a
                // prototype inserted just now it is false and the clearing step is skipped.
                // Otherwise both sides of each link are removed before the new selection is added.
                if (this.CustomPrototypeExisted)
                {
                    foreach (var item in cp.Relationships)
                    {
                        item.Prototypes.Remove(cp);                      
                        newUnitOfWork.RelationshipMetaRepository.Update(item);
                    }
                    cp.Relationships.Clear();
                    newUnitOfWork.CephPrototypeRepository.Update(cp);
                }
                // Selected items are stored as relationship metas. The 'as' cast gives null for an
                // item that is not an IRelationshipMeta.
                foreach (var item in ctx.SelectedItems)
                {
                    cp.Relationships.Add(item as IRelationshipMeta);
                }
                newUnitOfWork.Commit();

                // First() cannot come up empty here, because the commit above has stored the
                // prototype named "C".
                ICephPrototype result = unitOfWork.CephPrototypeRepository.FindAll().Where(r => r.Name == "C").First();
                unitOfWork.CephPrototypeRepository.Refresh(result);
                if (this.curProject != null)
                {
                    // Views are told to redraw and recalculate only when the open project traces
                    // with the custom prototype.
                    if (this.curProject.Prototype.Id == result.Id)
                    {
                        this.PrototypeChanged?.Invoke(this, EventArgs.Empty);
                        this.UpdateCephResult?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// 其他项配置
        /// </summary>
        public void OtherSetting()
        {
            // The environment and the prototype list, sorted by Name in descending order, are
            // edited in a separate unit. The refresh afterwards makes new defaults visible to
            // DentitionStage, StartProjectRuler and the next imported image.
            using (IUnitOfWork newUnitOfWork = TelsaDexApp.GetMainContainer().Resolve<IUnitOfWork>())
            {
                IEnviroment info = newUnitOfWork.EnviromentRepository.FirstOrDefault();
                var prototypes = newUnitOfWork.CephPrototypeRepository.FindAll().OrderByDescending(r => r.Name);
                IEnviromentContext ctx = TelsaDexApp.GetMainContainer().Resolve<IEnviromentContext>(new ParameterOverride("enviroment", info), new ParameterOverride("prototypes", prototypes));
                EditOtherInfoPresenter presenter = TelsaDexApp.GetMainContainer().Resolve<EditOtherInfoPresenter>(new ParameterOverride("model", ctx));
                if (presenter.View.ShowDialog(MainView) == CephDialogResult.Cancel)
                {
                    return;
                }
                newUnitOfWork.EnviromentRepository.Update(info);
                newUnitOfWork.Commit();

                IEnviroment readResult = this.unitOfWork.EnviromentRepository.FirstOrDefault();
                this.unitOfWork.EnviromentRepository.Refresh(readResult);
            }
        }

        /// <summary>
        /// 设置标尺，单位：mm
        /// </summary>
        /// <param name="value"></param>
        /// <param name="beginPoint"></param>
        /// <param name="endPoint"></param>
        public void SetRuler(int value, Point beginPoint, Point endPoint)
        {
            // The ruler mapper is created the first time a ruler is set on a project. value is the
            // length in millimetres between the two image points. For example, 10 between two
            // clicks sets the scale used for all distance results.
            if (this.curProject.Mapper == null)
            {
                IImageToSIMapper mapper = TelsaDexApp.GetMainContainer().Resolve<IImageToSIMapper>();
                curProject.Mapper = mapper;
             }
            this.curProject.Mapper.BeginPoint = beginPoint;
            this.curProject.Mapper.EndPoint = endPoint;
            this.curProject.Mapper.LengthByMillimetre = value;
            this.docChanged = true;
            this.UpdateCephResult?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 新建病患信息
        /// </summary>
        /// <returns></returns>
        public IPatient CreatePatient()
        {
            // The new patient is only built here, not inserted. AttachCurProjectToPatient inserts
            // it on save when the id is not found. It returns null when the dialog is cancelled.
            IPatient patient = TelsaDexApp.GetMainContainer().Resolve<IPatient>();
            patient.Id = Guid.NewGuid().To32DigitsString();
            patient.Sex = Sex.Male;
            patient.TelType = TelphoneType.Self;
            if (EditPatientinfo(patient))
            {
                patient.Name = patient.Name.Trim();
                return patient;
            }
            return null;
        }

        /// <summary>
        /// 打印测量报告
        /// </summary>
        public void Print()
        {
            PrintCephPresenter presenter = TelsaDexApp.GetMainContainer().Resolve<PrintCephPresenter>();
            presenter.View.ShowDialog(MainView);
        }

        /// <summary>
        /// 编辑项目名称
        /// </summary>
        public void EditProjectName()
        {
            // The name and maker are changed on a separate copy of the project and committed
            // there. The open project then takes just these two, keeping its unsaved changes.
            using (IUnitOfWork newUnitOfWork = TelsaDexApp.GetMainContainer().Resolve<IUnitOfWork>())
            {
                // The patient is loaded into the new unit so that the dialog lists projects from
                // saved data. This local variable hides the field of the same name.
                IPatient curPatient = newUnitOfWork.PatientRepository.FindById(this.curPatient.Id);//内存医患对象

                IEditProjectNameContext txCtx = TelsaDexApp.GetMainContainer().Resolve<IEditProjectNameContext>(new ParameterOverride("patient", curPatient), 
                                                                                                        new ParameterOverride("projectId", this.curProject.Id));
                txCtx.MakerName = this.curProject.CreateDoc;
                txCtx.ProjectName = this.curProject.Name;
                EditDataPresenter presenter = TelsaDexApp.GetMainContainer().Resolve<EditDataPresenter>(new ParameterOverride("model", txCtx));
                if (presenter.View.ShowDialog(MainView) == CephDialogResult.OK)
                {
                    // The copy of the project loaded from the store is the one changed and
                    // committed, so the shared unit's other pending edits stay uncommitted.
                    ICephProject newCurProject = newUnitOfWork.ProjectRepository.FindById(this.curProject.Id);
                    newCurProject.CreateDoc = txCtx.MakerName.Trim();
                    newCurProject.Name = txCtx.ProjectName.Trim();
                    newUnitOfWork.Commit();

                    this.curProject.Name = newCurProject.Name;
                    this.curProject.CreateDoc = newCurProject.CreateDoc;
                    // docChanged is left as it was, because the name change has already been
                    // committed.
                    if (ProjectNameChanged != null)
                    {
                        ProjectNameChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// 主窗体显示后检查更新与注册
        /// </summary>
        public void MainViewShown()
        {
            // Startup sequence: show the splash, fetch notifications, check for an upgrade (which
            // may end the application), register and query the licence, close the splash, exit if
            // the network failed, log in, update the app state, offer a shortcut, then show any
            // important notice.
            IConnectNetworkView connView = TelsaDexApp.GetMainContainer().Resolve<IConnectNetworkView>();
            connView.ShowSplashForm(MainView.ScreenRectangle);

            try
            {
                // Failures while fetching notifications are ignored, so they never block startup.
                List<PushNotify> notifyies = Validator.Instance.GetNotifications();
                if (notifyies != null)
                {
                    List<ServerNotifyImpl> notifyImpl = new List<ServerNotifyImpl>();
                    foreach (var item in notifyies)
                    {
                        notifyImpl.Add(new ServerNotifyImpl(item));
                    }
                    this.ShowServerNotifications(this, notifyImpl);
                }
            }
            catch (Exception)
            {
            }

            if (CheckUpgradePackageInfo())
            {
                //应用程序将关闭，不做其他操作直接返回
                return;
            }

            bool hasException = false;
            DateTime svrDate = DateTime.MinValue;
            try
            {
                // A null answer means the server could not be reached. False means this machine is
                // unknown, so it is registered. A null date from Register also counts as a
                // failure.
                bool? isRegistered = Validator.Instance.IsRegistered(this.authResult.MachineId);
                if (!isRegistered.HasValue)
                {
                    //表示连接服务器异常
                    hasException = true;
                }
                else if (!isRegistered.Value)
                {
                    DateTime? regStatus = Validator.Instance.Register(this.authResult.MachineId);
                    if (!regStatus.HasValue)
                    {
                        hasException = true;
                    }                  
                }
                //授权过统计设备总量后登录，未注册统计登录量
                //避免重复统计，此处先查询授权再登录，不可调换顺序
                AuthorizationResult authResult1 = Validator.Instance.QueryAuthorizationInfo(this.authResult.MachineId);
                // The server date from KeepAlive is passed on to UpdateAvailable.
                svrDate = Validator.Instance.KeepAlive();
                // A null licence result leaves the old authResult in place, but hasException makes
                // the application exit anyway.
                if (authResult1 == null)
                {
                    hasException = true;
                }
                else
                {
                    this.authResult = authResult1;
                }
            }
            catch (Exception ex)
            {
                /*添加连接网络错误处理机制*/
                TelsaDexLogger.GetCurrentClassLogger().Error(ex, "MainViewShown->程序启动无法连接网络");
                // Any exception from the server calls above ends the session the same way a null
                // answer does.
                hasException = true;
            }

            connView.CloseSplashForm();

            if (hasException)
            {
                // The handler receives the exit text to show. The method returns so that no
                // further server calls are made.
                this.ApplicationExit?.Invoke(this, NETWORK_ERROR_EXIT_MSG);
                return;
            }

            // Login happens only after registration and the licence query have both succeeded.
            var curVersion = Assembly.GetEntryAssembly().GetProductVersionInfo();
            Validator.Instance.Login(authResult.MachineId, curVersion);

            // Called without tipOnlyAuthInvalidation, so the overdue dialog appears for an expired
            // licence and also when expiry is near.
            this.UpdateAvailable(svrDate);
            this.ShowCreateShortcut();

            #region 检查并显示重要通知
            try
            {
                // Failures while fetching the important notice are ignored, and an empty notice
                // shows nothing.
                string impInfo = Validator.Instance.GetImportantNotify();

                if (!string.IsNullOrEmpty(impInfo))
                {
                    IImportantNotifyView impView = TelsaDexApp.GetMainContainer().Resolve<IImportantNotifyView>();
                    impView.ImportantNotify = impInfo;
                    impView.ShowDialog(MainView);
                }
            }
            catch
            {
            }
            #endregion
        }

        /// <summary>
        /// 初始化上下文
        /// </summary>
        public void Initialize()
        {
            // Must run before any other member uses curPrototype or authResult. The licence starts
            // as Unregistered with zero counts and empty messages until MainViewShown stores the
            // server's answer.
            this.curPrototype = unitOfWork.EnviromentRepository.FirstOrDefault().DefaultPrototype;
            authResult = new AuthorizationResult();
            authResult.MachineId = TelsaDexApp.MachineId;
            authResult.PromptMessage = string.Empty;
            authResult.UsageMessage = string.Empty;
            authResult.Status = AuthorizationStatus.Unregistered;
            authResult.TotalCount = 0;
            authResult.UsageCount = 0;
        }

        /// <summary>
        /// 导入图像
        /// </summary>
        /// <param name="imageFilePath"></param>
        public void ImportImage(string imageFilePath)
        {
            CreateProjectWithImage(imageFilePath);
        }

        /// <summary>
        /// 打开指定项目
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public bool OpenProject(string projectId)
        {
            // Opens the project under the current patient, so curPatient must be set.
            return this.OpenProject(this.curPatient.Id, projectId);
        }

        /// <summary>
        /// 更改描点法
        /// </summary>
        /// <param name="prototypeName"></param>
        public void ChangePrototype(string prototypeName)
        {
            // An unknown prototype name is treated as a broken database and throws.
            ICephPrototype prototype = unitOfWork.CephPrototypeRepository.FindAll().Where(r => r.Name == prototypeName).FirstOrDefault();
            if (prototype == null)
            {
                throw new InvalidOperationException(string.Format("数据库读取失败，指定的描点法 {0} 不存在。", prototypeName));
            }

            // The comparison is by reference. The instance comes from the same repository as
            // curPrototype, so a real change gives a different object.
            if (curPrototype != prototype)
            {
                // If the user refuses to clear the tracing, PrototypeChanged is still raised with
                // curPrototype unchanged, so listeners redraw with the old method.
                if (!(TipAndClearAll()))
                {
                    PrototypeChanged?.Invoke(this, EventArgs.Empty);
                    return;
                }
            }
            // With no open project only curPrototype changes. Otherwise the project is switched to
            // the new method as well.
            curPrototype = prototype;
            if (curProject != null)
            {
                curProject.Prototype = prototype;
            }

            PrototypeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 搜索项目
        /// </summary>
        public void SearchProject()
        {
            // The dialog returns an empty project id on cancel or when only a patient was picked.
            // In that case nothing is opened.
            var result = Search(false);
            if (string.IsNullOrEmpty(result.Item2)) return;

            this.OpenProject(result.Item1, result.Item2);
        }

        /// <summary>
        /// 注销当前授权码
        /// </summary>
        public void CloseWindow()
        {
            // Logout failures are ignored so closing the window is never blocked.
            try
            {
                Validator.Instance.Logout(this.authResult.MachineId);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 开始标尺
        /// </summary>
        /// <returns>Item1 是否取消设定，Item2设定值单位mm</returns>
        public Tuple<bool, string> StartProjectRuler()
        {
            // The dialog starts with the project's ruler length, or with the environment's default
            // when no ruler has been set yet.
            IRulerSettingContext ctx = TelsaDexApp.GetMainContainer().Resolve<IRulerSettingContext>();
            if (this.curProject.Mapper != null)
            {
                ctx.RulerLength = this.curProject.Mapper.LengthByMillimetre.ToString();
            }
            else
            {
                ctx.RulerLength = this.unitOfWork.EnviromentRepository.FirstOrDefault().DefaultRulerByMillimetre.ToString();
            }
            EditRulerPresenter presenter = TelsaDexApp.GetMainContainer().Resolve<EditRulerPresenter>(new ParameterOverride("model", ctx));
            // The tuple's first item is true only when the user confirmed. On Cancel it is false
            // with an empty length. The length is returned as the text from the dialog, for the
            // caller to parse.
            if (presenter.View.ShowDialog(MainView) == CephDialogResult.Cancel)
            {
                return new Tuple<bool, string>(false, string.Empty);
            }
            else
            {
                return new Tuple<bool, string>(true, ctx.RulerLength);
            }
        }

        /// <summary>
        /// 添加描点
        /// </summary>
        public void AddCephPoint(Point point, string pointMetaId, bool isMakeProfile, bool isFlip)
        {
            //尝试向服务器更新描点数量
            AuthorizationResult oldResult = this.authResult;
            try
            {
                // firstAddPoint is set only by CreateProjectWithImage and cleared here and in
                // OpenProject. So usage is counted once per imported image, on its first point,
                // and never for reopened projects.
                if (this.firstAddPoint)
                {
                    // The server adds one use and returns the updated licence. The UI state is
                    // switched at once, because this use may exhaust the quota.
                    AuthorizationResult result = Validator.Instance.AddUsageCount(
                            this.authResult.MachineId,
                            1);

                    this.authResult = result;
                    this.SwitchAppState?.Invoke(this, this.AppState);

                    this.firstAddPoint = false;
                }
            }
            catch (Exception ex)
            {
                /*添加连接网络错误处理机制*/
                this.authResult = oldResult;
                TelsaDexLogger.GetCurrentClassLogger().Error(ex, "AddCephPoint函数向服务器添加使用信息错误，无法连接服务器。");

                this.docChanged = false;
                this.ApplicationExit?.Invoke(this, NETWORK_ERROR_EXIT_MSG);
                return;
            }

            // Each coordinate gets its own quantity with its own id. The pixel value is held in
            // Value.X of both.
            IQuantity xQuantity = QuantityFactory.NewQuantityWithUnitPoint(Guid.NewGuid().To32DigitsString());
            xQuantity.Value.X = point.X;
            IQuantity yQuantity = QuantityFactory.NewQuantityWithUnitPoint(Guid.NewGuid().To32DigitsString());
            yQuantity.Value.X = point.Y;

            /*创建描点已经添加到描点集合*/
            ICephPoint cephPoint = TelsaDexApp.GetMainContainer().Resolve<ICephPoint>();
            cephPoint.Id = Guid.NewGuid().To32DigitsString();
            // First() throws if the meta id is not part of the current prototype's points.
            cephPoint.PointMeta = CurPrototype.GetPrototypeAllPoints().First(r => r.Id == pointMetaId);
            IPhysical2DPoint phyPoint = TelsaDexApp.GetMainContainer().Resolve<IPhysical2DPoint>();
            // The physical location shares its id with the ceph point it belongs to.
            phyPoint.Id = cephPoint.Id;
            phyPoint.X = xQuantity;
            phyPoint.Y = yQuantity;
            cephPoint.Location = phyPoint;
            CurProject.Points.Add(cephPoint);
            if (isMakeProfile)
            {
                // Profiles are generated only when the caller asks for them. IsProfileFlip decides
                // whether they are mirrored.
                this.MakeProfiles(IsProfileFlip(isFlip));
            }
            this.docChanged = true;
            if (UpdateCephResult != null)
            {
                UpdateCephResult(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 获取轮廓线是否镜像
        /// </summary>
        /// <param name="isFlip">用户选中进行镜像操作的状态</param>
        /// <returns>判断结果</returns>
        public bool IsProfileFlip(bool isFlip)
        {
            // The result equals (isFlip == isLateral), and it is false when there is no ruler or
            // no point yet. isLateral holds when the ruler's begin X is not left of the first
            // point's X. Example: ruler begin X 900 and first point X 400 give isLateral true, so
            // isFlip true returns true and isFlip false returns false.
            if (this.CurProject.Mapper == null)
            {
                return false;
            }

            ICephPoint firstPoint = this.CurProject.Points.FirstOrDefault();
            if (firstPoint == null)
            {
                return false;
            }

            bool isLateral = true;
            if (this.CurProject.Mapper.BeginPoint.X < firstPoint.Location.X.Value.X)
            {
                isLateral = false;
            }

            if (isFlip)
            {
                if (isLateral)
                {
                    return true;//侧位片需要镜像
                }
                else
                {
                    return false;//头位片，则没有镜像
                }
            }
            else
            {
                if (isLateral)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// 生成轮廓线和轮廓辅助线
        /// </summary>
        public void MakeProfiles(bool isProflieFlip)
        {
            List<IProfile> devProfiles = null;
            // The factory fills devProfiles through ref and reports whether it built any. Each
            // profile is then stored through AddProfile as a new profile of the open project.
            if (ProfilesFactory.MakeProfiles(CurProject, ref devProfiles, isProflieFlip))
            {
                foreach (var item in devProfiles)
                {
                    AddProfile(item.AssistPoints, item.CephPoints);
                }
            }
        }

        public IPatient SearchPatient()
        {
            // The dialog runs in patient mode. An empty patient id, as on cancel, gives null.
            Tuple<string, string> result = this.Search(true);
            if (string.IsNullOrEmpty(result.Item1))
            {
                return null;
            }
            else
            {
                return this.unitOfWork.PatientRepository.FindById(result.Item1);
            }
        }

        public IList<IPatient> SearchPatient(string patientName, string telNumber)
        {
            // Each non-empty argument adds one substring filter. FindWith applies the collected
            // conditions.
            List<Func<IPatient, bool>> conditions = new List<Func<IPatient, bool>>();
            if (!string.IsNullOrEmpty(patientName))
            {
                conditions.Add(patient => patient.Name.Contains(patientName));
            }
            if (!string.IsNullOrEmpty(telNumber))
            {
                conditions.Add(patient => patient.Telephone.Contains(telNumber));
            }
            return unitOfWork.PatientRepository.FindWith(conditions).ToList();
        }

        /// <summary>
        /// 查询病患或项目
        /// </summary>
        /// <param name="isPatientSearch"></param>
        public Tuple<string, string> Search(bool isPatientSearch)
        {
            // The dialog opens without an owner window. Any result other than OK gives two empty
            // ids.
            ISearchContext ctx = TelsaDexApp.GetMainContainer().Resolve<ISearchContext>(new ParameterOverride("isPatientSearch", isPatientSearch));
            SearchPatientProjectPresenter presenter = TelsaDexApp.GetMainContainer().Resolve<SearchPatientProjectPresenter>(new ParameterOverride("model", ctx));
            if (presenter.View.ShowDialog() != CephDialogResult.OK)
            {
                return new Tuple<string, string>(string.Empty, string.Empty);
            }

            return new Tuple<string, string>(ctx.SelectedPatientId, ctx.SelectedProjectId);
        }

        /// <summary>
        /// 查询指定项目的病患信息
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public IPatient GetPatientByProjectId(string projectId)
        {
            // Scans every patient's solutions for the project. It gives null for a project not yet
            // attached by Save.
            return unitOfWork.PatientRepository.FindAll().Where(patient => patient.Solutions.Where(solution => solution.Projects.Where(project => project.Id == projectId).Count() > 0).Count() > 0).FirstOrDefault();
        }

        /// <summary>
        /// 获取头影测量对比结果
        /// </summary>
        /// <param name="firstProjectId"></param>
        /// <param name="secondProjectId"></param>
        /// <returns></returns>
        public ICephResultCompareDetail GetCompareResult(string firstProjectId, string secondProjectId, DentitionStage stage)
        {
            ICephResultCompareDetail ret = new CephResultCompareDetail();
            List<ICephResultCompareItem> compareItems = new List<ICephResultCompareItem>();
            ret.Items = compareItems;

            ICephProject first = unitOfWork.ProjectRepository.FindById(firstProjectId);
            ICephProject second = unitOfWork.ProjectRepository.FindById(secondProjectId);
            // With no first project the result has no items. With no second project only the first
            // name is filled in, and the values it lacks are left null below.
            if (first == null)
            {
                return ret;
            }
            ret.FirstProjectName = first.Name;
            if (second != null)
            {
                ret.SecondProjectName = second.Name;
            }
            IRelationshipCalculator calculator = TelsaDexApp.GetMainContainer().Resolve<IRelationshipCalculator>();
            Dictionary<string, IQuantity> firstResult = calculator.CalcAllRelationship(first);
            Dictionary<string, IQuantity> secondResult = calculator.CalcAllRelationship(second);
            // The items follow the first project's prototype in Sequence order. CompareTo makes
            // sure both projects share that prototype.
            foreach (var item in first.Prototype.Relationships.OrderBy(r => r.Sequence))
            {
                CephResultCompareItem cri = new CephResultCompareItem();
                cri.ItemMeta = item;
                cri.FirstValue = firstResult[item.Id];
                // An empty second result means there is nothing to compare, so SecondValue stays
                // null.
                cri.SecondValue = secondResult.Count > 0 ? secondResult[item.Id] : null;
                if ((cri.FirstValue != null) && (cri.SecondValue != null))
                {
                    // The delta is second minus first, rounded to one decimal.
                    cri.Delta = cri.SecondValue.Minus(cri.FirstValue);
                    cri.Delta.Value.X = Math.Round(cri.Delta.Value.X, 1);
                    var expectedValue = item.GetExpectedValue(stage);
                    if (expectedValue != null)
                    {
                        // Distances from the norm are compared after rounding to one decimal.
                        // Example: expected 82.0, first 77.0 (off by 5.0) and second 80.0 (off by
                        // 2.0) give true. Equal distances give null, and a missing norm gives
                        // false.
                        double firstOffset = Math.Abs(Math.Round(cri.FirstValue.Value.X, 1) - Math.Round(expectedValue.Value.X, 1));
                        double secondOffset = Math.Abs(Math.Round(cri.SecondValue.Value.X, 1) - Math.Round(expectedValue.Value.X, 1));
                        if (firstOffset == secondOffset)
                        {
                            cri.IsPositive = null;
                        }
                        else if (secondOffset < firstOffset)
                        {
                            cri.IsPositive = true;
                        }
                        else
                        {
                            cri.IsPositive = false;
                        }
                    }
                    else
                    {
                        cri.IsPositive = false;
                    }
                }
                else
                {
                    // When either value is missing there is no delta, and IsPositive keeps its
                    // initial value.
                    cri.Delta = null;
                }
                compareItems.Add(cri);
            }
            return ret;
        }
        #endregion

        #region 私有成员和方法

        #region 成员和属性
        /// <summary>
        /// Base address of the upgrade service. CheckUpgradePackageInfo appends its query to it.
        /// </summary>
        private readonly string upgradeServiceBaseUri = TelsaDexConfig.UpgradeServiceUrl + "/Upgrade/";
        /// <summary>
        /// A readonly field rather than a const, because it includes Environment.NewLine, which is
        /// not a compile-time constant. It is passed with ApplicationExit when startup or usage
        /// counting cannot reach the server.
        /// </summary>
        private readonly string NETWORK_ERROR_EXIT_MSG = "无法连接服务器，应用程序将退出。" + Environment.NewLine + "请确认网络连接正常后，重新启动应用程序。";
        private IUnitOfWork unitOfWork;//工作单元实例
        private IPatient curPatient;//内存中的病患信息
        private ICephProject curProject;//内存中的项目
        /// <summary>
        /// Can differ from curProject.Prototype only while no project is open. ChangePrototype,
        /// OpenProject and CreateProjectWithImage keep them in step.
        /// </summary>
        private ICephPrototype curPrototype;//项目图像当前使用的描点法对象
        /// <summary>
        /// Set by every edit. Cleared by SaveCurProject, by CanCloseCurProject after Yes or No, and
        /// by a failed AddCephPoint.
        /// </summary>
        private bool docChanged;//项目图像是否被更改
        /// <summary>
        /// Id of the last patient opened or saved. It stays set when an import clears curPatient,
        /// so the save dialog can still offer that patient.
        /// </summary>
        private string prePatientId = string.Empty;
        /// <summary>
        /// Licence answer from the server. AppState, About, the trade calls and the feedback calls
        /// all read it.
        /// </summary>
        private AuthorizationResult authResult;
        /// <summary>
        /// True only between importing an image and adding its first point (or opening another
        /// project), during which AddCephPoint reports one use to the server.
        /// </summary>
        private bool firstAddPoint = false;
        /// <summary>
        /// Set on import and cleared by OpenProject. AppState uses it so an expired licence still
        /// allows work on a freshly imported project.
        /// </summary>
        private bool isNewProject = false;
        #endregion

        #region 方法
        private void AddProfile(IList<IAssistPoint> assistPoints, IList<ICephPoint> cephPoints)
        {
            // Assist points are copied into new objects with fresh ids, so the stored profile does
            // not share them with the factory's output. Ceph points are added as references to the
            // project's existing points.
            IProfile profile = TelsaDexApp.GetMainContainer().Resolve<IProfile>();
            profile.Id = Guid.NewGuid().To32DigitsString();

            foreach (var item in assistPoints)
            {
                IQuantity xQuantity = QuantityFactory.NewQuantityWithUnitPoint(Guid.NewGuid().To32DigitsString());
                xQuantity.Value.X = item.Location.X.Value.X;
                IQuantity yQuantity = QuantityFactory.NewQuantityWithUnitPoint(Guid.NewGuid().To32DigitsString());
                yQuantity.Value.X = item.Location.Y.Value.X;

                IAssistPoint aPoint = TelsaDexApp.GetMainContainer().Resolve<IAssistPoint>();
                aPoint.Id = Guid.NewGuid().To32DigitsString();
                IPhysical2DPoint phyPoint = TelsaDexApp.GetMainContainer().Resolve<IPhysical2DPoint>();
                phyPoint.Id = aPoint.Id;
                phyPoint.X = xQuantity;
                phyPoint.Y = yQuantity;
                aPoint.Sequence = item.Sequence;
                aPoint.Location = phyPoint;

                profile.AssistPoints.Add(aPoint);
            }
            foreach (var item in cephPoints)
            {
                profile.CephPoints.Add(item);
            }
            CurProject.Profiles.Add(profile);
        }

        private void DelProfile(string profileId)
        {
            // Removed from both the repository and the project, as DelCephPoint does for points.
            IProfile profile = curProject.Profiles.FirstOrDefault(r => r.Id == profileId);
            if (profile != null)
            {
                unitOfWork.ProfileRepository.Remove(profile);
                curProject.Profiles.Remove(profile);
            }
        }

        /// <summary>
        /// 移动轮廓线辅助线之前备份根据辅助线修改的轮廓线
        /// </summary>
        /// <param name="pntId"></param>
        /// <param name="newLocation"></param>
        public void MoveAssistPoint(string pntId, Point newLocation)
        {
            // Assist points are stored as offsets from an anchor ceph point, divided by zoomScale.
            // Example: Scale 5.9 gives zoomScale 2, so a new X of 300 with the anchor at X 200
            // stores 50. With no ruler zoomScale is 1.
            double zoomScale = 1;
            if (this.curProject.Mapper != null)
            {
                zoomScale = this.curProject.Mapper.Scale.Value.X / 2.95;
            }
            foreach (var profile in this.curProject.Profiles)
            {
                var assistPnt = profile.AssistPoints.FirstOrDefault(r => r.Id == pntId);
                if (assistPnt != null)
                {
                    double xValue = 0;
                    double yValue = 0;
                    // Branches are tried in order and the first match wins. Profiles containing S,
                    // P, N or Or are anchored at the profile's first ceph point, whichever point
                    // that is.
                    if (profile.CephPoints.Where(e => e.PointMeta.Text == "S").Count() != 0)
                    {
                        var cephPntTemp = profile.CephPoints.FirstOrDefault();
                        xValue = cephPntTemp.Location.X.Value.X;
                        yValue = cephPntTemp.Location.Y.Value.X;
                    }
                    else if (profile.CephPoints.Where(e => e.PointMeta.Text == "P").Count() != 0)
                    {
                        var cephPntTemp = profile.CephPoints.FirstOrDefault();
                        xValue = cephPntTemp.Location.X.Value.X;
                        yValue = cephPntTemp.Location.Y.Value.X;
                    }
                    else if (profile.CephPoints.Where(e => e.PointMeta.Text == "N").Count() != 0)
                    {
                        var cephPntTemp = profile.CephPoints.FirstOrDefault();
                        xValue = cephPntTemp.Location.X.Value.X;
                        yValue = cephPntTemp.Location.Y.Value.X;
                    }
                    else if (profile.CephPoints.Where(e => e.PointMeta.Text == "Or").Count() != 0)
                    {
                        var cephPntTemp = profile.CephPoints.FirstOrDefault();
                        xValue = cephPntTemp.Location.X.Value.X;
                        yValue = cephPntTemp.Location.Y.Value.X;
                    }
                    else if (profile.CephPoints.Where(e => e.PointMeta.Text == "PNS").Count() != 0 && profile.CephPoints.Where(e=>e.PointMeta.Text == "ANS").Count()!=0
                        && profile.CephPoints.Where(e => e.PointMeta.Text == "A").Count() != 0)
                    {
                        // On the profile with PNS, ANS and A, sequences 0 to 7 are anchored at
                        // PNS, 8 to 10 at ANS, and the rest at A.
                        if (assistPnt.Sequence <= 7)
                        {
                            var cephPntTemp = profile.CephPoints.Where(e => e.PointMeta.Text == "PNS").First();

                            xValue = cephPntTemp.Location.X.Value.X;
                            yValue = cephPntTemp.Location.Y.Value.X;
                        }
                        else if (assistPnt.Sequence > 7 && assistPnt.Sequence <= 10)
                        {
                            var cephPntTemp = profile.CephPoints.Where(e => e.PointMeta.Text == "ANS").First();

                            xValue = cephPntTemp.Location.X.Value.X;
                            yValue =cephPntTemp.Location.Y.Value.X;
                        }
                        else
                        {
                            var cephPntTemp = profile.CephPoints.Where(e => e.PointMeta.Text == "A").First();

                            xValue = cephPntTemp.Location.X.Value.X;
                            yValue = cephPntTemp.Location.Y.Value.X;
                        }
                    }
                    else if (profile.CephPoints.Where(e => e.PointMeta.Text == "B").Count() != 0
                        && profile.CephPoints.Where(e => e.PointMeta.Text == "Po").Count() != 0
                        && profile.CephPoints.Where(e => e.PointMeta.Text == "Gn").Count() != 0
                        && profile.CephPoints.Where(e => e.PointMeta.Text == "Me").Count() != 0)
                    {
                        // On the profile with B, Po, Gn and Me, sequence 0 is anchored at B and
                        // every other sequence at Me.
                        if (assistPnt.Sequence == 0)
                        {
                            var cephPntTemp = profile.CephPoints.Where(e => e.PointMeta.Text == "B").First();

                            xValue = cephPntTemp.Location.X.Value.X;
                            yValue = cephPntTemp.Location.Y.Value.X;
                        }
                        else
                        {
                            var cephPntTemp = profile.CephPoints.Where(e => e.PointMeta.Text == "Me").First();

                            xValue = cephPntTemp.Location.X.Value.X;
                            yValue = cephPntTemp.Location.Y.Value.X;
                        }
                    }
                    else if (profile.CephPoints.Where(e => e.PointMeta.Text == "Ar").Count() != 0
                        && profile.CephPoints.Where(e => e.PointMeta.Text == "Go’").Count() != 0
                        && profile.CephPoints.Where(e => e.PointMeta.Text == "T2").Count() != 0
                        && profile.CephPoints.Where(e => e.PointMeta.Text == "Me").Count() != 0)
                    {
                        // On the profile with Ar, Go’, T2 and Me, sequence 0 is anchored at Ar, 1
                        // to 2 at Go’, 3 to 4 at T2, and 5 onward at Me.
                        if (assistPnt.Sequence == 0)
                        {
                            var cephPntTemp = profile.CephPoints.Where(e => e.PointMeta.Text == "Ar").First();

                            xValue = cephPntTemp.Location.X.Value.X;
                            yValue = cephPntTemp.Location.Y.Value.X;
                        }
                        else if (assistPnt.Sequence > 0 && assistPnt.Sequence <= 2)
                        {
                            var cephPntTemp = profile.CephPoints.Where(e => e.PointMeta.Text == "Go’").First();

                            xValue = cephPntTemp.Location.X.Value.X;
                            yValue = cephPntTemp.Location.Y.Value.X;
                        }
                        else if (assistPnt.Sequence > 2 && assistPnt.Sequence <= 4)
                        {
                            var cephPntTemp = profile.CephPoints.Where(e => e.PointMeta.Text == "T2").First();

                            xValue = cephPntTemp.Location.X.Value.X;
                            yValue = cephPntTemp.Location.Y.Value.X;
                        }
                        else 
                        {
                            var cephPntTemp = profile.CephPoints.Where(e => e.PointMeta.Text == "Me").First();

                            xValue = cephPntTemp.Location.X.Value.X;
                            yValue = cephPntTemp.Location.Y.Value.X;
                        }
                    }
                    // If no branch matched, the anchor stays at (0, 0), so the stored value is the
                    // new location divided by zoomScale.
                    assistPnt.Location.X.Value.X = (newLocation.X - xValue) / zoomScale;
                    assistPnt.Location.Y.Value.X = (newLocation.Y - yValue) / zoomScale;
                    unitOfWork.AssistRepository.Update(assistPnt);
                    this.docChanged = true;
                    // Only the first profile holding this assist point is updated.
                    return;
                }
            }
        }

        /// <summary>
        /// 窗体显示后显示新建快捷方式
        /// </summary>
        private void ShowCreateShortcut()
        {
            // A missing or unreadable setting counts as false, so no prompt is shown.
            bool showCreateShortcut = AppConfigHelper.ReadAppSettingAsBoolean("ShowCreateShortcut") ?? false;
            if (!showCreateShortcut)
            {
                return;
            }
            IAddShortcutView addShortcutView = TelsaDexApp.GetMainContainer().Resolve<IAddShortcutView>();
            var result = addShortcutView.ShowDialog(MainView);
            // The view's "show next time" choice is kept unless the user chose Yes. In that case
            // the shortcut is created and the prompt is switched off for good.
            showCreateShortcut = addShortcutView.ShowInNext;
            if (result == CephDialogResult.Yes)
            {
                ShortcutHelper.CreateShortCutInDestopFolder("TelsaDex");
                showCreateShortcut = false;
            }
            try
            {
                // A failure to write the setting is only logged, so the same prompt may appear
                // again on the next start.
                AppConfigHelper.RuntimeWriteAppSetting("ShowCreateShortcut", showCreateShortcut.ToString());
            }
            catch (Exception ex)
            {
                TelsaDexLogger.GetCurrentClassLogger().Error(ex, "ShowCreateShortcut->RuntimeWriteAppSetting异常");
            }
        }

        private bool OpenProject(string patientId, string projectId)
        {
            // Opened projects never count usage, so any pending first-point count is cancelled
            // before anything else.
            this.firstAddPoint = false;
            // Reopening the project that is already open returns false without asking to save.
            if (curProject?.Id == projectId)
            {
                return false;
            }

            // The id is checked before CanCloseCurProject, so a bad id does not save or discard
            // the current work.
            if (unitOfWork.ProjectRepository.FindById(projectId) == null)
            {
                MessageEventArgs arg = new MessageEventArgs();
                arg.Text = string.Format("指定的项目Id = {0}不存在，请重新选择。", projectId);
                arg.Caption = TelsaDexApp.ApplicationName;
                arg.Buttons = MessageButtons.OK;
                arg.Icon = MessageIcon.Information;
                this.ShowMessage?.Invoke(this, arg);
                return false;
            }

            if (!CanCloseCurProject)
            {
                return false;
            }

            // The old value is captured before it is cleared, because AppState reads isNewProject
            // and the check after the events needs the old one.
            bool isNew = this.isNewProject;
            this.isNewProject = false;

            IPatient newPatient = unitOfWork.PatientRepository.FindById(patientId);
            if (!object.ReferenceEquals(curPatient, newPatient))
            {
                curPatient = newPatient;
                this.prePatientId = this.curPatient.Id;
            }
            // The project is fetched again after CanCloseCurProject, which may have discarded
            // changes in the shared unit.
            curProject = unitOfWork.ProjectRepository.FindById(projectId);
            curPrototype = curProject.Prototype;
            // Listeners are told in this order: project, then prototype, then patient.
            CurProjectChanged?.Invoke(this, ProjectType.Open);
            PrototypeChanged?.Invoke(this, EventArgs.Empty);
            CurPatientChanged?.Invoke(this, EventArgs.Empty);

            if (isNew)
            {
                /* 当应用状态由免费状态转变言授权有效状态时更新应用状态*/
                this.UpdateAvailable(Validator.Instance.KeepAlive(), false);
            }

            return true;
        }

        private void AttachCurProjectToPatient(IPatient patient)
        {
            // A patient created by CreatePatient is not in the store yet, so it is inserted before
            // use.
            if (unitOfWork.PatientRepository.FindById(patient.Id) == null)
            {
                unitOfWork.PatientRepository.Insert(patient);
            }
            // Each project lives in one solution. If none of the patient's solutions holds it, a
            // new solution is created and linked on both sides.
            ICephSolution solution = patient.Solutions.Where(r => r.Projects.Contains(curProject)).FirstOrDefault();
            if (solution == null)
            {
                solution = TelsaDexApp.GetMainContainer().Resolve<ICephSolution>();
                solution.CreateDate = DateTime.Now;
                solution.Id = Guid.NewGuid().To32DigitsString();
                unitOfWork.SolutionRepository.Insert(solution);

                solution.Projects.Add(curProject);
                patient.Solutions.Add(solution);
            }
            solution.ModifyDate = DateTime.Now;
            // The solution takes the project's name and the current time on each save.
            solution.Name = curProject.Name;
        }

        private void SaveCurProject()
        {
            // Commits everything pending in the shared unit, not only this project.
            unitOfWork.Commit();
            this.docChanged = false;
        }

        private void DeleteAllPoints()
        {
            // The points are copied first, because DelCephPoint removes each one from
            // curProject.Points while this list is being walked.
            List<ICephPoint> pnts = new List<ICephPoint>();
            foreach (var item in curProject.Points)
            {
                pnts.Add(item);
            }
            pnts.ForEach(r => DelCephPoint(r.PointMeta.Id));
        }

        private void DelAllProfiles()
        {
            if (curProject.Profiles == null || curProject.Profiles.Count == 0)
            {
                return;
            }
            // Copied for the same reason: DelProfile removes from the collection being iterated.
            List<IProfile> profiles = new List<IProfile>();
            foreach (var item in curProject.Profiles)
            {
                profiles.Add(item);
            }
            profiles.ForEach(r => DelProfile(r.Id));
        }
        private bool TipAndClearAll()
        {
            // Nothing is drawn, so the prototype can change without asking.
            if (curProject == null || curProject.Points.Count == 0)
            {
                return true;
            }
            MessageEventArgs arg = new MessageEventArgs();
            arg.Buttons = MessageButtons.OKCancel;
            arg.Caption = TelsaDexApp.ApplicationName;
            arg.Text = "当前画面上已描画的点将被清除，确认更改描点方法吗？";
            arg.Icon = MessageIcon.Question;
            ShowMessage?.Invoke(this, arg);
            if (arg.Result == MessageResult.Cancel)
            {
                return false;
            }
            if (curProject.Points.Count > 0)
            {
                DeleteAllPoints();
                DelAllProfiles();
            }
            return true;
        }

        private void ShowErrorMsg(string msg)
        {
            ShowMsg(msg, MessageIcon.Error);
        }

        private void ShowMsg(string msg, MessageIcon icon)
        {
            MessageEventArgs newArg = new MessageEventArgs();
            newArg.Buttons = MessageButtons.OK;
            newArg.Caption = TelsaDexApp.ApplicationName;
            newArg.Text = msg;
            newArg.Icon = icon;
            ShowMessage?.Invoke(this, newArg);
        }

        private void CreateProjectWithImage(string imageFilePath)
        {
            /*此处仅是为了加载，不用把图片对象dispose，已生成的灰度图对象由其他程序应用*/
            Image image = Image.FromFile(imageFilePath);
            // The grayscale copy is taken before the source image is disposed, so the file is
            // released while the project keeps its own image.
            Image grayImage = image.ToGrayscale();
            image.Dispose();//释放文件

            ICephProject project = TelsaDexApp.GetMainContainer().Resolve<ICephProject>();
            project.Id = Guid.NewGuid().To32DigitsString();
            ICephImage cImage = TelsaDexApp.GetMainContainer().Resolve<ICephImage>();
            cImage.Id = Guid.NewGuid().To32DigitsString();
            cImage.Image = grayImage;
            project.Image = cImage;
            // Insert only queues the project in the shared unit. It is written when Save commits.
            unitOfWork.ProjectRepository.Insert(project);
            // A fresh image has no patient until it is saved, so the patient view is cleared.
            if (CurPatient != null)
            {
                curPatient = null;
                CurPatientChanged?.Invoke(this, EventArgs.Empty);
            }

            project.Stage = unitOfWork.EnviromentRepository.FirstOrDefault().DefaultDentitionStage;
            ICephResult result = TelsaDexApp.GetMainContainer().Resolve<ICephResult>();
            // The result uses the project's id as its own id.
            result.Id = project.Id;
            result.Conclusion = string.Empty;
            project.Result = result;
            project.Prototype = unitOfWork.EnviromentRepository.FirstOrDefault().DefaultPrototype;
            project.CreateDate = DateTime.Now;
            this.curProject = project;
            this.docChanged = true;
            // A new project always starts with the environment's default prototype. curPrototype
            // is reset to match, and listeners are notified only when it actually changed.
            if (curPrototype.Id != unitOfWork.EnviromentRepository.FirstOrDefault().DefaultPrototype.Id)
            {
                curPrototype = unitOfWork.EnviromentRepository.FirstOrDefault().DefaultPrototype;
                PrototypeChanged?.Invoke(this, EventArgs.Empty);
            }

            CurProjectChanged?.Invoke(this, ProjectType.New);
            UpdateCephResult?.Invoke(this, EventArgs.Empty);

            // Both flags are set last. The first enables the one-time usage count in AddCephPoint.
            // The second lets AppState treat this project as still workable when the licence has
            // expired.
            this.firstAddPoint = true;
            this.isNewProject = true;
        }

        private bool EditPatientinfo(IPatient patient)
        {
            IPatientInfoContext ctx = TelsaDexApp.GetMainContainer().Resolve<IPatientInfoContext>(new ParameterOverride("patient", patient));
            EditPatientPresenter presenter = TelsaDexApp.GetMainContainer().Resolve<EditPatientPresenter>(
                    new ParameterOverride("model", ctx));
            // The view must leave Name and Telephone non-null, because both are trimmed.
            if (presenter.View.ShowDialog(MainView) == CephDialogResult.Cancel)
            {
                return false;
            }
            patient.Name = patient.Name.Trim();
            patient.Telephone = patient.Telephone.Trim();
            return true;
        }

        public string GetDefaultProjectName()
        {
            string tail = string.Empty;
            // The tail is the prototype name for P, H and C, and empty for any other name. For
            // example, prototype "H" gives "yyyyMMdd-H" using today's date, and an unknown name
            // gives "yyyyMMdd-".
            switch (curPrototype.Name)
            {
                case "P":
                    tail = "P";
                    break;
                case "H":
                    tail = "H";
                    break;
                case "C":
                    tail = "C";
                    break;
            }

            return string.Format("{0}-{1}", DateTime.Now.Date.ToString("yyyyMMdd"), tail);
        }


        /// <summary>
        /// Returns the rounded difference between actual and expected, and where the actual value
        /// falls against the norm band of expected X ± U. For example, expected 82 with U 3.5 gives
        /// the band 78.5 to 85.5. An actual of 77.0 gives a delta of -5.0 and Less. An actual of
        /// 80.0 gives a delta of -2.0 and keeps the initial ResultRange.Normal value, because
        /// only Less and More are assigned.
        /// </summary>
        private Tuple<IQuantity, ResultRange> CalcResultDelta(IQuantity expectedValue, IQuantity actualValue)
        {
            IQuantity delta = actualValue.Minus(expectedValue);
            delta.Value.X = Math.Round(delta.Value.X, 1);
            ResultRange range = ResultRange.Normal;
            double upper = expectedValue.Value.X + expectedValue.Value.U;
            double lower = expectedValue.Value.X - expectedValue.Value.U;
            // Both bounds are inclusive on the inside, so a value equal to lower or upper is
            // neither Less nor More.
            if (actualValue.Value.X < lower)
            {
                range = ResultRange.Less;
            }
            else if (actualValue.Value.X > upper)
            {
                range = ResultRange.More;
            }
            return new Tuple<IQuantity, ResultRange>(delta, range);
        }

        private bool AuthValidation()
        {
            // Trial and AuthValidation count as a usable licence. Every other status counts as
            // expired.
            return (this.authResult.Status == AuthorizationStatus.Trial) || (this.authResult.Status == AuthorizationStatus.AuthValidation);
        }

        /// <summary>
        /// 判断次数或期限是否即将用尽
        /// </summary>
        /// <returns></returns>
        private bool ImminentExpiration(DateTime svrDate)
        {
            // Any non-empty prompt message from the server counts as imminent expiry.
            return !string.IsNullOrEmpty(authResult.PromptMessage);
        }

        private void UpdateAvailable(DateTime svrDate, bool tipOnlyAuthInvalidation = false)
        {
            // 切换应用程序状态
            try
            {
                // Exceptions thrown by SwitchAppState handlers are logged and do not stop the
                // check below.
                this.SwitchAppState?.Invoke(this, this.AppState);
            }
            catch (Exception ex)
            {
                /*添加网络错误原理机制*/
                TelsaDexLogger.GetCurrentClassLogger().Error(ex, "UpdateAvailable->查询订单状态异常");
            }

            bool authExpired = !AuthValidation();
            bool imminenExpiration = ImminentExpiration(svrDate);

            // With tipOnlyAuthInvalidation true the dialog appears only when the licence is
            // expired. Otherwise it also appears when expiry is near. OK in the dialog goes on to
            // Buy.
            if ((tipOnlyAuthInvalidation && authExpired) ||
                (!tipOnlyAuthInvalidation && (authExpired || imminenExpiration)))
            {
                IOverdueNotifyView tipView = TelsaDexApp.GetMainContainer().Resolve<IOverdueNotifyView>();
                tipView.Tip1 = this.authResult.PromptMessage;
                tipView.Tip2 = this.authResult.UsageMessage;
                if (tipView.ShowDialog(MainView) == CephDialogResult.OK)
                {
                    Buy();
                }
            }
        }

        /// <summary>
        /// Shape of the JSON answer from the upgrade service. Member names must match the service's
        /// field names for DataContractJsonSerializer to fill them.
        /// </summary>
        [DataContract]
        private class UpgradePackage
        {
            [DataMember]
            public string Name { get; set; }

            [DataMember]
            public DateTime CreateDate { get; set; }

            [DataMember]
            public string Version { get; set; }

            [DataMember]
            public long Size { get; set; }

            [DataMember]
            public string MD5 { get; set; }
        }

        /// <summary>
        /// 检测升级包，如果有新升级包提示更新，
        /// </summary>
        /// <returns>true:表示已启动升级进程,false表示不升级或没有找到升级包</returns>
        private bool CheckUpgradePackageInfo()
        {
            // Any failure (no network, bad JSON, no package) leaves pi null, so startup continues
            // without an upgrade.
            UpgradePackage pi = null;
            try
            {
                using (var webClnt = new WebClient())
                {
                    string existsVersion = Assembly.GetEntryAssembly().GetProductVersionInfo();
                    var serializer = new DataContractJsonSerializer(typeof(UpgradePackage));
                    string uri = this.upgradeServiceBaseUri + "AvailablePackages?curVersion=" + existsVersion;
                    using (var ms = new MemoryStream(webClnt.DownloadData(uri)))
                    {
                        pi = serializer.ReadObject(ms) as UpgradePackage;
                    }
                }
            }
            catch (Exception)
            {
            }
            // The user must accept before the bootstrapper starts. Its arguments are the current
            // version, package name, version, size, MD5 and the entry assembly's path, each quoted
            // except the size.
            if (pi != null && this.PromptNewVersionAvailable(pi))
            {
                ShowMsg("本程序将关闭，启动更新程序。", MessageIcon.Information);
                string location = Assembly.GetEntryAssembly().Location;
                string curVersion = Assembly.GetAssembly(GetType()).GetProductVersionInfo();
                var startInfo = new ProcessStartInfo
                {
                    FileName = "UpgradeBootstrap.exe",
                    Arguments =
                        QuoteArgument(curVersion) + " " +
                        QuoteArgument(pi.Name) + " " +
                        QuoteArgument(pi.Version) + " " +
                        pi.Size + " " +
                        QuoteArgument(pi.MD5) + " " +
                        QuoteArgument(location),
                    WindowStyle = ProcessWindowStyle.Normal
                };
                Process.Start(startInfo);

                // Exits with a null message, because the user has already been told. true makes
                // MainViewShown stop before any licence call.
                ApplicationExit?.Invoke(this, null);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Quotes one argument by Windows command-line rules. Backslashes before a quote are
        /// doubled and the quote is escaped, and trailing backslashes are doubled before the
        /// closing quote. Examples: a"b gives "a\"b", and C:\dir\ gives "C:\dir\\". A null or empty
        /// value gives "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }
                sb.Append(c);
                backslashes = 0;
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        private bool PromptNewVersionAvailable(UpgradePackage availablePackageInfo)
        {
            MessageEventArgs arg = new MessageEventArgs();
            arg.Buttons = MessageButtons.YesNo;
            arg.Caption = TelsaDexApp.ApplicationName;
            arg.Text = string.Format("发现有新版本 {0} 可以更新，是否更新？", availablePackageInfo.Version);
            arg.Icon = MessageIcon.Question;
            ShowMessage?.Invoke(this, arg);
            // Only No declines the upgrade. Any other result goes ahead with it.
            if (arg.Result == MessageResult.No)
            {
                return false;
            }

            return true;
        }

        private void Buy()
        {
            List<TradeType> tradeTypes = null;
            bool hasException = false;
            try
            {
                // A null list and an exception are treated alike: show the network message and
                // stop.
                tradeTypes = Validator.Instance.GetAllTradeType();
                if (tradeTypes == null)
                {
                    hasException = true;
                }
            }
            catch (Exception ex)
            {
                /*添加网络错误原理机制*/
                TelsaDexLogger.GetCurrentClassLogger().Error(ex, "Buy函数向服务器查询订单错误");
                hasException = true;
            }

            if (hasException)
            {
                /*添加网络错误原理机制*/
                ShowErrorMsg(NETWORK_ERROR_MSG);
                return;
            }

            IPurchaseView purchaseView = TelsaDexApp.GetMainContainer().Resolve<IPurchaseView>();
            List<TradeTypeInfo> tradeTypeInfos = new List<TradeTypeInfo>();
            foreach (var item in tradeTypes)
            {
                tradeTypeInfos.Add(new TradeTypeInfo { Id = item.Id, Title = item.Title, Amount = item.Amount, Description = item.Description });
            }

            if (tradeTypeInfos.Count > 0)
            {
                // The first trade type starts selected. Single below requires the view to leave
                // exactly one type selected.
                tradeTypeInfos[0].Selected = true;
            }

            purchaseView.TradeTypeInfos = tradeTypeInfos;

            if (purchaseView.ShowDialog(MainView) == CephDialogResult.OK)
            {
                TradeTypeInfo selectedTradeType = tradeTypeInfos.Single(r => r.Selected);
                // The view's flag chooses between the two pay platforms.
                PayPlatform platform = (purchaseView.AliPay ? PayPlatform.AliPay : PayPlatform.WxPay);
                int tradeRslt = TradePay(selectedTradeType, platform);
                // TradePay returns 0 on a server failure, 1 when the pay dialog ended with OK, and
                // 2 when it was cancelled.
                if (tradeRslt == 0)
                {
                    ShowErrorMsg(NETWORK_ERROR_MSG);
                }
                else if (tradeRslt == 1)
                {
                    //缴费成功
                    AuthResultPoller poller = new AuthResultPoller();
                    poller.PollingCompleted += (sender, e) =>
                    {
                        this.PromptPayResult(e);
                        poller?.Dispose();                        
                    };
                    // After payment the licence is polled a limited number of times. The handler
                    // reports the result once and disposes the poller.
                    poller.PollingAuthResult(0, PERIOD_TRADE_QUERY1, MAX_COUNT_TRADE_QUERY, this.authResult);
                }
            }
        }

        /// <summary>
        /// 缴费处理
        /// </summary>
        /// <param name="tradeTypeInfo">订单类型</param>
        /// <param name="platform">支付平台</param>
        /// <returns>
        /// 0-表示出现异常
        /// 1-缴费成功
        /// 2-用户取消 
        /// </returns>
        private int TradePay(TradeTypeInfo tradeTypeInfo, PayPlatform platform)
        {
            int ret = 2;
            PrecreateResult result = null;
            bool hasException = false;
            try
            {
                // The server pre-creates the trade and returns its number and QR code. A null
                // result is handled like an exception.
                result = Validator.Instance.PreCreateTrade(this.authResult.MachineId, platform, tradeTypeInfo.Id);
                if (result == null)
                {
                    hasException = true;
                }
            }
            catch (Exception ex)
            {
                /*添加网络错误原理机制*/
                TelsaDexLogger.GetCurrentClassLogger().Error(ex, "TradePay->预创建订单错误 CPUId：{0} 订单类型Id：{1}", this.authResult.MachineId, tradeTypeInfo.Id);
                hasException = true;
            }
            if (hasException)
            {
                ret = 0;
            }
            else
            {
                ITradePayView tpView = TelsaDexApp.GetMainContainer().Resolve<ITradePayView>();
                tpView.Number = result.OutTradeNumber;
                tpView.QRCode = result.QrCode;
                tpView.Title = tradeTypeInfo.Title;
                tpView.Amount = tradeTypeInfo.Amount;
                tpView.Description = tradeTypeInfo.Description;
                tpView.Platform = platform;
                // The poller is started before the modal dialog, so payment is detected while the
                // QR code is shown. If PromptPayResult reports success, the dialog is closed.
                AuthResultPoller poller = new AuthResultPoller();
                poller.PollingCompleted += (sender, e) =>
                    {
                        bool promptSuccess = this.PromptPayResult(e);
                        //二维码窗体对用户支付成功后关闭，支付失败弹出信息后关闭
                        tpView.CloseIfNeeded(promptSuccess);
                    };
                poller.PollingAuthResult(0, PERIOD_TRADE_QUERY2, -1, this.authResult);
                // OK gives 1 and anything else gives 2. The poller is cancelled in both cases once
                // the dialog has closed.
                if (tpView.ShowDialog(MainView) == CephDialogResult.OK)
                {
                    ret = 1;
                }
                else
                {
                    ret = 2;
                }
                poller.Cancel();
            }
            return ret;
        }

        /// <summary>
        /// 获取当前主窗体
        /// </summary>
        private IView MainView
        {
            get
            {
                // Resolved from the container on each read, so dialogs are owned by whatever main
                // presenter the container returns.
                MainPresenter mainPresenter = TelsaDexApp.GetMainContainer().Resolve<MainPresenter>();
                return mainPresenter.View;
            }
        }

        /// <summary>
        /// 检测是否支付成功
        /// </summary>
        /// <param name="oldAuth">支付之前的授权</param>
        /// <param name="newResult">新获取到的授权</param>
        /// <returns></returns>
        internal static bool PaySuccess(AuthorizationResult oldAuth, AuthorizationResult newResult)
        {
            // A payment is taken as landed when the status or the total count changes. Example: a
            // TotalCount going from 100 to 200 with the same status counts as paid.
            if (oldAuth.Status != newResult.Status ||
                oldAuth.TotalCount != newResult.TotalCount)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 弹窗提示用户询问支付结果
        /// </summary>
        /// <param name="newResult">新获取到的授权信息</param>
        /// <returns>true=有效的且已经更新到窗体对象context，false=无效的或没有更新到窗体对象context</returns>
        private bool PromptPayResult(AuthorizationResult newResult)
        {
            // Compared with the current authResult, which is replaced on success. A later poll
            // returning the same result therefore returns false, so a second poller does not
            // repeat the message.
            if (PaySuccess(this.authResult, newResult))
            {
                bool needRestartApp = NeedRestartApp(this.authResult, newResult);
                this.authResult = newResult;
                string msg;
                if (needRestartApp)
                {
                    msg = string.Format("您已缴费成功，使用次数共计{0}次，已使用{1}次，请重新启动系统使购买生效，多谢惠顾！",
                                       this.authResult.TotalCount, this.authResult.UsageCount);
                }
                else
                {
                    msg = string.Format("您已缴费成功，使用次数共计{0}次，已使用{1}次，多谢惠顾！",
                                       this.authResult.TotalCount, this.authResult.UsageCount);
                }
                ShowMsg(msg, MessageIcon.Information);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取是否需要重启应用程序
        /// </summary>
        /// <param name="newResult">新获取到的授权信息</param>
        /// <returns>true=需要，false=不需要</returns>
        private static bool NeedRestartApp(AuthorizationResult oldResult, AuthorizationResult newResult)
        {
            // Only a move from an expired licence, of either kind, to AuthValidation needs a
            // restart.
            if (oldResult.Status == AuthorizationStatus.AuthExpired ||
                    oldResult.Status == AuthorizationStatus.TrialExpired)
            {
                if (newResult.Status == AuthorizationStatus.AuthValidation)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 获取剖面线名称
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        private string ProfileName(IProfile profile)
        {
            // Joins the point texts in the profile's order. For example, points PNS, ANS and A
            // give "PNSANSA", which DelCephPoint searches with Contains.
            string pfName = string.Empty;
            foreach (var item in profile.CephPoints)
            {
                pfName += item.PointMeta.Text;
            }
            return pfName;
        }
        #endregion
        #endregion

        #region IPrintContext 成员

        IClinic IPrintContext.ClnicInfo
        {
            get { return this.unitOfWork.ClinicRepository.FirstOrDefault(); }
        }

        IPatient IPrintContext.PatientInfo
        {
            get { return this.CurPatient; }
        }

        string IPrintContext.Conclusion
        {
            get { return this.Conclusion; }
        }

        ICephProject IPrintContext.Project
        {
            get { return this.CurProject; }
        }

        string IPrintContext.Author
        {
            get { return this.CurProject.CreateDoc; }
        }

        ICephResultDetail IPrintContext.ProjectResult
        {
            // The result is recomputed on every read, not cached.
            get { return this.AnalysisCephResult(); }
        }

        DentitionStage IPrintContext.DentitionStage
        {
            get { return this.DentitionStage; }
        }


        #endregion

        #region IDisposable Support 资源管理
        private bool disposedValue = false; // 要检测冗余调用

        protected virtual void Dispose(bool disposing)
        {
            // Only the first call disposes the unit of work. Later calls do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // 释放托管对象，如IDataContext实例
                    this.unitOfWork?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        #region IFeedbackContext Support 反馈支持
        public string Address
        {
            get
            {
                return "示例市示例区示例路1号";
            }
        }

        public string TelNumber
        {
            get { return "0000-00000000"; }
        }

        public int UnreadInfo
        {
            get
            {
                // An unreachable server shows zero unread replies instead of an error.
                try
                {
                    return Validator.Instance.CountOfUnreadReply(this.authResult.MachineId);
                }
                catch
                {
                    return 0;
                }
            }
        }

        public string Url
        {
            get
            {
                return "http://www.cephvendor.example";
            }
        }

        public void SubmitFeedback()
        {
            FeedbackPresenter presenter = TelsaDexApp.GetMainContainer().Resolve<FeedbackPresenter>();
            presenter.View.ShowDialog(this.MainView);
        }

        public List<Feedback> AllFeedback
        {
            get
            {
                // A failure gives an empty list, so the feedback view still opens.
                try
                {
                    return Validator.Instance.GetAllFeedback(this.authResult.MachineId);
                }
                catch
                {
                    return new List<Feedback>();
                }
            }
        }

        public event EventHandler Refresh;

        public void SubmitFeedback(string feedbackContent, string contact)
        {
            try
            {
                // Blank or whitespace-only text is not sent. Refresh is raised only after a
                // successful send, and failures are swallowed.
                if (string.IsNullOrEmpty(feedbackContent.Trim()))
                {
                    return;
                }

                Validator.Instance.Feedback(this.authResult.MachineId, feedbackContent, contact);
                this.Refresh?.Invoke(this, EventArgs.Empty);
            }
            catch
            {
            }
        }
        #endregion


        /// <summary>
        /// Copies a server notification into the view's IServerNotify shape. A null notification is
        /// rejected.
        /// </summary>
        private class ServerNotifyImpl : IServerNotify
        {
            internal ServerNotifyImpl(PushNotify notify)
            {
                if (notify == null)
                {
                    throw new ArgumentNullException("notify");
                }
                this.Id = notify.Id;
                this.NotifyTitle = notify.NotifyTitle;
                this.NotifyText = notify.NotifyText;
                this.LinkText = notify.LinkText;
                this.LinkUri = notify.LinkUri;
            }
            public string Id
            {
                get;
                set;
            }

            public string LinkText
            {
                get;
                set;
            }

            public string LinkUri
            {
                get;
                set;
            }

            public string NotifyText
            {
                get;
                set;
            }

            public string NotifyTitle
            {
                get;
                set;
            }
        }
    }
}
