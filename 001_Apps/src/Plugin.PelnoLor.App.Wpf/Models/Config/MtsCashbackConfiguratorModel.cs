using System;
using System.IO;
using System.Text;
using System.Windows.Media.Imaging;
using Clients.PelnoLor.Clients;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Ninject;
using Plugin.PelnoLor.App.Helpers.Config;
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Enums;
using Plugin.PelnoLor.App.Wpf.Views.Config;
using QRCoder;
using Resto.Front.Api.UI;
using Serilog;
using TerminalMonitoring.Sdk.Interfaces;

namespace Plugin.PelnoLor.App.Wpf.Models.Config
{
    /// <summary>The MTS cashback: whether the plugin takes the gifts of MTS cashback codes.</summary>
    public sealed class MtsCashbackConfiguratorModel : PluginSettingsModel
    {
        public bool EnabledMtsCashback
        {
            get => Config.EnabledMtsCashback;
            set => Set(c => c.EnabledMtsCashback = value, nameof(EnabledMtsCashback));
        }

        public void Apply()
        {
            Save();
            ViewModel?.CloseWindow();
        }

        public void Cancel() => ViewModel?.CloseWindow();
    }
}
