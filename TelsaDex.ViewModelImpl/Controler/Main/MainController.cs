/*
 * Connects the main view, a drawing canvas and an IContext through a hierarchical Appccelerate
 * passive state machine. Menu commands, property changes, canvas mouse and key input and context
 * notifications all become MainControllerEvents fired into that machine. The state objects, each
 * built with this controller, do the work in ExecuteOnTransition and Do. The view learns of
 * results through the C# events raised by the Trigger methods and by TransitionCompleted. The
 * expected order is the constructor, then Initialize (which subscribes to the context and builds
 * the machine), then RegisterCanvas; the machine is rebuilt from scratch on every project change.
 */
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.Machine.Events;
using Appccelerate.StateMachine.Syntax;
using TelsaDex.AOP.Logging;
using TelsaDex.App;
using TelsaDex.Model;
using TelsaDex.Model.FSM;
using TelsaDex.Util.Widget;
using TelsaDex.ViewModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using Keys = TelsaDex.ViewModel.Keys;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    /// <summary>
    /// One object plays four roles: the view's controller, its event provider, the command manager
    /// for undo and redo, and the source of display values. The state objects receive this instance
    /// as one or more of their constructor arguments.
    /// </summary>
    internal class MainController :IMainController,IMainControllerEventProvider,IRestorableCommandManager,ICephImageDisplayAttribute
    {
        /// <summary>
        /// Starts true. Besides feeding PointDisplayState, it decides where a finished ruler drag
        /// lands: statePointOperating while true, statePointHiding while false. Nothing in this
        /// class writes it after construction.
        /// </summary>
        public bool IsDisplayCephPoint { get; set; } = true;
        private IContext context;
        /// <summary>
        /// Backing values for ImageBrightness, ImageContrast and ImageScale. Initialize and Reset
        /// write them directly (0, 0 and 1), bypassing the setters, so those resets fire no change
        /// event into the machine.
        /// </summary>
        private int brightness;
        private int constrast;
        private double imageScale;
        /// <summary>
        /// Set only by RegisterCanvas. TriggerCephImageChanged skips its work while this is null,
        /// but CanvasSize, TriggerClipCursorInCanvas and TriggerReleaseClipCursor dereference it,
        /// so they need a registered canvas.
        /// </summary>
        private ICanvas canvas;

        /// <summary>
        /// Mirrors the machine's active leaf state: TransitionCompleted assigns it after every
        /// transition, and SetInitialMachineState assigns it when a machine is built. It stays null
        /// until the first InitStateMachine, so Result, CurPrototype, CephImage and the other
        /// members that read it need Initialize to have run. While a transition action runs, it
        /// still names the state the event was fired in.
        /// </summary>
        private CephFSMMainViewStateBase curState;
        /// <summary>
        /// Null until Initialize. Every Fire in this class goes through ?., so events raised
        /// earlier are dropped; ImageRestore relies on the same rule by nulling the field for a
        /// moment. Reset replaces it with a new machine.
        /// </summary>
        IStateMachine<CephFSMMainViewStateBase, MainControllerEvents> stateMachine;
        /// <summary>
        /// Every InitStateMachine creates new instances of all these states. Reference checks such
        /// as curState == statePointHiding therefore only match states of the current machine,
        /// which is why SetInitialMachineState compares the old curState by type instead.
        /// </summary>
        private StateRoot stateRoot;
        private StateInitialized stateInitialized;
        private StateProjectOpening stateProjectOpening;
        private StatePointHiding statePointHiding;
        private StateRulerSetting stateRulerSetting;
        private StateRulerSettingNormal stateRulerSettingNormal;
        private StateRulerSettingEndPoint1Added stateRulerSettingEndPoint1Added;
        private StateRulerSettingDragging stateRulerSettingDragging;
        private StatePointOperating statePointOperating;
        private StatePointAdding statePointAdding;
        private StatePointMoving statePointMoving;
        private StatePointMovingNormal statePointMovingNormal;
        private StatePointMovingSelected statePointMovingSelected;
        private StateProfilePointMovingSelected stateProfilePointMovingSelected;
        private StatePointMovingDragging statePointMovingDragging;
        private StateProfilePointMovingDragging stateProfilePointMovingDragging;
        private StateTrialExpired stateTrialExpired;
        private StateAuthExpired stateAuthExpired;
        private StateProjectOpeningWhenAuthExpired statePOWAE;
        private StateShowOutline stateShowOutline;
        private StateShowOutlinePoint stateShowOutlinePoint;


        /// <summary>
        /// Undo history with the newest command on top. AddCommand and Redo push here, and
        /// LimitStackCount keeps at most ten entries. It is cleared together with redoCommands on a
        /// prototype change and on Reset.
        /// </summary>
        private Stack<ICommand> undoCommands = new Stack<ICommand>();
        /// <summary>
        /// Filled only by the explicit IRestorableCommandManager.Undo. AddCommand empties it, so
        /// after a new command Redo has nothing to replay.
        /// </summary>
        private Stack<ICommand> redoCommands = new Stack<ICommand>();
        /// <summary>
        /// View-facing events. Most are raised through the Trigger methods below. Every one is
        /// raised with this controller as sender except ShowServerNotifications, which passes the
        /// context's sender on.
        /// </summary>
        public event EventHandler CephImageChanged;
        public event CursorEventHandler ChangeCursor;
        public event ShowMessagetEventHandler ShowMessage;
        public event StateChangedHandler UpdateContrlStates;
        public event EventHandler UpdateResultData;
        public event EventHandler UpdatePatientInfo;
        public event EventHandler PrototypeChanged;
        public event EventHandler<string> NextOpPointChanged;
        public event EventHandler DentitionStageChanged;
        public event EventHandler ImageBrightnessChanged;
        public event EventHandler ImageContrastChanged;
        public event EventHandler ImageScaleChanged;
        public event EventHandler ConclusionChanged;
        public event EventHandler PointOpChanged;
        public event EventHandler PointDisplayChanged;

        public event EventHandler<string> ApplicationExit;
        public event EventHandler<IEnumerable<IServerNotify>> ShowServerNotifications;
        public event EventHandler ProjectNameChanged;
        public event EventHandler OutlineDisplayChanged;

        public event EventHandler OutlinePointDisplayChanged;

        public event EventHandler ResultImageExport;

        /// <summary>
        /// Only stores the context; nothing reacts to input until Initialize builds the state
        /// machine. A null context fails here with ArgumentNullException.
        /// </summary>
        public MainController(IContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            this.context = context;
        }
        #region IMainController接口实现

        /// <summary>
        /// Stores the value first, then fires BrightnessChange carrying it. stateProjectOpening
        /// handles that event for itself and all its substates with a self-transition whose action
        /// runs curState.ExecuteOnTransition. In states outside stateProjectOpening the event finds
        /// no transition, so only the field changes. Setting the same value again fires nothing.
        /// </summary>
        public int ImageBrightness
        {
            get => brightness;
            set
            {
                if (value == brightness)
                {
                    return;
                }
                brightness = value;
                stateMachine?.Fire(MainControllerEvents.BrightnessChange, new CephFSMEventBase((int)MainControllerEvents.BrightnessChange, "BrightnessChange", brightness));
            }
        }
        /// <summary>
        /// Reported to the view together with a step of 5; the setter accepts any int and does not
        /// clamp to -255..255.
        /// </summary>
        public Tuple<int, int> ImageBrightnessRange => new Tuple<int, int>(-255, 255);

        public int ImageBrightnessResolution => 5;

        /// <summary>
        /// Same pattern as ImageBrightness, firing ConstrastChange with the new value. The view is
        /// given -100..100 in steps of 5.
        /// </summary>
        public int ImageContrast
        {
            get => constrast;
            set
            {
                if (value == constrast)
                {
                    return;
                }
                constrast = value;
                stateMachine?.Fire(MainControllerEvents.ConstrastChange, new CephFSMEventBase((int)MainControllerEvents.ConstrastChange, "ConstrastChange", constrast));
            }
        }
        public Tuple<int, int> ImageContrastRange => new Tuple<int, int>(-100, 100);

        public int ImageContrastResolution => 5;

        /// <summary>
        /// Compared with exact double equality, so only an identical value is skipped. Fires
        /// ImageScaleChange, which is handled like brightness by a self-transition on
        /// stateProjectOpening. The view is given 1..10 in steps of 1, and a right click on the
        /// canvas toggles the scale between 1 and 2.
        /// </summary>
        public double ImageScale
        {
            get => imageScale;
            set
            {
                if (value == imageScale)
                {
                    return;
                }
                imageScale = value;
                stateMachine?.Fire(MainControllerEvents.ImageScaleChange, new CephFSMEventBase((int)MainControllerEvents.ImageScaleChange, "ImageScaleChange", imageScale));
            }
        }

        public Tuple<double, double> ImageScaleRange => new Tuple<double, double>(1, 10);

        public double ImageScaleResolution => 1;

        public IPatient Patient => context.CurPatient;
        /// <summary>
        /// Getter and setter both dereference context.CurProject. The setter does nothing for the
        /// current id; otherwise it asks the context to open the project and, only when OpenProject
        /// returns false, raises UpdatePatientInfo. On success this setter raises nothing itself;
        /// the rebuild happens in ContextCurProjectChangedHandler if the context raises
        /// CurProjectChanged.
        /// </summary>
        public string CurProjectId { get => context.CurProject.Id; set { if (value != context.CurProject.Id) { if (!context.OpenProject(value)) { TriggerUpdatePatientInfo(); } } } }

        /// <summary>
        /// Read from curState, so the value depends on which state instance is active.
        /// </summary>
        public ICephResultDetail Result => curState.CephResult;

        /// <summary>
        /// Equality is by GetDescription text, not by enum value. After the command stacks are
        /// cleared, PrototypeChange is handled at stateRoot as an internal transition (no Goto):
        /// the active state is not left, and its ExecuteOnTransition gets the new description. If
        /// the project then has no points, hiding mode is left first and add mode is requested
        /// next. From point hiding or point moving, the machine therefore ends in statePointAdding.
        /// </summary>
        public PrototypeCategory CurPrototype
        {
            get => curState.CurPrototype;
            set
            {
                //原型改变后必须清空撤销以及重做数组
                if (value.GetDescription() != curState.CurPrototype.GetDescription())
                {
                    ((IRestorableCommandManager)this).ClearAll();
                    stateMachine.Fire(MainControllerEvents.PrototypeChange, new CephFSMEventBase((int)MainControllerEvents.PrototypeChange, "PrototypeChange", value.GetDescription()));
                    if (context.CurProject.Points.Count == 0)
                    {
                        if (curState == statePointHiding)
                        {
                            SwitchPointDisplayState();
                        }
                        if (curState != statePointAdding)
                        {
                            SwitchPointOpState(PointOpState.Add);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes to the context only on a real change and raises no event here;
        /// DentitionStageChanged comes from the result-update paths.
        /// </summary>
        public DentitionStage DentitionStage
        {
            get => context.DentitionStage;
            set
            {
                if (context.DentitionStage != value)
                {
                    context.DentitionStage = value;
                }
            }
        }
        /// <summary>
        /// Computed on each read from the context's current prototype, grouped as that prototype
        /// returns them.
        /// </summary>
        public IEnumerable<IEnumerable<IPointMeta>> PrototypePoints
        {
            get
            {
                return context.CurPrototype.GetPrototypeAllPointsWithGrouping();

            }
        }


        /// <summary>
        /// The image of the active state; TriggerCephImageChanged pushes it onto the canvas
        /// background.
        /// </summary>
        public Image CephImage => curState.CurImage;

        /// <summary>
        /// Hide when IsDisplayCephPoint is false, otherwise Show.
        /// </summary>
        public PointDisplayState PointDisplayState => !IsDisplayCephPoint ? PointDisplayState.Hide : PointDisplayState.Show;

        /// <summary>
        /// Only TransitionCompleted changes it, through GetPointOpState, and PointOpChanged is
        /// raised only when the value actually differs.
        /// </summary>
        public PointOpState PointOpState { get; protected set; }

        /// <summary>
        /// Writes through to the context only when the text differs.
        /// </summary>
        public string Conclusion { get => context.Conclusion; set { if (context.Conclusion != value) { context.Conclusion = value; } } }
        public bool CanCloseCurProject => context.CanCloseCurProject;
        
        public void MainViewShown()
        {
            context.MainViewShown();
        }

        #endregion

        #region 画布相关方法

        /// <summary>
        /// Throws ArgumentException for null. Each call adds the nine handlers to the given canvas,
        /// and nothing removes handlers from a previously registered one. Registering the same
        /// canvas twice makes each of its events reach the machine twice.
        /// </summary>
        public void RegisterCanvas(ICanvas canvas)
        {
            if (canvas == null)
            {
                throw new ArgumentException("canvas");
            }
            this.canvas = canvas;

            canvas.CephMouseClick += Canvas_CephMouseClick;
            canvas.CephMouseDoubleClick += Canvas_CephMouseDoubleClick;
            canvas.CephMouseDown += Canvas_CephMouseDown;
            canvas.CephMouseMove += Canvas_CephMouseMove;
            canvas.CephMouseUp += Canvas_CephMouseUp;
            canvas.CephMouseEnter += Canvas_CephMouseEnter;
            canvas.CephMouseLeave += Canvas_CephMouseLeave;
            canvas.CephKeyDown += Canvas_CephKeyDown;
            canvas.SizeChanged += Canvas_SizeChanged;
        }
        #endregion

        #region 菜单栏的功能集合

        /// <summary>
        /// The dialog comes first; cancelling returns an empty name and stops here.
        /// CanCloseCurProject is checked next, so when the current project cannot be closed the
        /// chosen file is dropped. The ImportImage event is handled at stateRoot from any state: it
        /// goes to statePointAdding, running ImageRestore and then curState.ExecuteOnTransition
        /// with the file name as argument.
        /// </summary>
        public void ImportImage()
        {

            string file = GetUserImportFileName();
            if (string.IsNullOrEmpty(file))
            {
                return;
            }
            if (!context.CanCloseCurProject)
            {
                return;
            }
            stateMachine?.Fire(MainControllerEvents.ImportImage, new CephFSMEventBase((int)MainControllerEvents.ImportImage, "ImprotImage", file));
        }

        public void Search()
        {
            context.SearchProject();
        }

        /// <summary>
        /// RulerSetting is handled only inside stateProjectOpening. It enters stateRulerSetting at
        /// stateRulerSettingNormal, because that state keeps no history.
        /// </summary>
        public void RulerSetting()
        {
            TriggerRulerSetting();
        }

        /// <summary>
        /// Fires two events back to back. SwitchOutlineDisplayState moves the machine into
        /// stateShowOutline, running its entry and Do, and CancelSwitchOutlineDisplayState brings
        /// it straight back to statePointOperating, whose deep history restores the earlier add or
        /// move sub-mode. Example: fired from statePointHiding or stateRulerSetting, the pair ends
        /// in statePointOperating, so hiding or ruler mode is left.
        /// </summary>
        public void Outline()
        {
            stateMachine?.Fire(MainControllerEvents.SwitchOutlineDisplayState, new CephFSMEventBase((int)MainControllerEvents.SwitchOutlineDisplayState, "SwitchOutlineDisplayState"));
            stateMachine?.Fire(MainControllerEvents.CancelSwitchOutlineDisplayState, new CephFSMEventBase((int)MainControllerEvents.CancelSwitchOutlineDisplayState, "CancelSwitchOutlineDisplayState"));
            OutlineDisplayChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Nulling stateMachine makes the three property setters store 0, 0 and 1 without firing
        /// their own events. The view is then told of all three values, the flip is cleared, and a
        /// single ImageRestore event is fired. Example: brightness 40, contrast -10, scale 3 would
        /// otherwise cause three separate self-transitions. This also runs as the action of the
        /// root ImportImage transition; its ImageRestore event is then queued by the passive
        /// machine and handled after that transition. If the machine was null on entry it stays
        /// null.
        /// </summary>
        public void ImageRestore()
        {
            var machine = stateMachine;
            stateMachine = null;
            ImageBrightness = 0;
            ImageContrast = 0;
            ImageScale = 1;
            TriggerImageBrightnessChanged();
            TriggerImageContrastChanged();
            TriggerImageScaleChanged();
            IsHorizontalFlip = false;
            stateMachine = machine;
            stateMachine?.Fire(MainControllerEvents.ImageRestore, new CephFSMEventBase((int)MainControllerEvents.ImageRestore, "ImageRestore"));
        }

       
        /// <summary>
        /// The flag flips before the event, so it already holds the new orientation when
        /// ImageReverse reaches the machine; the flip stays even where the event is declined.
        /// </summary>
        public void ImageReverse()
        {
            IsHorizontalFlip = !IsHorizontalFlip;
            stateMachine?.Fire(MainControllerEvents.ImageReverse, new CephFSMEventBase((int)MainControllerEvents.ImageReverse, "ImageReverse"));
        }

        public void Save()
        {
            context.Save(false);
        }

        public void EditPatient()
        {
            context.EditCurPatient();
        }

        public void CompareTo(string projectId)
        {
            context.CompareTo(projectId);
        }

        /// <summary>
        /// Returns false without closing when the context reports that the current project cannot
        /// be closed; otherwise it asks the context to close the window and returns true.
        /// </summary>
        public bool CloseWindow()
        {
            if (!context.CanCloseCurProject)
            {
                return false;
            }
            context.CloseWindow();
            return true;
        }

        /// <summary>
        /// ClearAllPoints is handled only while statePointOperating is active, as an internal
        /// transition that keeps the current sub-mode. Afterwards, if the project has no points,
        /// add mode is requested. From statePointMoving this flips the machine to statePointAdding;
        /// from statePointAdding nothing more is fired.
        /// </summary>
        public void ClearAllPoints()
        {
            stateMachine?.Fire(MainControllerEvents.ClearAllPoints, new CephFSMEventBase((int)MainControllerEvents.ClearAllPoints, "ClearAllPoints"));
            if (context.CurProject.Points.Count == 0)
            {
                if (curState != statePointAdding)
                {
                    SwitchPointOpState(PointOpState.Add);
                }
            }
        }

        public void ClinicSetting()
        {
            context.ClinicInfoSetting();
        }

        /// <summary>
        /// Handled at stateRoot as an internal transition, so whichever state is active receives it
        /// in ExecuteOnTransition without being left.
        /// </summary>
        public void CustomPrototypeSetting()
        {
            stateMachine?.Fire(MainControllerEvents.PrototypeSetting, new CephFSMEventBase((int)MainControllerEvents.PrototypeSetting, "PrototypeSetting"));
        }

        public void OtherSetting()
        {
            context.OtherSetting();
        }

        /// <summary>
        /// Toggles between statePointOperating and statePointHiding, each of which handles
        /// SwitchPointDisplayState by going to the other. Returning to statePointOperating uses its
        /// deep history, so the earlier add or move sub-mode comes back. In other states, such as
        /// ruler setting, the event is declined, but PointDisplayChanged is still raised.
        /// </summary>
        public void SwitchPointDisplayState()
        {
            stateMachine?.Fire(MainControllerEvents.SwitchPointDisplayState, new CephFSMEventBase((int)MainControllerEvents.SwitchPointDisplayState, "SwitchPointDisplayState"));
            PointDisplayChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// Same pass-through pattern as Outline, using stateShowOutlinePoint and its cancel event,
        /// so it also ends in statePointOperating.
        /// </summary>
        public void SwitchOutlinePointDisplayState()
        {
            stateMachine?.Fire(MainControllerEvents.SwitchOutlinePointDisplayState, new CephFSMEventBase((int)MainControllerEvents.SwitchOutlinePointDisplayState, "SwitchOutlinePointDisplayState"));
            stateMachine?.Fire(MainControllerEvents.CancelSwitchOutlinePointDisplayState, new CephFSMEventBase((int)MainControllerEvents.CancelSwitchOutlinePointDisplayState, "CancelSwitchOutlinePointDisplayState"));
            OutlinePointDisplayChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The current mode counts as Add only when curState is statePointAdding itself; every
        /// other state counts as Move. SwitchPointOperationState is a toggle (statePointAdding goes
        /// to statePointMoving, and statePointMoving goes to statePointAdding), so this guard is
        /// what turns it into a setter. Example: in statePointHiding a request for Move does
        /// nothing, and a request for Add fires an event that hiding has no transition for.
        /// </summary>
        public void SwitchPointOpState(PointOpState state)
        {
            var curOpState = curState == statePointAdding ? PointOpState.Add : PointOpState.Move;
            if (curOpState == state)
            {
                return;
            }
            stateMachine?.Fire(MainControllerEvents.SwitchPointOperationState, new CephFSMEventBase((int)MainControllerEvents.SwitchPointOperationState, "SwitchPointOperationState"));
        }

        public void Compare()
        {
            context.CompareTo(string.Empty);
        }

        public void Print()
        {
            context.Print();
        }

        public void Purchase()
        {
            context.Purchase();
        }

        public void ContactUs()
        {
            context.ContactUs();
        }

        public void About()
        {
            context.About();
        }
        public void EditProjectName()
        {
            context.EditProjectName();
        }


        /// <summary>
        /// The current image is copied into a new Bitmap, and that copy is saved and then disposed
        /// whether or not the dialog was confirmed. The default name is the project name, or the
        /// context's default name when the project name is null or empty, with ".jpg" appended.
        /// FilterIndex is one-based, so 4 preselects the combined image filter. Whatever name or
        /// filter is picked, the data is written in JPEG format.
        /// </summary>
        public void ExportResultImage()
        {
            Image image = new Bitmap(CephImage);
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "位图文件 (*.bmp)|*.bmp|JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|PNG (*.png)|*.PNG|所有图像文件|*.bmp;*.jpg;*.jpeg;*.png|所有文件|*.*";
                dlg.FilterIndex = 4;
                dlg.RestoreDirectory = true;
                if (context.CurProject.Name != null && context.CurProject.Name != string.Empty)
                {
                    dlg.FileName = context.CurProject.Name + ".jpg";

                }
                else
                {
                    dlg.FileName = context.GetDefaultProjectName() + ".jpg";
                }
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    image.Save(dlg.FileName, ImageFormat.Jpeg);
                }
            }
            image.Dispose();

        }


        #endregion

        #region 上下文初始化以及状态机初始化

        /// <summary>
        /// The context is initialised, the adjustment values start at 0, 0 and 1, the context
        /// events are subscribed, and the machine is built last. Until this runs every Fire is
        /// skipped. Calling it again subscribes every context handler a second time.
        /// </summary>
        public void Initialize()
        {
            context.Initialize();
            this.brightness = 0;
            this.constrast = 0;
            this.imageScale = 1;
            context.ShowMessage += ContextShowMessageHandler;
            context.CurPatientChanged += ContextCurPatientChangedHandler;
            context.CurProjectChanged += ContextCurProjectChangedHandler;
            context.PrototypeChanged += ContextPrototypeChangedHandler;
            context.UpdateCephResult += ContextUpdateCephResultHandler;
            context.ApplicationExit += Context_ApplicationExit;
            context.SwitchAppState += Context_SwitchAppState;
            context.ShowServerNotifications += Context_ShowServerNotifications;
            context.ProjectNameChanged += Context_ProjectNameChanged;


            InitStateMachine();
        }
        /// <summary>
        /// Not the stack operation: this fires Undo into the machine. Only statePointOperating and
        /// its substates handle it, by a transition back to statePointOperating whose action calls
        /// curState.ExecuteOnTransition. The explicit IRestorableCommandManager.Undo below does the
        /// stack work.
        /// </summary>
        public void Undo()
        {
            stateMachine?.Fire(MainControllerEvents.Undo, new CephFSMEventBase((int)MainControllerEvents.Undo, "Undo"));
        }
        /// <summary>
        /// Same route as Undo, with the Redo event.
        /// </summary>
        public void Redo()
        {
            stateMachine?.Fire(MainControllerEvents.Redo, new CephFSMEventBase((int)MainControllerEvents.Redo, "Redo"));
        }

        
        private void Context_ResultImgaeExport(object sender, EventArgs e)
        {
            ResultImageExport?.Invoke(this, EventArgs.Empty);
        }

        private void Context_ProjectNameChanged(object sender, EventArgs e)
        {
            ProjectNameChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handled as a self-transition on stateProjectOpening, so a resize reaches the states only
        /// while the machine is inside it.
        /// </summary>
        private void Canvas_SizeChanged(object sender, EventArgs e)
        {
            stateMachine?.Fire(MainControllerEvents.CanvasSizeChanged, new CephFSMEventBase((int)MainControllerEvents.CanvasSizeChanged, "CanvasSizeChanged"));
        }

        /// <summary>
        /// Maps the context's application state onto machine events; TrialExpired and any value not
        /// listed go to SwitchAppStateToTrialExpired. From stateTrialExpired, Normal leads to
        /// stateInitialized and AuthExpired to stateAuthExpired. Inside stateProjectOpening,
        /// AuthExpired leads to stateAuthExpired when CurProject is null and to statePOWAE
        /// otherwise, TrialExpired leads to stateTrialExpired, and the two ButProjectOperating
        /// values are self-transitions. Elsewhere the event is declined.
        /// </summary>
        private void Context_SwitchAppState(object sender, AppState e)
        {
            switch (e)
            {
                case AppState.Normal:
                    stateMachine?.Fire(MainControllerEvents.SwitchAppStateToNormal, new CephFSMEventBase((int)MainControllerEvents.SwitchAppStateToNormal, "MainControllerEvents"));
                    break;
                case AppState.AuthExpired:
                    stateMachine?.Fire(MainControllerEvents.SwitchAppStateToAuthExpired, new CephFSMEventBase((int)MainControllerEvents.SwitchAppStateToAuthExpired, "MainControllerEvents"));
                    break;
                case AppState.AuthExpiredButProjectOperating:
                    stateMachine?.Fire(MainControllerEvents.SwitchAppStateToAuthExpiredButProjectOperating, new CephFSMEventBase((int)MainControllerEvents.SwitchAppStateToAuthExpiredButProjectOperating, "MainControllerEvents"));
                    break;
                case AppState.TrialExpiredButProjectOperating:
                    stateMachine?.Fire(MainControllerEvents.SwitchAppStateToTrialExpiredButProjectOperating, new CephFSMEventBase((int)MainControllerEvents.SwitchAppStateToTrialExpiredButProjectOperating, "MainControllerEvents"));
                    break;
                case AppState.TrialExpired:
                default:
                    stateMachine?.Fire(MainControllerEvents.SwitchAppStateToTrialExpired, new CephFSMEventBase((int)MainControllerEvents.SwitchAppStateToTrialExpired, "MainControllerEvents"));
                    break;
            }
        }

        private void Context_ShowServerNotifications(object sender, IEnumerable<IServerNotify> e)
        {
            ShowServerNotifications?.Invoke(sender, e);
        }

        private void Context_ApplicationExit(object sender, string e)
        {
            ApplicationExit?.Invoke(this, e);
        }

        private void ContextShowMessageHandler(object sender, MessageEventArgs e)
        {
            ShowMessage?.Invoke(this, e);
        }

        /// <summary>
        /// DentitionStageChanged is raised here and again inside TriggerUpdateResultData, so
        /// subscribers see it twice per update.
        /// </summary>
        private void ContextUpdateCephResultHandler(object sender, EventArgs e)
        {
            TriggerDentitionStageChanged();
            TriggerUpdateResultData();
        }

        private void ContextPrototypeChangedHandler(object sender, EventArgs e)
        {
            TriggerPrototypeChanged();
            TriggerUpdateResultData();
        }

        /// <summary>
        /// Reset rebuilds the whole machine before the event is fired, so CurProjectChanged reaches
        /// a fresh machine. When that machine starts in stateInitialized, stateRoot sends it to
        /// statePointMoving if no next point remains and to statePointAdding otherwise. In
        /// stateAuthExpired or statePOWAE it leads to statePOWAE. The attached action runs in
        /// TransitionCompleted after the new state's Do: it is a no-op when the project has a
        /// Mapper, and otherwise fires RulerSetting, which takes effect if the new state is inside
        /// stateProjectOpening.
        /// </summary>
        private void ContextCurProjectChangedHandler(object sender, ProjectType projectType)
        {
            this.Reset();
            Action action;
            if (context.CurProject.Mapper != null)
            {
                action = () => {
                };
            }
            else
            {
                action = TriggerRulerSetting;
            }
            stateMachine?.Fire(MainControllerEvents.CurProjectChanged, new CephFSMEventBase((int)MainControllerEvents.CurProjectChanged, "MainControllerEvents", projectType, action));

        }
        /// <summary>
        /// Calls InitStateMachine, which drops the old machine and every state object and picks the
        /// new start state from the old curState's type. It also clears both command stacks, raises
        /// PrototypeChanged and clears CephImageFactory. Brightness, contrast and scale are reset
        /// in the fields only, so the Image*Changed events are not raised here.
        /// </summary>
        private void Reset()
        {

            this.brightness = 0;
            this.constrast = 0;
            this.imageScale = 1;
            InitStateMachine();
            ((IRestorableCommandManager)this).ClearAll();
            PrototypeChanged?.Invoke(this, EventArgs.Empty);
            CephImageFactory.Clear();
        }
        private void ContextCurPatientChangedHandler(object sender, EventArgs e)
        {
            TriggerUpdatePatientInfo();
        }

        /// <summary>
        /// Returns the chosen path, or an empty string when the dialog is cancelled. The file must
        /// exist, only one can be picked, and FilterIndex 4 preselects the combined image filter.
        /// </summary>
        private static string GetUserImportFileName()
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "位图文件 (*.bmp)|*.bmp|JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|PNG (*.png)|*.PNG|所有图像文件|*.bmp;*.jpg;*.jpeg;*.png|所有文件|*.*";
                dlg.CheckPathExists = true;
                dlg.CheckFileExists = true;
                dlg.Multiselect = false;
                dlg.FilterIndex = 4;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    return dlg.FileName;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds a complete new machine each time: all state objects, the hierarchy, the
        /// transitions and the notification handlers, then chooses the start state and starts it. A
        /// replaced machine keeps its handlers, but stateMachine no longer refers to it, so nothing
        /// in this class fires into it again.
        /// </summary>
        private void InitStateMachine()
        {
            // The passive variant runs events on the calling thread inside Fire. An event fired
            // while another is being handled, as from TransitionCompleted or from ImageRestore
            // during the ImportImage action, is queued and runs after the current one.
            stateMachine = new PassiveStateMachine<CephFSMMainViewStateBase, MainControllerEvents>();
            #region 状态定义
            //StateRoot 根状态
            this.stateRoot = new StateRoot((int)TelsaDexAppState.Root, nameof(stateRoot), context, this);
            //StateInitialized,初始化状态,程序刚启动时; 上层状态 stateRoot
            this.stateInitialized = new StateInitialized((int)TelsaDexAppState.Initialized, nameof(stateInitialized), context, this);
            //StateProjectOpening 打开工程，初始状态
            this.stateProjectOpening = new StateProjectOpening((int)TelsaDexAppState.ProjectOpening, nameof(stateProjectOpening), context, this, this);
            //StatePointHiding 隐藏状态，上层状态 stateProjectOpening
            this.statePointHiding = new StatePointHiding((int)TelsaDexAppState.PointHiding, nameof(statePointHiding), context, this, this);
            //StateRulerSetting 设置比例尺状态,上层状态 stateProjectOpening
            this.stateRulerSetting = new StateRulerSetting((int)TelsaDexAppState.RulerSetting, nameof(stateRulerSetting), context, this, this);
            //StateRulerSettingNormal 设置比例尺默认状态,上层状态- stateRulerSetting
            this.stateRulerSettingNormal = new StateRulerSettingNormal((int)TelsaDexAppState.RulerSettingNormal, nameof(stateRulerSettingNormal), context, this, this);
            //StateRulerSettingEndPoint1Added 设置比例尺添加点1状态,上层状态- stateRulerSetting
            this.stateRulerSettingEndPoint1Added = new StateRulerSettingEndPoint1Added((int)TelsaDexAppState.RulerSettingEndPoint1Added, nameof(stateRulerSettingEndPoint1Added), context, this, this);
            //StateRulerSettingDragging 设置比例尺拖动鼠标状态,上层状态- stateRulerSetting
            this.stateRulerSettingDragging = new StateRulerSettingDragging((int)TelsaDexAppState.RulerSettingDragging, nameof(stateRulerSettingDragging), context, this, this);
            //StatePointOperating 点操作状态，上层状态 stateProjectOpening
            this.statePointOperating = new StatePointOperating((int)TelsaDexAppState.PointOperating, nameof(statePointOperating), context, this, this, this);
            //StatePointAdding 添加点状态，上层状态 statePointOperating
            this.statePointAdding = new StatePointAdding((int)TelsaDexAppState.PointAdding, nameof(statePointAdding), context, this, this, this);
            //StatePointMoving 移动点状态，上层状态 statePointOperating
            this.statePointMoving = new StatePointMoving((int)TelsaDexAppState.PointMoving, nameof(statePointMoving), context, this, this, this);
            //StatePointMovingNormal 默认状态，上层状态 statePointMoving
            this.statePointMovingNormal = new StatePointMovingNormal((int)TelsaDexAppState.PointMovingNormal, nameof(statePointMovingNormal), context, this, this, this);
            //StatePointMovingSelected 点选中状态，上层状态 statePointMoving
            this.statePointMovingSelected = new StatePointMovingSelected((int)TelsaDexAppState.PointMovingSelected, nameof(statePointMovingSelected), context, this, this, this);
            //StateProfilePointMovingSelected 轮廓点选中状态，上层状态 statePointMoving
            this.stateProfilePointMovingSelected = new StateProfilePointMovingSelected((int)TelsaDexAppState.ProfilePointMovingSelected, nameof(stateProfilePointMovingSelected), context, this, this, this);
            //StatePointMovingDragging 点拖动状态，上层状态 statePointMoving
            this.statePointMovingDragging = new StatePointMovingDragging((int)TelsaDexAppState.PointMovingDragging, nameof(statePointMovingDragging), context, this, this, this);
            //StateProfilePointMovingDragging 轮廓点拖动状态，上层状态 statePointMoving
            this.stateProfilePointMovingDragging = new StateProfilePointMovingDragging((int)TelsaDexAppState.ProfilePointMovingDragging, nameof(stateProfilePointMovingDragging), context, this, this, this);
            //StateTrialExpired 试用过期状态
            this.stateTrialExpired = new StateTrialExpired((int)TelsaDexAppState.TrialExpired, nameof(stateTrialExpired), context, this);
            //StateAuthExpired 授权过期状态
            this.stateAuthExpired = new StateAuthExpired((int)TelsaDexAppState.AuthExpired, nameof(stateAuthExpired), context, this);
            // statePOWAE gets the same kind of arguments as stateProjectOpening but sits directly
            // under stateRoot, outside stateProjectOpening. None of the image, ruler or point
            // transitions apply while it is active, and CurProjectChanged in it re-enters it.
            this.statePOWAE = new StateProjectOpeningWhenAuthExpired((int)TelsaDexAppState.ProjectExpired, nameof(statePOWAE), context, this, this);
			//显示所有点状态
			this.stateShowOutline = new StateShowOutline((int)TelsaDexAppState.ShowOutline, nameof(stateShowOutline), context, this, this);
			//显示当前点状态
			this.stateShowOutlinePoint = new StateShowOutlinePoint((int)TelsaDexAppState.ShowOutlinePoint, nameof(stateShowOutline), context, this, this);
            #endregion

            #region 层次结构定义
            //定义根状态
            stateMachine.DefineHierarchyOn(stateRoot)
                .WithHistoryType(HistoryType.Deep)//根状态执行带历史的转移
                .WithInitialSubState(stateTrialExpired)
                .WithSubState(stateAuthExpired)
                .WithSubState(statePOWAE)
                .WithSubState(stateInitialized)
                .WithSubState(stateProjectOpening);//定义子状态

            //定义stateProjectOpening的子状态
            stateMachine.DefineHierarchyOn(stateProjectOpening)
                .WithHistoryType(HistoryType.Deep)//带历史的转移
                .WithInitialSubState(statePointOperating)
                .WithSubState(statePointHiding)
                .WithSubState(stateRulerSetting)
                .WithSubState(stateShowOutline)
				.WithSubState(stateShowOutlinePoint);//定义子状态

            //定义statePointOperating是stateProjectOpening的子状态
            stateMachine.DefineHierarchyOn(statePointOperating)
                .WithHistoryType(HistoryType.Deep)//带历史的转移
                .WithInitialSubState(statePointAdding)//定义初始子状态为点添加状态
                .WithSubState(statePointMoving);//定义子状态

            //定义statePointMoving是statePointOperating的子状态
            stateMachine.DefineHierarchyOn(statePointMoving).WithHistoryType(HistoryType.None).WithInitialSubState(statePointMovingNormal).WithSubState(statePointMovingSelected).WithSubState(stateProfilePointMovingSelected);
            // Like statePointMoving, stateRulerSetting keeps no history, so each entry starts at
            // its Normal substate, while stateRoot, stateProjectOpening and statePointOperating
            // keep deep history. Ruler input runs from Normal to EndPoint1Added on LButtonDown,
            // then to Dragging on MouseMove. LButtonUp returns to Normal when there was no move,
            // and after a drag leaves for statePointOperating or statePointHiding depending on
            // IsDisplayCephPoint.
            stateMachine.DefineHierarchyOn(stateRulerSetting).WithHistoryType(HistoryType.None).WithInitialSubState(stateRulerSettingNormal).WithSubState(stateRulerSettingEndPoint1Added).WithSubState(stateRulerSettingDragging);


            //StateRoot 根状态 输入事件引发状态转移到对应的状态   事件参数 null
            stateMachine.In(stateRoot).On(MainControllerEvents.ImportImage).Goto(statePointAdding).
                Execute(ImageRestore).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate)
                .On(MainControllerEvents.CurProjectChanged)
                .If(this.CurProjectAllPointsAdded).Goto(statePointMoving)
                .Otherwise().Goto(statePointAdding)
                .On(MainControllerEvents.PrototypeChange).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate)
                .On(MainControllerEvents.PrototypeSetting).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate);

            // stateInitialized defines only entry and exit actions, so events in it are handled by
            // the stateRoot transitions above. ImportImage and CurProjectChanged enter point mode,
            // while PrototypeChange and PrototypeSetting stay put and call ExecuteOnTransition;
            // other events are declined.
            stateMachine.In(stateInitialized).ExecuteOnEntry<CephFSMEventBase>(stateInitialized.Entry).ExecuteOnExit<CephFSMEventBase>(stateInitialized.Exit);


            //试用过期
            stateMachine.In(stateTrialExpired).ExecuteOnEntry<CephFSMEventBase>(stateTrialExpired.Entry).ExecuteOnExit<CephFSMEventBase>(stateTrialExpired.Exit)
                .On(MainControllerEvents.SwitchAppStateToNormal).Goto(stateInitialized)
                .On(MainControllerEvents.SwitchAppStateToAuthExpired).Goto(stateAuthExpired);

            //授权过期
            stateMachine.In(stateAuthExpired).ExecuteOnEntry<CephFSMEventBase>(stateAuthExpired.Entry).ExecuteOnExit<CephFSMEventBase>(stateAuthExpired.Exit)
                .On(MainControllerEvents.CurProjectChanged).Goto(statePOWAE);

            //授权过期并且项目已经打开
            stateMachine.In(statePOWAE).ExecuteOnEntry<CephFSMEventBase>(statePOWAE.Entry).ExecuteOnExit<CephFSMEventBase>(statePOWAE.Exit)
                .On(MainControllerEvents.CurProjectChanged).Goto(statePOWAE);

            //StateProjectOpening 点绘制完成过程中状态 输入事件引发状态转移到对应的状态   事件参数 null
            stateMachine.In(stateProjectOpening).ExecuteOnEntry<CephFSMEventBase>(stateProjectOpening.Entry).ExecuteOnExit<CephFSMEventBase>(stateProjectOpening.Exit)
                .On(MainControllerEvents.SwitchOutlineDisplayState).Goto(stateShowOutline)
                .On(MainControllerEvents.SwitchOutlinePointDisplayState).Goto(stateShowOutlinePoint)
                .On(MainControllerEvents.BrightnessChange).Goto(stateProjectOpening).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate)
                .On(MainControllerEvents.ConstrastChange).Goto(stateProjectOpening).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate)
                .On(MainControllerEvents.ImageScaleChange).Goto(stateProjectOpening).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate)
                .On(MainControllerEvents.CanvasSizeChanged).Goto(stateProjectOpening).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate)
                .On(MainControllerEvents.ImageReverse).Goto(stateProjectOpening).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate)
                .On(MainControllerEvents.MouseMove).Goto(stateProjectOpening).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate)
                .On(MainControllerEvents.ImageRestore).Goto(stateProjectOpening).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate)
                .On(MainControllerEvents.RulerSetting).Goto(stateRulerSetting)
                .On(MainControllerEvents.CancelRulerSetting).Goto(statePointOperating)
                .On(MainControllerEvents.SwitchAppStateToAuthExpired).If(() => { return context.CurProject == null; }).Goto(stateAuthExpired)
                .Otherwise().Goto(statePOWAE)
                .On(MainControllerEvents.SwitchAppStateToTrialExpired).Goto(stateTrialExpired)
                .On(MainControllerEvents.SwitchAppStateToAuthExpiredButProjectOperating).Goto(stateProjectOpening).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate)
                .On(MainControllerEvents.SwitchAppStateToTrialExpiredButProjectOperating).Goto(stateProjectOpening).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate);

            // Reached from any state inside stateProjectOpening through SwitchOutlineDisplayState.
            // The only exit defined for it is CancelSwitchOutlineDisplayState to
            // statePointOperating, which Outline fires right after, though the transitions of its
            // parent stateProjectOpening also apply here.
            stateMachine.In(stateShowOutline).ExecuteOnEntry<CephFSMEventBase>(stateShowOutline.Entry).ExecuteOnExit<CephFSMEventBase>(stateShowOutline.Exit)
                .On(MainControllerEvents.CancelSwitchOutlineDisplayState).Goto(statePointOperating);

			// Same pattern for stateShowOutlinePoint, entered by SwitchOutlinePointDisplayState
			// and left by its cancel event, which SwitchOutlinePointDisplayState fires straight
			// after.
			stateMachine.In(stateShowOutlinePoint).ExecuteOnEntry<CephFSMEventBase>(stateShowOutlinePoint.Entry).ExecuteOnExit<CephFSMEventBase>(stateShowOutlinePoint.Exit)
				 .On(MainControllerEvents.CancelSwitchOutlinePointDisplayState).Goto(statePointOperating);

            //statePointHiding 
            stateMachine.In(statePointHiding).ExecuteOnEntry<CephFSMEventBase>(statePointHiding.Entry).ExecuteOnExit<CephFSMEventBase>(statePointHiding.Exit)
                
                    .On(MainControllerEvents.SwitchPointDisplayState).Goto(statePointOperating);

            //statePointOperating
            stateMachine.In(statePointOperating).ExecuteOnEntry<CephFSMEventBase>(statePointOperating.Entry).ExecuteOnExit<CephFSMEventBase>(statePointOperating.Exit)
                .On(MainControllerEvents.Undo).Goto(statePointOperating).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate)
                .On(MainControllerEvents.Redo).Goto(statePointOperating).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate)
                .On(MainControllerEvents.ClearAllPoints).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate)
                .On(MainControllerEvents.SwitchPointDisplayState).Goto(statePointHiding);


            //statePointAdding 点添加状态 
            stateMachine.In(statePointAdding).ExecuteOnEntry<CephFSMEventBase>(statePointAdding.Entry).ExecuteOnExit<CephFSMEventBase>(statePointAdding.Exit).On(MainControllerEvents.LButtonDown).Goto(statePointAdding).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate)
                .On(MainControllerEvents.LButtonUp).Goto(statePointAdding).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate)
                    .On(MainControllerEvents.SwitchPointOperationState).Goto(statePointMoving);

            //statePointMoving
            stateMachine.In(statePointMoving).ExecuteOnEntry<CephFSMEventBase>(statePointMoving.Entry).ExecuteOnExit<CephFSMEventBase>(statePointMoving.Exit)
                    .On(MainControllerEvents.SwitchPointOperationState).Goto(statePointAdding)
                .On(MainControllerEvents.MouseMove).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate);

            //statePointMovingNormal
            stateMachine.In(statePointMovingNormal).ExecuteOnEntry<CephFSMEventBase>(statePointMovingNormal.Entry).ExecuteOnExit<CephFSMEventBase>(statePointMovingNormal.Exit)
                .On(MainControllerEvents.LButtonDown).If<CephFSMEventBase>(statePointMovingNormal.IsHoverCephPoint).Goto(statePointMovingSelected).
                 If<CephFSMEventBase>(statePointMovingNormal.IsHoverProfilePoint).Goto(stateProfilePointMovingSelected).
                 Otherwise().Goto(statePointMovingNormal);



            //statePointMovingSelected
            stateMachine.In(statePointMovingSelected).ExecuteOnEntry<CephFSMEventBase>(statePointMovingSelected.Entry).ExecuteOnExit<CephFSMEventBase>(statePointMovingSelected.Exit)
                .On(MainControllerEvents.KeyDown).Goto(statePointMovingSelected).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate)
                .On(MainControllerEvents.MouseMove).If<CephFSMEventBase>(r => { return (r.Arguments[0] as CephMouseEventArgs).Button == CephMouseButtons.Left; }).Goto(statePointMovingDragging)
                .On(MainControllerEvents.LButtonDown).If<CephFSMEventBase>(statePointMovingNormal.IsHoverCephPoint).Goto(statePointMovingSelected).Otherwise().Goto(statePointMovingNormal);



            //stateProfilePointMovingSelected
            stateMachine.In(stateProfilePointMovingSelected).ExecuteOnEntry<CephFSMEventBase>(stateProfilePointMovingSelected.Entry).ExecuteOnExit<CephFSMEventBase>(stateProfilePointMovingSelected.Exit)
                .On(MainControllerEvents.KeyDown).Goto(stateProfilePointMovingSelected).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate)
                .On(MainControllerEvents.MouseMove).If<CephFSMEventBase>(r => { return (r.Arguments[0] as CephMouseEventArgs).Button == CephMouseButtons.Left; }).Goto(stateProfilePointMovingDragging)
                .On(MainControllerEvents.LButtonDown).If<CephFSMEventBase>(statePointMovingNormal.IsHoverProfilePoint).Goto(stateProfilePointMovingSelected).Otherwise().Goto(statePointMovingNormal);

            //StateProfilePointMovingDragging
            stateMachine.In(stateProfilePointMovingDragging).ExecuteOnEntry<CephFSMEventBase>(stateProfilePointMovingDragging.Entry).ExecuteOnExit<CephFSMEventBase>(stateProfilePointMovingDragging.Exit)
                .On(MainControllerEvents.MouseMove).Goto(stateProfilePointMovingDragging).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate)
                .On(MainControllerEvents.LButtonUp).Goto(stateProfilePointMovingSelected);

            //statePointMovingDragging
            stateMachine.In(statePointMovingDragging).ExecuteOnEntry<CephFSMEventBase>(statePointMovingDragging.Entry).ExecuteOnExit<CephFSMEventBase>(statePointMovingDragging.Exit)
                .On(MainControllerEvents.MouseMove).Goto(statePointMovingDragging).Execute<CephFSMEventBase>(this.ExecuteOnTransitionByDelegate)
                .On(MainControllerEvents.LButtonUp).Goto(statePointMovingSelected);

            //StateRulerSettingNormal

            stateMachine.In(stateRulerSettingNormal).On(MainControllerEvents.LButtonDown).Goto(stateRulerSettingEndPoint1Added);

            //StateRulerSettingEndPoint1Added  
            stateMachine.In(stateRulerSettingEndPoint1Added)
                .On(MainControllerEvents.MouseMove).Goto(stateRulerSettingDragging).On(MainControllerEvents.LButtonUp).Goto(stateRulerSettingNormal);

            //StateRulerSettingDragging
            stateMachine.In(stateRulerSettingDragging).ExecuteOnEntry<CephFSMEventBase>(stateRulerSettingDragging.Entry).ExecuteOnExit<CephFSMEventBase>(stateRulerSettingDragging.Exit)
                .On(MainControllerEvents.LButtonUp)
                .If(() => { return IsDisplayCephPoint; })
                .Goto(statePointOperating)
                .Otherwise().Goto(statePointHiding);


            #endregion

            #region 使用异常事件

            // Subscribed on each new machine. TransitionCompleted keeps curState and the view in
            // step. An exception thrown by a transition action or an entry or exit action is
            // logged and shown to the user as a generic error by this handler instead of
            // propagating from Fire.
            this.stateMachine.TransitionExceptionThrown += this.StateMachine_TransitionExceptionThrown;
            this.stateMachine.TransitionBegin += this.StateMachine_TransitionBegin;
            this.stateMachine.TransitionCompleted += this.StateMachine_TransitionCompleted;
            this.stateMachine.TransitionDeclined += this.StateMachine_TransitionDeclined;

            #endregion

            #region 初始化

            // The initial state has to be set before Start, which then enters it and runs its
            // entry actions.
            this.SetInitialMachineState();

            //启动状态机
            stateMachine.Start();

            #endregion
        }

        /// <summary>
        /// The first build (curState null) starts in stateTrialExpired. On a rebuild the old
        /// curState's type decides: an auth-expired state maps to the new stateAuthExpired, a
        /// project-opening-when-auth-expired state to the new statePOWAE, and anything else,
        /// including the old trial-expired state, to stateInitialized. Example: changing project
        /// while in statePointMovingSelected rebuilds into stateInitialized. curState is reassigned
        /// here so it no longer names a state of the discarded machine.
        /// </summary>
        private void SetInitialMachineState()
        {

            if (curState == null)
            {
                curState = stateTrialExpired;
            }
            else if (typeof(StateAuthExpired).IsAssignableFrom(curState.GetType()))
            {
                curState = stateAuthExpired;
            }
            else if (typeof(StateProjectOpeningWhenAuthExpired).IsAssignableFrom(curState.GetType()))
            {
                curState = statePOWAE;
            }
            else
            {
                curState = stateInitialized;
            }
            this.stateMachine.Initialize(curState);
        }

        /// <summary>
        /// 是否所有点都被添加
        /// </summary>
        /// <returns></returns>
        private bool CurProjectAllPointsAdded()
        {
            // Read from stateProjectOpening, not from curState, so the answer does not depend on
            // which substate is active.
            return string.IsNullOrEmpty(stateProjectOpening.NextOpPointName);
        }

        /// <summary>
        /// 在当前状态执行转移事件
        /// </summary>
        /// <param name="transitionEvent"></param>
        private void ExecuteOnTransitionByDelegate(CephFSMEventBase transitionEvent)
        {
            // Runs on curState, which TransitionCompleted has not yet updated, so the state the
            // event was fired in handles it, even when the transition then enters another state,
            // as ImportImage does.
            this.curState.ExecuteOnTransition(transitionEvent);
        }

        private void StateMachine_TransitionDeclined(object sender, TransitionEventArgs<CephFSMMainViewStateBase, MainControllerEvents> e)
        {
        }

        /// <summary>
        /// Order matters: curState is updated first, so Do, AttachAction and anything reading
        /// curState through this controller see the new state. Do receives the event argument, or
        /// null when that argument is not a CephFSMEventBase. When a ruler drag ends outside the
        /// ruler-setting states, MouseEnter is fired into the machine. PointOpState follows the new
        /// state, with PointOpChanged raised only on a change, while PointDisplayChanged is raised
        /// after every completed transition.
        /// </summary>
        private void StateMachine_TransitionCompleted(object sender, TransitionCompletedEventArgs<CephFSMMainViewStateBase, MainControllerEvents> e)
        {
            this.curState = e.NewStateId;
            var args = e.EventArgument as CephFSMEventBase;
            curState.Do(args);
            args?.AttachAction?.Invoke();
            if(e.StateId== stateRulerSettingDragging)
            {
                if (!typeof(StateRulerSetting).IsAssignableFrom(e.NewStateId.GetType()))
                {
                    this.stateMachine?.Fire(MainControllerEvents.MouseEnter, new CephFSMEventBase((int)MainControllerEvents.MouseEnter, "MouseEnter"));
                }
            }
            var opState = GetPointOpState(e.NewStateId);
            if (PointOpState != opState)
            {
                PointOpState = opState;
                PointOpChanged?.Invoke(this, EventArgs.Empty);
            }
            PointDisplayChanged(this, EventArgs.Empty);

        }

        /// <summary>
        /// IsAssignableFrom also accepts subclasses. A state that is neither an adding nor a moving
        /// type keeps the current value, so entering statePointHiding or ruler setting leaves
        /// PointOpState as it was.
        /// </summary>
        private PointOpState GetPointOpState(CephFSMMainViewStateBase state)
        {
            if (typeof(StatePointAdding).IsAssignableFrom(state.GetType()))
            {
                return PointOpState.Add;
            }
            if (typeof(StatePointMoving).IsAssignableFrom(state.GetType()))
            {
                return PointOpState.Move;
            }
            return PointOpState;
        }

        private void StateMachine_TransitionBegin(object sender, TransitionEventArgs<CephFSMMainViewStateBase, MainControllerEvents> e)
        {
        }

        /// <summary>
        /// Logs the exception and raises ShowMessage with an OK button, an error icon and a generic
        /// error text; the machine itself stays in use.
        /// </summary>
        private void StateMachine_TransitionExceptionThrown(object sender, TransitionExceptionEventArgs<CephFSMMainViewStateBase, MainControllerEvents> e)
        {
            TelsaDexLogger.GetCurrentClassLogger().Error(e.Exception, "状态机异常");
            this.ShowMessage?.Invoke(this, new MessageEventArgs() { Buttons = MessageButtons.OK, Caption = TelsaDexApp.ApplicationName, Icon = MessageIcon.Error, Text = "操作发生错误，请重试或联系软件供应商。" });
        }

        #endregion

        #region 画布的鼠标事件

        /// <summary>
        /// Only left-button releases become LButtonUp; in the two drag states that ends the drag
        /// and returns to the matching selected state.
        /// </summary>
        private void Canvas_CephMouseUp(object sender, CephMouseEventArgs e)
        {
            if (e.Button == CephMouseButtons.Left)
            {
                stateMachine?.Fire(MainControllerEvents.LButtonUp, new CephFSMEventBase((int)MainControllerEvents.LButtonUp, "LButtonUp", e));
            }
        }

        /// <summary>
        /// Every move is forwarded with its arguments; the selected states read Arguments[0] and
        /// start a drag only while the left button is held.
        /// </summary>
        private void Canvas_CephMouseMove(object sender, CephMouseEventArgs e)
        {
            stateMachine?.Fire(MainControllerEvents.MouseMove, new CephFSMEventBase((int)MainControllerEvents.MouseMove, "MouseMove", e));
        }



        /// <summary>
        /// Only left presses are forwarded. In add mode, press and release each run
        /// ExecuteOnTransition on statePointAdding. In move mode, statePointMovingNormal goes to
        /// statePointMovingSelected when IsHoverCephPoint holds, then checks IsHoverProfilePoint
        /// for stateProfilePointMovingSelected, and otherwise stays. A press in a selected state
        /// keeps the selection only over a matching point and otherwise returns to Normal. In the
        /// ruler states the press places the first end point.
        /// </summary>
        private void Canvas_CephMouseDown(object sender, CephMouseEventArgs e)
        {
            if (e.Button == CephMouseButtons.Left)
            {
                stateMachine?.Fire(MainControllerEvents.LButtonDown, new CephFSMEventBase((int)MainControllerEvents.LButtonDown, "LButtonDown", e));
            }
        }

        private void Canvas_CephMouseDoubleClick(object sender, CephMouseEventArgs e)
        {
            if (e.Button == CephMouseButtons.Left)
            {
                stateMachine?.Fire(MainControllerEvents.LButtonDoubleClick, new CephFSMEventBase((int)MainControllerEvents.LButtonDoubleClick, "LButtonDoubleClick", e));
            }
        }

        /// <summary>
        /// A left click becomes LButtonClick. A right click resets the image and toggles zoom: from
        /// scale 1 it ends at 2, and from any other scale, for example 3, it ends at 1 after
        /// ImageRestore.
        /// </summary>
        private void Canvas_CephMouseClick(object sender, CephMouseEventArgs e)
        {
            if (e.Button == CephMouseButtons.Left)
            {
                stateMachine?.Fire(MainControllerEvents.LButtonClick, new CephFSMEventBase((int)MainControllerEvents.LButtonClick, "LButtonClick", e));
            }
            else if (e.Button == CephMouseButtons.Right)
            {
                // Captured before ImageRestore, because ImageRestore sets imageScale back to 1.
                var scale = imageScale;
                ImageRestore();
                if (scale == 1)
                {
                    // Set through the property so ImageScaleChange reaches the machine;
                    // ImageScaleChanged then updates the view's scale control.
                    ImageScale = 2;
                    this.ImageScaleChanged(this, EventArgs.Empty);
                }
            }
        }

        private void Canvas_CephMouseLeave(object sender, EventArgs e)
        {
            stateMachine?.Fire(MainControllerEvents.MouseLeave, new CephFSMEventBase((int)MainControllerEvents.MouseLeave, "MouseLeave"));
        }

        private void Canvas_CephMouseEnter(object sender, EventArgs e)
        {
            stateMachine?.Fire(MainControllerEvents.MouseEnter, new CephFSMEventBase((int)MainControllerEvents.MouseEnter, "MouseEnter"));
        }

        /// <summary>
        /// Ctrl+Z and Ctrl+Y are consumed here as Undo and Redo and never reach the machine as
        /// KeyDown. Every other key is forwarded; the two selected states handle KeyDown with a
        /// self-transition that runs ExecuteOnTransition.
        /// </summary>
        private void Canvas_CephKeyDown(object sender, CephKeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.Z)
            {
                Undo();
            }
            else if (e.Control && e.KeyCode == Keys.Y)
            {
                Redo();
            }
            else
            {
                stateMachine?.Fire(MainControllerEvents.KeyDown, new CephFSMEventBase((int)MainControllerEvents.KeyDown, "KeyDown", e));
            }
        }
        #endregion



        #region 触发view事件

        /// <summary>
        /// Acts only when a canvas is registered and the active image differs from its background.
        /// The new image is installed before CephImageChanged is raised, and then the previous
        /// background is disposed. Example: with background A and state image B, the canvas gets B,
        /// the view is told, and A is disposed; a second call with B still current does nothing.
        /// </summary>
        public void TriggerCephImageChanged()
        {
            if (this.canvas != null && CephImage != canvas.BackgroundImage)
            {
                var curBackgroudImage = canvas.BackgroundImage;
                this.canvas.BackgroundImage = CephImage;
                CephImageChanged?.Invoke(this, EventArgs.Empty);
                if (curBackgroudImage != null && CephImage != curBackgroudImage)
                {
                    curBackgroudImage.Dispose();
                }
            }
        }

        public void TriggerChangeCursor(CursorEventArgs args)
        {
            ChangeCursor?.Invoke(this, args);
        }

        public void TriggerShowMessage(MessageEventArgs args)
        {
            ShowMessage?.Invoke(this, args);
        }

        public void TriggerUpdateContrlStates(MainViewState args)
        {
            UpdateContrlStates?.Invoke(this, args);
        }

        /// <summary>
        /// Raises UpdateResultData first, then passes curState's NextOpPointName to
        /// NextOpPointChanged and raises the conclusion and dentition events.
        /// </summary>
        public void TriggerUpdateResultData()
        {
            UpdateResultData?.Invoke(this, EventArgs.Empty);
            TriggerNextOpPointChanged(curState.NextOpPointName);
            TriggerConclusionChanged();
            TriggerDentitionStageChanged();
        }

        public void TriggerUpdatePatientInfo()
        {
            UpdatePatientInfo?.Invoke(this, EventArgs.Empty);
        }

        public void TriggerPrototypeChanged()
        {
            PrototypeChanged?.Invoke(this, EventArgs.Empty);
        }

        public void TriggerNextOpPointChanged(string args)
        {
            NextOpPointChanged?.Invoke(this, args);
        }

        public void TriggerDentitionStageChanged()
        {
            DentitionStageChanged?.Invoke(this, EventArgs.Empty);
        }
        public void TriggerImageBrightnessChanged()
        {
            ImageBrightnessChanged?.Invoke(this, EventArgs.Empty);
        }

        public void TriggerImageContrastChanged()
        {
            ImageContrastChanged?.Invoke(this, EventArgs.Empty);
        }

        public void TriggerImageScaleChanged()
        {
            ImageScaleChanged?.Invoke(this, EventArgs.Empty);
        }

        public void TriggerConclusionChanged()
        {
            ConclusionChanged?.Invoke(this, EventArgs.Empty);
        }

        public void TriggerRulerSetting()
        {
            stateMachine?.Fire(MainControllerEvents.RulerSetting, new CephFSMEventBase((int)MainControllerEvents.RulerSetting, "RulerSetting"));
        }

        /// <summary>
        /// Handled by stateProjectOpening and goes to statePointOperating, so a ruler session
        /// started from statePointHiding also ends with points in operating mode.
        /// </summary>
        public void TriggerCancelRulerSetting()
        {
            stateMachine?.Fire(MainControllerEvents.CancelRulerSetting, new CephFSMEventBase((int)MainControllerEvents.CancelRulerSetting, "CancelRulerSetting"));
        }

        /// <summary>
        /// Both cursor-clip calls need a registered canvas.
        /// </summary>
        public void TriggerClipCursorInCanvas()
        {
            canvas.ClipCursor();
        }

        public void TriggerReleaseClipCursor()
        {
            canvas.ReleaseClipCursor();
        }

        /// <summary>
        /// Goes through SwitchPointOpState, so the switch event is fired only while the machine is
        /// in statePointAdding.
        /// </summary>
        public void TriggerAddPointCompleted()
        {
            this.SwitchPointOpState(PointOpState.Move);
        }
        #endregion


        #region IRestorableCommandManager接口实现

        /// <summary>
        /// Explicit implementation, separate from the public Redo that fires the machine event. It
        /// does nothing on an empty stack; otherwise the newest undone command is executed again
        /// and moved back onto the undo stack, which is then trimmed to ten.
        /// </summary>
        void IRestorableCommandManager.Redo()
        {
            if (redoCommands.Count == 0)
            {
                return;
            }
            var command = redoCommands.Pop();
            command.Execute();
            undoCommands.Push(command);
            LimitStackCount(undoCommands);
        }

        /// <summary>
        /// Mirror of Redo: pops the newest command, calls UnExecute, and keeps it on the redo
        /// stack, trimmed to ten.
        /// </summary>
        void IRestorableCommandManager.Undo()
        {
            if (undoCommands.Count == 0)
            {
                return;
            }
            var command = undoCommands.Pop();
            command.UnExecute();
            redoCommands.Push(command);
            LimitStackCount(redoCommands);
        }

        /// <summary>
        /// Records the command without calling Execute on it and clears the redo stack, so after a
        /// new command Redo has nothing to replay.
        /// </summary>
        void IRestorableCommandManager.AddCommand(ICommand command)
        {
            undoCommands.Push(command);
            redoCommands.Clear();
            LimitStackCount(undoCommands);
        }

        /// <summary>
        /// Used on prototype change and by Reset, so no command survives a prototype or project
        /// switch.
        /// </summary>
        void IRestorableCommandManager.ClearAll()
        {
            undoCommands.Clear();
            redoCommands.Clear();
        }
        bool IRestorableCommandManager.CanUndo => undoCommands.Count > 0;

        bool IRestorableCommandManager.CanRedo => redoCommands.Count > 0;

        #endregion


        /// <summary>
        /// Stack.ToArray lists items from top to bottom, so items[0] is the newest. Once a push has
        /// made the count 11, indices 9 down to 0 are pushed back, keeping the ten newest in their
        /// order and dropping the oldest at index 10. Stacks of ten or fewer are left alone.
        /// </summary>
        private void LimitStackCount(Stack<ICommand> stack)
        {
            if (stack.Count > 10)
            {
                var items = stack.ToArray();
                stack.Clear();
                for (int i = 9; i >= 0; i--)
                {
                    stack.Push(items[i]);
                }
            }
        }
        #region 提供provider数据

        public int CurBrightness => ImageBrightness;

        public int CurConstrast => ImageContrast;

        /// <summary>
        /// Reads the field directly and matches ImageScale.
        /// </summary>
        public double CurScale => imageScale;

        /// <summary>
        /// Needs a registered canvas.
        /// </summary>
        public  Size CanvasSize
        {
            get
            {
                return canvas.Size;
            }
        }

        /// <summary>
        /// Changed only by ImageReverse, which toggles it, and ImageRestore, which sets it to
        /// false.
        /// </summary>
        public bool IsHorizontalFlip { get; protected set; }


        /// <summary>
        /// 当前选中的鼠标位置最近的点,为null代表没有选中最近的点
        /// </summary>
        public ICephPoint CurSelectedPoint { get; set; }

        /// <summary>
        /// 当前选中的轮廓点点,为null代表没有选中最近任何点
        /// </summary>
        public IAssistPoint CurSelectedProfilePoint { get; set; }
        /// <summary>
        /// Nothing in this class writes these two flags; their values are exposed again through
        /// OutlineDisplayState and OutlinePointDisplayState.
        /// </summary>
        public bool IsDisplayOutline { get; set; }
        public bool IsDisplayOutlinePoint { get; set; }

        public bool OutlineDisplayState => IsDisplayOutline;

        public bool OutlinePointDisplayState => IsDisplayOutlinePoint;
        #endregion
    }
}
