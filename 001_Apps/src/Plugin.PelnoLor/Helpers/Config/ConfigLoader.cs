using System;
using System.IO;
using Newtonsoft.Json;
using Serilog;

namespace Plugin.PelnoLor.App.Helpers.Config
{
    /// <summary>
    /// Loads and saves one settings file, as JSON, in the plugin's settings folder.
    /// </summary>
    public abstract class ConfigLoader<TConfig> where TConfig : class, new()
    {
        private readonly object _sync = new object();
        private TConfig _cached;

        protected ConfigLoader(string folder, string fileName)
        {
            Folder = folder;
            FilePath = Path.Combine(folder, fileName);
        }

        public string Folder { get; }
        public string FilePath { get; }

        /// <summary>
        /// The settings in the file, or the defaults where there is none; <paramref name="cached"/> takes the last ones loaded.
        /// </summary>
        public TConfig Load(bool cached = false)
        {
            lock (_sync)
            {
                if (cached && _cached != null)
                    return _cached;
                try
                {
                    _cached = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<TConfig>(File.ReadAllText(FilePath)) ?? new TConfig()
                        : new TConfig();
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Settings {File} could not be read: {ErrorMessage}", FilePath, ex.Message);
                    _cached ??= new TConfig();
                }

                return _cached;
            }
        }

        public void Save(TConfig config)
        {
            lock (_sync)
            {
                Directory.CreateDirectory(Folder);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(config, Formatting.Indented));
                _cached = config;
            }
        }
    }
}
