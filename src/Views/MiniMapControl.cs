namespace GALTETOR.Views
{
    /// <summary>
    /// Minimap display states, cycled in this order; Normal is the default.
    /// </summary>
    public enum MiniMapControl
    {
        Normal,
        Large,
        Hidden
    }
}
