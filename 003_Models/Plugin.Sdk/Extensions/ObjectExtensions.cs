using Newtonsoft.Json;
using Serilog;

namespace Plugin.Sdk.Extensions
{
    public static class ObjectExtensions
    {
        public static string ToJson(this object value, Formatting formatting = Formatting.Indented) =>
            JsonConvert.SerializeObject(value, formatting);

        /// <summary>
        /// A logger whose events are marked to stay out of the error tracker (Sentry); the log itself keeps them.
        /// </summary>
        public static ILogger WithoutSentry(this ILogger logger) => (logger ?? Log.Logger).ForContext("Sentry", false);
    }
}
