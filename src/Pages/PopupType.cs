namespace GALTETOR.Pages
{
    /// <summary>
    /// Kinds of number popup in the dungeon.
    /// </summary>
    public enum PopupType
    {
        Damage,
        Heal,
        Stamina,
        StaminaDamage
    }
}
