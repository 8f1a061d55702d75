namespace Plugin.PelnoLor.App.Wpf.Enums
{
    /// <summary>The window that a promocode window goes back to.</summary>
    public enum WindowsParrent
    {
        Default,
        OrderGuestInfo
    }

    /// <summary>What a successful promocode window tells.</summary>
    public enum PromocodeAction
    {
        Default,
        MtsPremium
    }
}
