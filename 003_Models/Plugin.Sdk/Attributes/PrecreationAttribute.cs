using System;

namespace Plugin.Sdk.Attributes
{
    /// <summary>
    /// Marks a class that the plugin creates when it starts, before it is first used.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PrecreationAttribute : Attribute
    {
    }
}
