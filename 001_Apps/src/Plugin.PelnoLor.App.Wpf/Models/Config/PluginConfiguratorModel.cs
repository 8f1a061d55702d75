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
    public sealed class PluginConfiguratorModel : PluginSettingsModel
    {
        public bool EnabledBonusWriteOff
        {
            get => Config.EnabledBonusWriteOff;
            set => Set(c => c.EnabledBonusWriteOff = value, nameof(EnabledBonusWriteOff));
        }

        public bool EnabledChequeProcessor
        {
            get => Config.EnabledChequeProcessor;
            set => Set(c => c.EnabledChequeProcessor = value, nameof(EnabledChequeProcessor));
        }

        public bool EnabledMtsCashback
        {
            get => Config.EnabledMtsCashback;
            set => Set(c => c.EnabledMtsCashback = value, nameof(EnabledMtsCashback));
        }

        public bool EnabledMtsPremium
        {
            get => Config.EnabledMtsPremium;
            set => Set(c => c.EnabledMtsPremium = value, nameof(EnabledMtsPremium));
        }

        public bool CanConfigSave(object parameter) => true;

        public void ConfigSave(object parameter)
        {
            Save();
            ViewModel?.CloseWindow();
        }
    }
}
