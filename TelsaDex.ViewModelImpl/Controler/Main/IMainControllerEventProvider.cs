/*
 * The main controller's states call these triggers to tell the view what changed: image, cursor,
 * messages, control enablement, result data, patient details, prototype, next point to place,
 * brightness, contrast, scale, ruler mode and cursor clipping. Most triggers carry no arguments,
 * so listeners must read the current values themselves.
 */
using TelsaDex.ViewModel;
using TelsaDex.Model;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal interface IMainControllerEventProvider
    {
        void TriggerCephImageChanged();
        void TriggerChangeCursor(CursorEventArgs args);
        void TriggerShowMessage(MessageEventArgs args);
        void TriggerUpdateContrlStates(MainViewState args);
        void TriggerUpdateResultData();
        void TriggerUpdatePatientInfo();
        void TriggerPrototypeChanged();
        void TriggerNextOpPointChanged(string args);
        void TriggerDentitionStageChanged();
        void TriggerImageBrightnessChanged();
        void TriggerImageContrastChanged();
        void TriggerImageScaleChanged();
        void TriggerConclusionChanged();
        void TriggerRulerSetting();
        void TriggerCancelRulerSetting();
        void TriggerClipCursorInCanvas();
        void TriggerReleaseClipCursor();
        void TriggerAddPointCompleted();
    }
}
