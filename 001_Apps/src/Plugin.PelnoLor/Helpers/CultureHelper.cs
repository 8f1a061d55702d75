using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Plugin.PelnoLor.App.Helpers
{
    /// <summary>
    /// The plugin's texts by key, from its resource file.
    /// </summary>
    public static class CultureHelper
    {
        private static readonly Dictionary<string, string> Strings = Load();

        private static Dictionary<string, string> Load()
        {
            using var stream = typeof(CultureHelper).Assembly.GetManifestResourceStream("Plugin.PelnoLor.App.Strings.json");
            using var reader = new StreamReader(stream);
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd());
        }

        /// <summary>The text of <paramref name="key"/>; the key itself where the file has none.</summary>
        public static string GetCultureString(string key) => Strings.TryGetValue(key, out var value) ? value : key;
    }
}
