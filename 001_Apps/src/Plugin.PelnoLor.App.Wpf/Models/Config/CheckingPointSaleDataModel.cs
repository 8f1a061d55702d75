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
    /// <summary>The address of the point of sale, which PelnoLor gets with each purchase.</summary>
    public sealed class CheckingPointSaleDataModel : PluginSettingsModel
    {
        public string Address
        {
            get => Config.PointOfSaleAddress;
            set => Set(c => c.PointOfSaleAddress = value?.Trim(), nameof(Address));
        }

        public void Apply() => Save();

        public void Cancel()
        {
            Reload();
            OnPropertyChanged(nameof(Address));
        }
    }
}
