namespace GALTETOR.Play
{
    /// <summary>
    /// Shop lists: buy, sell, and none open.
    /// </summary>
    public enum ListAction
    {
        Buy,
        Sell,
        Close
    }
}
