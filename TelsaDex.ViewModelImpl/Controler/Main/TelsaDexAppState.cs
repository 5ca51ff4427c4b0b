/*
 * Names the main controller's states as int-backed ids, numbered from zero in declaration order
 * (Root is 0, Initialized 1, and so on), so inserting or moving a member changes the value of
 * every later one.
 */
namespace TelsaDex.ViewModelImpl.Controler.Main
{
    /// <summary>
    /// Ids of the main controller's states.
    /// </summary>
    internal enum TelsaDexAppState : int
    {
        Root,
        Initialized,
        ProjectOpening,
        PointHiding,
        RulerSetting,
        RulerSettingNormal,
        RulerSettingEndPoint1Added,
        RulerSettingDragging,
        PointOperating,
        PointAdding,
        PointMoving,
        PointMovingNormal,
        PointMovingSelected,
        ProfilePointMovingSelected,
        PointMovingDragging,
        ProfilePointMovingDragging,
        TrialExpired,
        AuthExpired,
        ProjectExpired,
        ShowOutline,
        ShowOutlinePoint
    }
}
