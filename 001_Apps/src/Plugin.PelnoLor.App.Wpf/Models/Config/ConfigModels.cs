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
    /// <summary>The plugin's settings, loaded and saved through its settings loader.</summary>
    public abstract class PluginSettingsModel : BaseModel
    {
        protected PluginSettingsModel()
        {
            Config = Loader.Load();
        }

        protected static PluginConfigLoader Loader => PluginContext.Kernel.Get<PluginConfigLoader>();

        protected PluginConfig Config { get; private set; }

        protected void Set(Action<PluginConfig> change, string propertyName)
        {
            change(Config);
            OnPropertyChanged(propertyName);
        }

        /// <summary>Saves the settings; the plugin goes on with them.</summary>
        protected void Save()
        {
            Loader.Save(Config);
            PluginContext.Config = Config;
            Log.Information("Plugin settings saved");
        }

        /// <summary>Forgets what was entered: the saved settings again.</summary>
        protected void Reload() => Config = Loader.Load();
    }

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

    /// <summary>The MTS Premium settings of the point of sale, typed on the on-screen keyboard.</summary>
    public sealed class MtsPremiumConfiguratorModel : PluginSettingsModel
    {
        private readonly IViewManager _viewManager;
        private bool _successStage;
        private bool _failStage;

        public MtsPremiumConfiguratorModel(IViewManager viewManager)
        {
            _viewManager = viewManager;
        }

        public string AuthorizationToken
        {
            get => Config.MtsPremiumAuthorizationToken;
            set => Set(c => c.MtsPremiumAuthorizationToken = value?.Trim(), nameof(AuthorizationToken));
        }

        public string LocationId
        {
            get => Config.MtsPremiumLocationId;
            set => Set(c => c.MtsPremiumLocationId = value?.Trim(), nameof(LocationId));
        }

        public bool SuccessStage
        {
            get => _successStage;
            set => SetStage(ref _successStage, value, nameof(SuccessStage));
        }

        public bool FailStage
        {
            get => _failStage;
            set => SetStage(ref _failStage, value, nameof(FailStage));
        }

        public bool DefaultStage => !SuccessStage && !FailStage;

        private void SetStage(ref bool stage, bool value, string propertyName)
        {
            stage = value;
            OnPropertyChanged(propertyName);
            OnPropertyChanged(nameof(DefaultStage));
        }

        private string Input(string title, string text) => _viewManager.ShowKeyboard(title, text, 100) ?? text;

        public void ShowAuthorizationTokenKeyboard() => AuthorizationToken = Input("Токен авторизации МТС Premium", AuthorizationToken);

        public void ShowLocationIdKeyboard() => LocationId = Input("Идентификатор точки МТС Premium", LocationId);

        public void Apply()
        {
            var complete = !string.IsNullOrWhiteSpace(AuthorizationToken) && !string.IsNullOrWhiteSpace(LocationId);
            if (complete)
                Save();
            SuccessStage = complete;
            FailStage = !complete;
        }

        public void Cancel() => ViewModel?.CloseWindow();

        public void ClearingInput()
        {
            AuthorizationToken = null;
            LocationId = null;
            SuccessStage = FailStage = false;
        }
    }

    /// <summary>
    /// The PelnoLor settings: checked by logging in with them before they are saved, and the kiosk set up from them.
    /// </summary>
    public sealed class PelnoLorConfiguratorModel : BaseModel
    {
        private readonly PelnoLorConfig _config;
        private AccessStatus _access;

        public PelnoLorConfiguratorModel()
        {
            _config = Loader.Load();
        }

        private static PelnoLorConfigLoader Loader => PluginContext.Kernel.Get<PelnoLorConfigLoader>();

        private string Change(string value)
        {
            Access = AccessStatus.None;
            return value?.Trim();
        }

        public string Server
        {
            get => _config.Server;
            set => _config.Server = Change(value);
        }

        public string StoreDepartmentId
        {
            get => _config.StoreDepartmentId;
            set => _config.StoreDepartmentId = Change(value);
        }

        public string StoreDepartmentKey
        {
            get => _config.StoreDepartmentKey;
            set => _config.StoreDepartmentKey = Change(value);
        }

        public string PinCode
        {
            get => _config.PinCode;
            set => _config.PinCode = Change(value);
        }

        public AccessStatus Access
        {
            get => _access;
            set
            {
                _access = value;
                OnPropertyChanged(nameof(Access));
            }
        }

        public bool CanCheckAccess(object parameter) => Uri.TryCreate(Server, UriKind.Absolute, out _);

        private PelnoLorConfig Entered() =>
            new PelnoLorConfig { Server = Server, StoreDepartmentId = StoreDepartmentId, StoreDepartmentKey = StoreDepartmentKey, PinCode = PinCode };

        /// <summary>Whether PelnoLor lets the department of these settings log in.</summary>
        internal static bool LogsIn(PelnoLorConfig config)
        {
            var login = new LoginClient(() => config, Log.Logger, PluginContext.Kernel.Get<IRequestItemProcessingService>(),
                new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions()))));
            var response = login.Login();
            return response.IsSuccessful && !string.IsNullOrEmpty(response.Data?.Token);
        }

        /// <summary>Logs in to PelnoLor with the settings entered, not yet saved, and shows whether it took them.</summary>
        public void CheckAccess(object parameter) => RunLoadingOperation(() =>
        {
            Access = LogsIn(Entered()) ? AccessStatus.Success : AccessStatus.Fail;
            Log.Information("PelnoLor access check of department {DepartmentId}: {Access}", StoreDepartmentId, Access);
        });

        public bool CanConfigSave(object parameter) => Access == AccessStatus.Success;

        public void ConfigSave(object parameter)
        {
            Loader.Save(_config);
            Log.Information("PelnoLor settings saved");
            ViewModel?.CloseWindow();
        }

        public bool CanOpenKioskConfigurator(object parameter) => Access == AccessStatus.Success;

        public void OpenKioskConfigurator(object parameter) =>
            PluginContext.ViewSession.ShowView(() => KioskConfiguratorView.Generator(Entered()));
    }

    /// <summary>
    /// The code that sets a self-service kiosk up for this store department: the PelnoLor settings that it logs in
    /// with, checked first, as text and as a QR image.
    /// </summary>
    internal sealed class KioskConfiguratorModel : BaseModel
    {
        private BitmapImage _qrCode;
        private string _kioskCode;
        private bool _isSuccess;

        /// <summary>The settings that passed the check of the PelnoLor settings window.</summary>
        internal PelnoLorConfig Config { get; set; }

        public BitmapImage QRCode
        {
            get => _qrCode;
            set
            {
                _qrCode = value;
                OnPropertyChanged(nameof(QRCode));
            }
        }

        public string KioskCode
        {
            get => _kioskCode;
            set
            {
                _kioskCode = value;
                OnPropertyChanged(nameof(KioskCode));
            }
        }

        public bool IsSuccess
        {
            get => _isSuccess;
            set
            {
                _isSuccess = value;
                OnPropertyChanged(nameof(IsSuccess));
            }
        }

        public bool CanRetry(object parameter) => !IsSuccess;

        public void CreateCode(object parameter) => RunLoadingOperation(() =>
        {
            IsSuccess = PelnoLorConfiguratorModel.LogsIn(Config);
            if (!IsSuccess)
                return;
            KioskCode = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Config)));
            var png = new PngByteQRCode(new QRCodeGenerator().CreateQrCode(KioskCode, QRCodeGenerator.ECCLevel.Q)).GetGraphic(10);
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = new MemoryStream(png);
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            image.Freeze();
            QRCode = image;
        });

        public void OpenPelnoLorConfiguration(object parameter) =>
            PluginContext.ViewSession.ShowView(() => PelnoLorConfiguratorView.Generator(null));
    }
}
