namespace GALTETOR.Pages
{
    /// <summary>
    /// Database editor tabs.
    /// </summary>
    public enum DB
    {
        Character,
        Item,
        Monster,
        System
    }
}
