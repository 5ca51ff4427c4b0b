namespace TelsaDex.DAL_SQLite
{
    /// <summary>
    /// Stored by numeric value, so reordering members changes the meaning of stored rows.
    /// </summary>
    public enum TelphoneType
    {
        Self,
        Father,
        Mother
    }
}
