namespace TelsaDex.DAL_SQLite
{
    /// <summary>
    /// Kind of calculation; Nothing is the default value 0.
    /// </summary>
    public enum CephArithmetic
    {
        Nothing,
        Angle,
        Distance
    }
}
