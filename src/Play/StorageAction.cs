namespace GALTETOR.Play
{
    /// <summary>
    /// Storage lists: deposit, withdraw, and none open.
    /// </summary>
    public enum StorageAction
    {
        Leave,
        GetOut,
        Close
    }
}
