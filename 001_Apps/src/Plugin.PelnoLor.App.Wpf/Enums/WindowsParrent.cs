namespace Plugin.PelnoLor.App.Wpf.Enums
{
    /// <summary>The window that a promocode window goes back to.</summary>
    public enum WindowsParrent
    {
        /// <summary>
        /// Default is the zero value, so an unset field means Default.
        /// </summary>
        Default,
        OrderGuestInfo
    }
}
