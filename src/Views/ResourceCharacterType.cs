namespace GALTETOR.Views
{
    /// <summary>
    /// Which graphics the character selector lists.
    /// </summary>
    public enum ResourceCharacterType
    {
        Character,
        Monster
    }
}
