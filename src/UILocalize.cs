namespace GALTETOR
{
    /// <summary>
    /// Texts in the current NGUI Localization.language. A key without a text comes back as the
    /// key itself.
    /// </summary>
    public static class UILocalize
    {
        public static string GetLocalizedString(string key)
        {
            return Localization.Get(key);
        }
    }

    /// <summary>
    /// Short name for UILocalize.GetLocalizedString.
    /// </summary>
    public static class UL
    {
        public static string G(string key)
        {
            return UILocalize.GetLocalizedString(key);
        }
    }
}
