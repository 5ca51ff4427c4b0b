namespace TelsaDex.ViewModel
{
    /// <summary>
    /// Values are single bits, so several buttons can be combined as flags; None is zero.
    /// </summary>
    public enum CephMouseButtons
    {
        None = 0,
        //
        // 概要:
        //     左鼠标按键被按下。
        Left = 1048576,
        //
        // 概要:
        //     右鼠标按键被按下。
        Right = 2097152,
        //
        // 概要:
        //     中间鼠标按键被按下。
        Middle = 4194304,
        //
        // 概要:
        //     第一个 XButton 被按下。
        XButton1 = 8388608,
        //
        // 概要:
        //     第二个 XButton 被按下。
        XButton2 = 16777216
    }
}
