namespace Plugin.PelnoLor.App.Wpf.Enums
{
    /// <summary>Whether PelnoLor took the settings entered.</summary>
    public enum AccessStatus
    {
        None,
        Success,
        Fail
    }
}
