namespace GALTETOR.Pages
{
    /// <summary>
    /// Town editor tabs.
    /// </summary>
    public enum TE
    {
        General,
        Shop,
        Blacksmith,
        Storage
    }
}
