namespace GALTETOR.Views
{
    /// <summary>
    /// Which list BgmSelect shows.
    /// </summary>
    public enum BgmOrSe
    {
        Bgm,
        Se
    }
}
