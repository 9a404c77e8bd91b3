namespace GALTETOR.API
{
    /// <summary>
    /// Sort orders of the creator web lists. The sort button steps through them and goes back
    /// to Hot at Dummy, which only marks the end.
    /// </summary>
    public enum RequestListType
    {
        Hot,
        Recent,
        Star,
        Download,
        Hours24,
        Dummy
    }
}
