namespace GALTETOR.Views
{
    /// <summary>
    /// Whether the floor generator replaces every floor of the dungeon or makes a single floor.
    /// </summary>
    public enum CreateTarget
    {
        Dungeon,
        Single
    }
}
