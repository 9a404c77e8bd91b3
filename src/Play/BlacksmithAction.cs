namespace GALTETOR.Play
{
    /// <summary>
    /// Blacksmith tabs: upgrade, merge, remove curse, and none open.
    /// </summary>
    public enum BlacksmithAction
    {
        Exercise,
        Synthesis,
        Curse,
        Close
    }
}
