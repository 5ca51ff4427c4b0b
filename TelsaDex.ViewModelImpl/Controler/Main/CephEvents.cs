namespace TelsaDex.ViewModelImpl.Controler.Main
{
    /// <summary>
    /// The states' names for the transition event ids; each value equals its MainControllerEvents
    /// counterpart.
    /// </summary>
    internal enum CephEvents : int
    {
        Undo = MainControllerEvents.Undo,
        Redo = MainControllerEvents.Redo,
        LeftClick = MainControllerEvents.LButtonDown,
        StartDraging = MainControllerEvents.LButtonUp,
        MouseMove = MainControllerEvents.MouseMove,
        ResetLndividuallyPoint = MainControllerEvents.ClearAllPoints,
        PrototypeChanged = MainControllerEvents.PrototypeChange,
        KeyDown = MainControllerEvents.KeyDown
    }
}
