/*
 * Lists every event the main controller's state machine reacts to: image import and project
 * change, image transforms, undo/redo, mouse and keyboard input, display and tuning changes, ruler
 * setup, prototype changes, licence-state switches and canvas resizing.
 */
using Appccelerate.StateMachine.Machine.States;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order, and states cast the integer event
    /// id back to this enum, so inserting or reordering members shifts every later id.
    /// </summary>
    internal enum MainControllerEvents : int
    {
        ImportImage,
        CurProjectChanged,

        ImageRestore,
        ImageReverse,

        Undo,
        Redo,
        LButtonDown,
        LButtonUp,
        LButtonClick,
        LButtonDoubleClick,
        MouseMove,
        MouseEnter,
        MouseHover,
        MouseLeave,

        BrightnessChange,
        ConstrastChange,

        ImageScaleChange,

        SwitchPointDisplayState,

        SwitchOutlineDisplayState,
        CancelSwitchOutlineDisplayState,

        SwitchOutlinePointDisplayState,
        CancelSwitchOutlinePointDisplayState,

        SwitchPointOperationState,

        RulerSetting,
        CancelRulerSetting,

        ClearAllPoints,

        PrototypeChange,

        KeyDown,

        PrototypeSetting,
        SwitchAppStateToNormal,
        SwitchAppStateToAuthExpired,
        SwitchAppStateToAuthExpiredButProjectOperating,
        SwitchAppStateToTrialExpired,
        SwitchAppStateToTrialExpiredButProjectOperating,

        CanvasSizeChanged
    }
}
