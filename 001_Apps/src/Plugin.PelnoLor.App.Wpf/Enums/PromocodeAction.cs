namespace Plugin.PelnoLor.App.Wpf.Enums
{
    /// <summary>What a successful promocode window tells.</summary>
    public enum PromocodeAction
    {
        /// <summary>
        /// Default is the zero value, so an unset field means Default.
        /// </summary>
        Default,
        MtsPremium
    }
}
