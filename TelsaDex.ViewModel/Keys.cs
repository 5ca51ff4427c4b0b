namespace TelsaDex.ViewModel
{
    /// <summary>
    /// Key codes the controller reads; the values are those of Windows Forms.
    /// </summary>
    public enum Keys
    {
        None = 0,
        Left = 37,
        Up = 38,
        Right = 39,
        Down = 40,
        Y = 89,
        Z = 90
    }
}
