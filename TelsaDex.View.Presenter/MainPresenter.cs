/*
 * Connects the main window and its area views to a single main controller. User actions become
 * controller calls, and controller notifications become view property updates. Initialize must run
 * once after construction: it subscribes handlers area by area and only then calls
 * controller.Initialize, so any event the controller raises while initializing already has a
 * handler. The canvas gets no handlers here; it is passed to the controller, which works with it
 * directly. Image scale crosses between controller and view through a fixed multiplier: a double
 * on the controller side, a tenfold integer on the slider.
 */
using System;
using System.Collections.Generic;
using TelsaDex.Model;
using TelsaDex.ViewInterface;
using TelsaDex.ViewModel;
using TelsaDex.App;

namespace TelsaDex.View.Presenter
{
    public class MainPresenter
    {
        /// <summary>
        /// The view and controller references are set only in the constructor and never reassigned
        /// here; every handler dereferences them, so none may be null by the time Initialize runs.
        /// </summary>
        private IMainView mainView;
        private IPatientAreaView patientArea;
        private ICanvas canvasArea;
        private IImageOperAreaView imageOperArea;
        private IResultAreaView resultArea;
        private ISourcePointsAreaView srcPointsArea;
        private IMainController controller;

        /// <summary>
        /// Exposes only the main view; the area views are reached through their own fields.
        /// </summary>
        public IView View { get { return mainView; } }
        
        public MainPresenter(IMainView view,
            IPatientAreaView pat,
            ICanvas canvas,
            IImageOperAreaView img,
            IResultAreaView res,
            ISourcePointsAreaView src,
            IMainController controller)
        {
            this.mainView = view;
            this.patientArea = pat;
            this.canvasArea = canvas;
            this.imageOperArea = img;
            this.resultArea = res;
            this.srcPointsArea = src;
            this.controller = controller;
        }

        /// <summary>
        /// Each call adds another subscription to every event, so calling this twice would make
        /// every handler run twice per event.
        /// </summary>
        public void Initialize()
        {
            InitMain();
            InitPatientArea();
            InitCanvasArea();
            InitImageOperArea();
            InitResultArea();
            InitSourcePointsArea();

            // Comes after all the Init steps so that state announced by the controller during its
            // own setup reaches views that are already subscribed.
            controller.Initialize();
        }

        /// <summary>
        /// Main-window menu and toolbar events map one to one onto controller commands, and
        /// window-wide controller notifications map back onto the main view.
        /// </summary>
        private void InitMain()
        {
            mainView.ImportIamge += MainView_ImportIamge;
            mainView.ExportIamge += MainView_ExportIamge;
            mainView.SearchPatient += MainView_SearchPatient;
            mainView.SelectP += MainView_SelectP;
            mainView.SelectH += MainView_SelectH;
            mainView.SelectC += MainView_SelectC;
            mainView.SetRuler += MainView_SetRuler;
            mainView.SetOutline += MainView_SetOutline;
            mainView.CustCompareData += MainView_CustCompareData;
            mainView.EditResultData += MainView_EditResultData;
            mainView.PrintCephResult += MainView_PrintCephResult;
            mainView.SaveCephResult += MainView_SaveCephResult;
            mainView.Quit += MainView_Quit;
            mainView.Register += MainView_Register;
            mainView.EditClinicInfo += MainView_EditClinicInfo;
            mainView.EditCephPointsInfo += MainView_EditCephPointsInfo;
            mainView.EditOtherInfo += MainView_EditOtherInfo;
            mainView.ContactUs += MainView_ContactUs;
            mainView.About += MainView_About;
            mainView.MainViewShown += MainView_MainViewShown;
            
            // These controller events affect the whole window, so they are wired here rather than
            // with a single area.
            controller.ChangeCursor += Controller_ChangeCursor;
            controller.ShowMessage += Controller_ShowMessage;
            controller.PrototypeChanged += Controller_PrototypeChanged;
            controller.UpdateContrlStates += Controller_UpdateContrlStates;
            controller.ApplicationExit += Controller_ApplicationExit;
            controller.ShowServerNotifications += Controller_ShowServerNotifications;
            controller.ProjectNameChanged += Controller_ProjectNameChanged;
        }

        private void MainView_SetOutline(object sender, EventArgs e)
        {
            controller.Outline();
        }

        private void MainView_ExportIamge(object sender, EventArgs e)
        {
            controller.ExportResultImage();
        }

        /// <summary>
        /// Compares only the first project of each solution with the current id. The loop stops at
        /// the first match; with no solutions or no match, the patient area keeps its previous
        /// value.
        /// </summary>
        private void Controller_ProjectNameChanged(object sender, EventArgs e)
        {
            foreach (ICephSolution sol in controller.Patient.Solutions)
            {
                if (sol.Projects[0].Id == controller.CurProjectId)
                {
                    patientArea.CurProjectName = sol.Projects[0];
                    return;
                }
            }
        }

        private void Controller_ShowServerNotifications(object sender, IEnumerable<IServerNotify> e)
        {
            this.mainView.ShowServerNotifications(e);
        }

        /// <summary>
        /// A null or empty message closes the window without a prompt; otherwise the message is
        /// shown with the application name as caption before Close is called.
        /// </summary>
        private void Controller_ApplicationExit(object sender, string e)
        {
            if (!string.IsNullOrEmpty(e))
                mainView.ShowMessage(e, TelsaDexApp.ApplicationName, MessageButtons.OK, MessageIcon.Information, MessageDefaultButton.Button1);
            this.mainView.Close();
        }

        private void MainView_MainViewShown(object sender, EventArgs e)
        {
            controller.MainViewShown();
        }

        /// <summary>
        /// Sets the category first, then flattens the grouped prototype points into one list in
        /// group order for the source points area; for example, groups of 3 and 2 points become a
        /// single list of 5.
        /// </summary>
        private void Controller_PrototypeChanged(object sender, EventArgs e)
        {
            this.mainView.PrototypeCategory = controller.CurPrototype;

            List<IPointMeta> lstPts = new List<IPointMeta>();
            foreach (var g in controller.PrototypePoints)
            {
                lstPts.AddRange(g);
            }
            this.srcPointsArea.Points = lstPts;
        }

        private void Controller_ChangeCursor(object sender, CursorEventArgs e)
        {
            this.mainView.ChangeCursor(e);
        }

        /// <summary>
        /// Copies one MainViewState onto the enabled flags of the main, patient, image and result
        /// areas; the source points area and canvas are not touched. Every listed flag is
        /// overwritten on each raise, so the state object must describe the full picture, not a
        /// change.
        /// </summary>
        private void Controller_UpdateContrlStates(object sender, MainViewState e)
        {
            this.mainView.ImportEnabled = e.ImportImageEanbled;
            this.mainView.ExportEnabled = e.ExportResultImageEnable;
            this.mainView.SearchEnabled = e.SearchDataEnabled;
            this.mainView.Prototype_P_Enabled = e.Prototype_P_Enabled;
            this.mainView.Prototype_H_Enabled = e.Prototype_H_Enabled;
            this.mainView.Prototype_C_Enabled = e.Prototype_C_Enabled;
            this.mainView.RulerSettingEnabled = e.RulerSettingEnabled;
            this.mainView.OutlineEnabled = e.SwitchOutlineDisplayEanbled;
            this.mainView.ImageResverseEnabled = e.ImageResverseEnabled;
            this.mainView.ImageRestoreEnabled = e.ImageRestoreEnabled;
            this.mainView.PrintEnabled = e.PrintEnabled;
            this.mainView.SaveEnabled = e.SaveEnabled;
            this.mainView.DataComparisonEnabled = e.DataComparisonEnabled;
            this.mainView.EditProjectNameEnabled = e.ProjectNameEditable;

            this.patientArea.CanEditPatient = e.EditPatientEnabled;
            
            this.imageOperArea.ImageBrightnessEnabled = e.AdjustBrightnessEnabled;
            this.imageOperArea.ImageContrastEnabled = e.AdjustContrstEnabled;
            this.imageOperArea.ImageScaleEnabled = e.AdjustImageScaleEnabled;
            this.imageOperArea.DelPointEnabled = e.ClearAllPointsEnabled;
            this.imageOperArea.UndoEnabled = e.UndoEnabled;
            this.imageOperArea.RedoEnabled = e.RedoEnabled;
            this.imageOperArea.AddPointEnabled = e.AddPointEnabled;
            this.imageOperArea.MovePointEnabled = e.MovePointEnabled;
            this.imageOperArea.HideDisplayEnabled = e.SwitchPointDisplayEanbled;
            this.imageOperArea.OutlinePointEnabled = e.SwitchOutlinePointDisplayEanbled;

            this.resultArea.ConclusionEnabled = e.ConclusionEanbled;
            this.resultArea.DentitionStageEnabled = e.DentitionStageEnabled;
        }

        /// <summary>
        /// The user's choice is returned through e.Result, so the controller reads the answer from
        /// its own event args once the raise returns.
        /// </summary>
        private void Controller_ShowMessage(object sender, MessageEventArgs e)
        {
            e.Result = this.mainView.ShowMessage(e.Text, e.Caption, e.Buttons, e.Icon, e.DefaultButton);
        }

        private void MainView_About(object sender, EventArgs e)
        {
            controller.About();
        }

        private void MainView_ContactUs(object sender, EventArgs e)
        {
            controller.ContactUs();
        }

        private void MainView_EditOtherInfo(object sender, EventArgs e)
        {
            controller.OtherSetting();
        }

        private void MainView_EditCephPointsInfo(object sender, EventArgs e)
        {
            controller.CustomPrototypeSetting();
        }
        
        private void MainView_EditClinicInfo(object sender, EventArgs e)
        {
            controller.ClinicSetting();
        }

        private void MainView_Register(object sender, EventArgs e)
        {
            controller.Purchase();
        }

        /// <summary>
        /// Hands the controller's CloseWindow answer back to the view through res.Obj, which the
        /// view reads after the event.
        /// </summary>
        private void MainView_Quit(object sender, CheckEventArgs<bool> res)
        {
            res.Obj = controller.CloseWindow();
        }

        private void MainView_SaveCephResult(object sender, EventArgs e)
        {
            controller.Save();
        }

        private void MainView_PrintCephResult(object sender, EventArgs e)
        {
            controller.Print();
        }

        private void MainView_CustCompareData(object sender, EventArgs e)
        {
            controller.Compare();
        }

        private void MainView_EditResultData(object sender, EventArgs e)
        {
            controller.EditProjectName();
        }

        private void MainView_SetRuler(object sender, EventArgs e)
        {
            controller.RulerSetting();
        }

        /// <summary>
        /// Choosing a prototype only sets CurPrototype; if the controller then raises
        /// PrototypeChanged, Controller_PrototypeChanged refreshes the category and point list.
        /// </summary>
        private void MainView_SelectC(object sender, EventArgs e)
        {
            controller.CurPrototype = PrototypeCategory.Prototype_Custorm;
        }

        private void MainView_SelectH(object sender, EventArgs e)
        {
            controller.CurPrototype = PrototypeCategory.Prototype_H;
        }

        private void MainView_SelectP(object sender, EventArgs e)
        {
            controller.CurPrototype = PrototypeCategory.Prototype_P;
        }

        private void MainView_SearchPatient(object sender, EventArgs e)
        {
            controller.Search();
        }

        private void MainView_ImportIamge(object sender, EventArgs e)
        {
            controller.ImportImage();
        }
        
        /// <summary>
        /// Patient-area events and the controller's patient updates form a loop: the view's
        /// selection sets CurProjectId, and controller updates push patient and id back into the
        /// view.
        /// </summary>
        private void InitPatientArea()
        {
            patientArea.EditPatientInfo += PatientArea_EditPatientInfo;
            patientArea.CompareData += PatientArea_CompareData;
            patientArea.ChangeProject += PatientArea_ChangeProject;
            patientArea.CanChangeProject += PatientArea_CanChangeProject;
            controller.UpdatePatientInfo += Controller_UpdatePatientInfo;
        }

        /// <summary>
        /// Can only veto: e.Obj becomes false when the current project cannot be closed and is
        /// otherwise left as it arrived, so it never overrides a false set elsewhere.
        /// </summary>
        private void PatientArea_CanChangeProject(object sender, CheckEventArgs<bool> e)
        {
            if(!controller.CanCloseCurProject)
            {
                e.Obj = false;
            }
        }

        /// <summary>
        /// Reads the new selection from the view, not from the event args.
        /// </summary>
        private void PatientArea_ChangeProject(object sender, EventArgs e)
        {
            controller.CurProjectId = patientArea.SelectedID;
        }

        /// <summary>
        /// The patient is assigned before SelectedID, so the selection is set after the area
        /// already holds the new patient.
        /// </summary>
        private void Controller_UpdatePatientInfo(object sender, EventArgs e)
        {
            patientArea.CurPatient = controller.Patient;
            patientArea.SelectedID = controller.CurProjectId;
        }

        /// <summary>
        /// Passes the view's CompareID, not the current project, to the controller.
        /// </summary>
        private void PatientArea_CompareData(object sender, EventArgs e)
        {
            controller.CompareTo(patientArea.CompareID);
        }

        private void PatientArea_EditPatientInfo(object sender, EventArgs e)
        {
            controller.EditPatient();
        }

        /// <summary>
        /// The canvas has no presenter handlers; the controller receives it and drives it itself.
        /// </summary>
        private void InitCanvasArea()
        {
            controller.RegisterCanvas(canvasArea);
        }

        /// <summary>
        /// Slider ranges are filled before any handler is attached, so a change event the view
        /// might raise while its limits are set does not reach the controller.
        /// </summary>
        private void InitImageOperArea()
        {
            InitImageOperAreaData();
            imageOperArea.ChangeImageBrightness += ImageOperArea_ChangeImageBrightness;
            imageOperArea.ChangeImageContrast += ImageOperArea_ChangeImageContrast;
            imageOperArea.ChangeImageScale += ImageOperArea_ChangeImageScale;
            imageOperArea.FlippedImage += ImageOperArea_FlippedImage;
            imageOperArea.RestoreIamge += ImageOperArea_RestoreIamge;
            imageOperArea.DeletePoint += ImageOperArea_DeletePoint;
            imageOperArea.RedoPoint += ImageOperArea_RedoPoint;
            imageOperArea.UndoPoint += ImageOperArea_UndoPoint;
            imageOperArea.ChangePointDisplayState += ImageOperArea_ChangePointDisplayState;
            imageOperArea.ChangeOutlinePointDisplayState += ImageOperArea_ChangeOutlinePointDisplayState;
            imageOperArea.ChangePointOpState += ImageOperArea_ChangePointOpState;

            controller.ImageBrightnessChanged += Controller_ImageBrightnessChanged;
            controller.ImageContrastChanged += Controller_ImageContrastChanged;
            controller.ImageScaleChanged += Controller_ImageScaleChanged;
            controller.PointDisplayChanged += Controller_PointDisplayChanged;
            controller.OutlineDisplayChanged += Controller_OutlineDisplayChanged;
            controller.OutlinePointDisplayChanged += Controller_OutlinePointDisplayChanged;
            controller.PointOpChanged += Controller_PointOpChanged;
        }

        /// <summary>
        /// Outline and outline-point visibility are pushed as the controller's current state, not
        /// toggled, so view and controller cannot drift apart.
        /// </summary>
        private void Controller_OutlinePointDisplayChanged(object sender, EventArgs e)
        {
            this.imageOperArea.IsHideOrDisplayOutlinePoint = this.controller.OutlinePointDisplayState;
        }

        private void Controller_OutlineDisplayChanged(object sender, EventArgs e)
        {
            this.imageOperArea.IsHideOrDisplayOutline = this.controller.OutlineDisplayState;
        }

        /// <summary>
        /// The view only asks for a toggle; the resulting state comes back through
        /// OutlinePointDisplayChanged.
        /// </summary>
        private void ImageOperArea_ChangeOutlinePointDisplayState(object sender, EventArgs e)
        {
            this.controller.SwitchOutlinePointDisplayState();
        }

        /// <summary>
        /// IsAddOrMovePoint true means Add and every other PointOpState shows as false, matching
        /// ImageOperArea_ChangePointOpState, which maps false back to Move.
        /// </summary>
        private void Controller_PointOpChanged(object sender, EventArgs e)
        {
            if (this.controller.PointOpState == PointOpState.Add)
                this.imageOperArea.IsAddOrMovePoint = true;
            else
                this.imageOperArea.IsAddOrMovePoint = false;
        }

        /// <summary>
        /// Only Hide maps to false; every other PointDisplayState counts as displayed.
        /// </summary>
        private void Controller_PointDisplayChanged(object sender, EventArgs e)
        {
            if (this.controller.PointDisplayState == PointDisplayState.Hide)
                this.imageOperArea.IsHideOrDisplayPoint = false;
            else
                this.imageOperArea.IsHideOrDisplayPoint = true;
        }

        /// <summary>
        /// The scale slider holds integers, so the controller's double scale is multiplied by 10
        /// going out and divided by 10 coming back, giving steps of 0.1. Shared by every instance.
        /// </summary>
        private static int imageScaleMul = 10;
        /// <summary>
        /// Brightness and contrast limits pass through unchanged, with tick spacing and step set to
        /// one tenth of the span; for example, a range of -100 to 100 gives 20.
        /// </summary>
        private void InitImageOperAreaData()
        {
            this.imageOperArea.ImageBrightnessMin = this.controller.ImageBrightnessRange.Item1;
            this.imageOperArea.ImageBrightnessMax = this.controller.ImageBrightnessRange.Item2;
            this.imageOperArea.ImageBrightnessTickFrequency = (this.controller.ImageBrightnessRange.Item2 - this.controller.ImageBrightnessRange.Item1) / 10;
            this.imageOperArea.ImageBrightnessScale = (this.controller.ImageBrightnessRange.Item2 - this.controller.ImageBrightnessRange.Item1) / 10;

            this.imageOperArea.ImageContrastMin = this.controller.ImageContrastRange.Item1;
            this.imageOperArea.ImageContrastMax = this.controller.ImageContrastRange.Item2;
            this.imageOperArea.ImageContrastTickFrequency = (this.controller.ImageContrastRange.Item2 - this.controller.ImageContrastRange.Item1) / 10;
            this.imageOperArea.ImageContrastScale = (this.controller.ImageContrastRange.Item2 - this.controller.ImageContrastRange.Item1) / 10;

            // The (int) casts truncate toward zero; a scale range of 0.25 to 3.0 becomes slider
            // limits 2 to 30, with ticks every 10, one per whole scale unit.
            this.imageOperArea.ImageScaleMin = (int)(this.controller.ImageScaleRange.Item1 * imageScaleMul);
            this.imageOperArea.ImageScaleMax = (int)(this.controller.ImageScaleRange.Item2 * imageScaleMul);
            this.imageOperArea.ImageScaleTickFrequency = imageScaleMul;
            this.imageOperArea.ImageScaleScale = imageScaleMul;
        }

        private void Controller_ImageScaleChanged(object sender, EventArgs e)
        {
            // Truncates as well; a controller scale of 1.27 puts the slider at 12.
            this.imageOperArea.ImageScale = (int)(this.controller.ImageScale * imageScaleMul);
        }

        private void Controller_ImageContrastChanged(object sender, EventArgs e)
        {
            this.imageOperArea.ImageContrast = this.controller.ImageContrast;
        }

        private void Controller_ImageBrightnessChanged(object sender, EventArgs e)
        {
            this.imageOperArea.ImageBrightness = this.controller.ImageBrightness;
        }

        /// <summary>
        /// Maps the view's boolean onto the two point operations: true is Add and false is Move.
        /// The view's state is confirmed later through PointOpChanged.
        /// </summary>
        private void ImageOperArea_ChangePointOpState(object sender, EventArgs e)
        {
            if (imageOperArea.IsAddOrMovePoint)
                this.controller.SwitchPointOpState(PointOpState.Add);
            else
                this.controller.SwitchPointOpState(PointOpState.Move);
        }

        private void ImageOperArea_ChangePointDisplayState(object sender, EventArgs e)
        {
            this.controller.SwitchPointDisplayState();
        }

        /// <summary>
        /// Undo, redo and clear act on the controller's point edits; the resulting enable states
        /// arrive through UpdateContrlStates.
        /// </summary>
        private void ImageOperArea_UndoPoint(object sender, EventArgs e)
        {
            this.controller.Undo();
        }

        private void ImageOperArea_RedoPoint(object sender, EventArgs e)
        {
            this.controller.Redo();
        }

        /// <summary>
        /// The view's delete action calls ClearAllPoints, not a per-point removal.
        /// </summary>
        private void ImageOperArea_DeletePoint(object sender, EventArgs e)
        {
            this.controller.ClearAllPoints();
        }

        private void ImageOperArea_RestoreIamge(object sender, EventArgs e)
        {
            this.controller.ImageRestore();
        }

        private void ImageOperArea_FlippedImage(object sender, EventArgs e)
        {
            this.controller.ImageReverse();
        }

        private void ImageOperArea_ChangeImageScale(object sender, EventArgs e)
        {
            // Converting to double before dividing keeps the fraction: slider value 15 becomes
            // 1.5, whereas int division by imageScaleMul would give 1.
            this.controller.ImageScale = Convert.ToDouble(this.imageOperArea.ImageScale) / imageScaleMul;
        }

        /// <summary>
        /// Contrast and brightness are passed through without scaling, since their slider limits
        /// equal the controller's ranges.
        /// </summary>
        private void ImageOperArea_ChangeImageContrast(object sender, EventArgs e)
        {
            this.controller.ImageContrast = this.imageOperArea.ImageContrast;
        }

        private void ImageOperArea_ChangeImageBrightness(object sender, EventArgs e)
        {
            this.controller.ImageBrightness = this.imageOperArea.ImageBrightness;
        }

        /// <summary>
        /// Conclusion and dentition stage flow both ways between result area and controller; result
        /// items flow only from controller to view.
        /// </summary>
        private void InitResultArea()
        {
            resultArea.ChangeStandardValue += ResultArea_ChangeStandardValue;
            resultArea.EditConclusion += ResultArea_EditConclusion;
            controller.UpdateResultData += Controller_UpdateResultData;
            controller.ConclusionChanged += Controller_ConclusionChanged;
            controller.DentitionStageChanged += Controller_DentitionStageChanged;
        }

        /// <summary>
        /// The controller's DentitionStage is shown as the area's SelectedStandardValue;
        /// ResultArea_ChangeStandardValue writes the same value back.
        /// </summary>
        private void Controller_DentitionStageChanged(object sender, EventArgs e)
        {
            this.resultArea.SelectedStandardValue = controller.DentitionStage;
        }

        private void Controller_ConclusionChanged(object sender, EventArgs e)
        {
            resultArea.Conclusion = controller.Conclusion;
        }

        /// <summary>
        /// Replaces the whole result list with the controller's current items on every update.
        /// </summary>
        private void Controller_UpdateResultData(object sender, EventArgs e)
        {
            resultArea.Result = controller.Result.Items;
        }

        private void ResultArea_EditConclusion(object sender, EventArgs e)
        {
            controller.Conclusion = resultArea.Conclusion;
        }

        private void ResultArea_ChangeStandardValue(object sender, EventArgs e)
        {
            controller.DentitionStage = resultArea.SelectedStandardValue;
        }

        /// <summary>
        /// Only the selected point name is synced here; the point list itself is filled by
        /// Controller_PrototypeChanged.
        /// </summary>
        private void InitSourcePointsArea()
        {
            controller.NextOpPointChanged += Controller_NextOpPointChanged;
        }

        /// <summary>
        /// The string argument is the point name to highlight in the source points area.
        /// </summary>
        private void Controller_NextOpPointChanged(object sender, string e)
        {
            srcPointsArea.SelectedPointName = e;
        }
    }
}
